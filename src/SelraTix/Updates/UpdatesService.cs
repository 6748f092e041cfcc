using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace SelraTix.Updates
{
    /// <summary>
    /// Asks the update service for the newest released version.
    /// </summary>
    public class UpdatesService
    {
        private readonly HttpClient _httpClient = new ();

        public async Task<Version> GetNewestVersion(string url)
        {
            string text = await _httpClient.GetStringAsync(url);
            return Version.Parse(text.Trim());
        }
    }
}
