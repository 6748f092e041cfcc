// Stand-in for the servers mpdev talks to, which can't be had here: the telemetry control
// endpoint, the Application Insights ingestion endpoint and the update API, all on
// http://localhost:5080. It stores nothing. See README.
using System;
using System.IO;
using System.IO.Compression;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

var app = WebApplication.CreateBuilder(args).Build();

app.MapGet("/telemetry/control", (HttpRequest request) =>
    request.Headers.ContainsKey("Ocp-Apim-Subscription-Key") ? Results.Ok() : Results.Unauthorized());

// What TelemetryClient sends: one JSON item a line, gzip-compressed.
app.MapPost("/v2/track", async (HttpRequest request) =>
{
    Stream body = request.Headers.ContentEncoding == "gzip" ? new GZipStream(request.Body, CompressionMode.Decompress) : request.Body;
    using StreamReader reader = new (body);
    int count = 0;
    while (await reader.ReadLineAsync() is string line)
    {
        if (string.IsNullOrWhiteSpace(line))
        {
            continue;
        }

        JsonNode baseData = JsonNode.Parse(line)?["data"]?["baseData"];
        Console.WriteLine($"event {baseData?["name"]} {baseData?["properties"]?.ToJsonString()}");
        count++;
    }

    return Results.Json(new { itemsReceived = count, itemsAccepted = count, errors = Array.Empty<object>() });
});

app.MapGet("/updates/mpdev/latest", () => app.Configuration["LatestVersion"] ?? "1.0.0");

app.Run("http://localhost:5080");
