/*
 * Runs mpdev end to end through Program.Main and checks exit codes and captured console text,
 * including MSBuild-style error prefixes. Run swaps Console.Out for a StringWriter and puts the
 * console and the working directory back afterwards. WritePackage makes a throwaway folder with
 * one real file and a JSON package file. Tests that touch the all-users license file check that it
 * is absent or delete it in finally, because that file is shared by every test in the run.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using MpDev.Exe;
using Xunit;

// The tests share the console, the working directory and the all-users license file.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MpDev.Tests
{
    /// <summary>
    /// Each job through Program.Main, as a user runs it. The build tests need the services
    /// stand-in (stubs/Services) on localhost:5080, as .ci/run starts it.
    /// </summary>
    public class ProgramTests
    {
        /// <summary>
        /// The tests expect the all-users license next to the entry assembly. Tests that write it
        /// must remove it, or Activate_MissingOrUnsignedKey_IsRefusedAndNothingWritten fails.
        /// </summary>
        private static readonly string AllUsersLicenseLocation = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "license.txt");

        /// <summary>
        /// Captures output and restores state in finally, even when Main throws, so changes made
        /// inside Main don't leak into the next test.
        /// </summary>
        private static (int ExitCode, string Output) Run(params string[] args)
        {
            TextWriter console = Console.Out;
            string workingDirectory = Directory.GetCurrentDirectory();
            StringWriter output = new ();
            Console.SetOut(output);
            try
            {
                return (Program.Main(args), output.ToString());
            }
            finally
            {
                Console.SetOut(console);
                Directory.SetCurrentDirectory(workingDirectory);
            }
        }

        /// <summary>
        /// A folder holding files/a.txt and a package file listing the given files.
        /// </summary>
        private static string WritePackage(params string[] files)
        {
            string folder = Directory.CreateTempSubdirectory("mpdev").FullName;
            Directory.CreateDirectory(Path.Combine(folder, "files"));
            File.WriteAllText(Path.Combine(folder, "files", "a.txt"), "a");
            // "$(Version)" is left for --properties to replace. For ("a.txt", "missing.txt") the
            // files entry becomes ["a.txt", "missing.txt"]. Without --properties the literal
            // "$(Version)" stays, which is not empty, so no missing-version warning follows.
            File.WriteAllText(Path.Combine(folder, "demo.json"), $"{{\"name\": \"Demo\", \"version\": \"$(Version)\", \"files\": [\"{string.Join("\", \"", files)}\"]}}");
            return folder;
        }

        [Fact]
        public void Help_ListsCommandsAndOptions()
        {
            var (exitCode, output) = Run("help");

            Assert.Equal(0, exitCode);
            Assert.Contains("build <package file> [--working-dir <dir>] [--properties <name>=<value> ...]", output);
            Assert.Contains("activate <license key> [--all-users]", output);
            Assert.Contains("--use-msbuild-message-format [true|false]", output);
        }

        [Fact]
        public void Version_PrintsFileVersion()
        {
            // Upper-case "VERSION" checks that command names are matched without regard to case.
            var (exitCode, output) = Run("VERSION");

            Assert.Equal(0, exitCode);
            Assert.Equal("SelraTix Dev " + FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).FileVersion, output.Trim());
        }

        [Fact]
        public void UnknownCommand_PointsToHelp()
        {
            var (exitCode, output) = Run("frobnicate");

            Assert.Equal(1, exitCode);
            Assert.Contains("Unknown command \"frobnicate\". See \"mpdev help\".", output);
        }

        [Fact]
        public void Activate_MissingOrUnsignedKey_IsRefusedAndNothingWritten()
        {
            // Both runs pass --all-users, so the final assertion proves that neither the missing
            // key nor the rejected key produced a license file.
            var (_, missing) = Run("activate", "--all-users");
            var (_, unsigned) = Run("activate", "eyJ0IjoiRSJ9.c2ln", "--all-users");

            Assert.Contains("mpdev : error : License key argument is missing.", missing);
            Assert.Contains("mpdev : error : Invalid license.", unsigned);
            Assert.False(File.Exists(AllUsersLicenseLocation));
        }

        [Fact]
        public void Build_RelativePackagePathWithWorkingDir_Succeeds()
        {
            string workingDirectory = Directory.GetCurrentDirectory();
            // The package path is relative to the new current directory. "a.txt" is only found if
            // the files folder becomes the base for listed paths, which the test expects from
            // --working-dir.
            Directory.SetCurrentDirectory(WritePackage("a.txt"));
            var (exitCode, output) = Run("build", "demo.json", "--working-dir", "files", "--properties", "Version=1.2.0");
            // Needed because Run restores the directory current when Run began, which is the
            // package folder, not the original one.
            Directory.SetCurrentDirectory(workingDirectory);

            Assert.Equal(0, exitCode);
            Assert.Contains("--- Building Demo ---", output);
            Assert.Contains("Adding a.txt", output);
            Assert.Contains("Error(s): 0", output);
        }

        [Fact]
        public void Build_PackageListingMissingFile_FailsWithMsBuildError()
        {
            string folder = WritePackage("a.txt", "missing.txt");

            // Absolute paths keep this test independent of the current directory. missing.txt is
            // the only absent file, hence "Error(s): 1" and exit code 1.
            var (exitCode, output) = Run("build", Path.Combine(folder, "demo.json"), "--working-dir", Path.Combine(folder, "files"));

            Assert.Equal(1, exitCode);
            Assert.Contains("mpdev : error : File not found: missing.txt", output);
            Assert.Contains("Error(s): 1", output);
        }

        [Fact]
        public void Build_PackageFileMissing_Fails()
        {
            // No such file exists in the current directory, so the build stops before any package
            // is read.
            var (exitCode, output) = Run("build", "no-such-package.json");

            Assert.Equal(1, exitCode);
            Assert.Contains("mpdev : error : Package file does not exist: - \"no-such-package.json\".", output);
        }

        [Fact]
        public void Build_InvalidAllUsersKey_Fails()
        {
            string folder = WritePackage("a.txt");
            // Puts a key that fails validation where the all-users license is read. The finally
            // block deletes it so later tests start without one.
            File.WriteAllText(AllUsersLicenseLocation, "eyJ0IjoiRSJ9.c2ln");
            try
            {
                var (exitCode, output) = Run("build", Path.Combine(folder, "demo.json"));

                Assert.Equal(1, exitCode);
                Assert.Contains("License Type: Invalid", output);
                Assert.Contains("mpdev : error : Invalid license.", output);
            }
            finally
            {
                File.Delete(AllUsersLicenseLocation);
            }
        }
    }
}
