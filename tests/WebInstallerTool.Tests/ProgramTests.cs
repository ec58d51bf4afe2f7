/*
 * Runs the built WebInstallerTool in a child dotnet process and checks its exit codes, output and
 * log file. Each test gets a fresh random folder holding a service folder and a temp folder, which
 * Dispose deletes. Serve writes ProductVersion, which makes the configuration service count as
 * present, and optionally System/TrackItConfig; tests that never call Serve see no service.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace WebInstallerTool.Tests
{
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// The random name keeps each test instance's files apart from every other's.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string _service;
        private readonly string _temp;

        public ProgramTests()
        {
            _service = Path.Combine(_root, "service");
            _temp = Path.Combine(_root, "temp");
            Directory.CreateDirectory(Path.Combine(_service, "System"));
            Directory.CreateDirectory(_temp);
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        private void Serve(string trackItConfig)
        {
            File.WriteAllText(Path.Combine(_service, "ProductVersion"), "11.5.0");
            // Null leaves TrackItConfig absent, so the root section lookup finds nothing.
            if (trackItConfig != null)
            {
                File.WriteAllText(Path.Combine(_service, "System", "TrackItConfig"), trackItConfig);
            }
        }

        private (int ExitCode, string Output) Run(string argument)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "WebInstallerTool.dll"));
            start.ArgumentList.Add(argument);
            start.Environment["TRACKIT_CONFIG_SERVICE"] = _service;
            // On Unix-like systems Path.GetTempPath reads TMPDIR, so the tool's temporary files
            // and log land under _temp.
            start.Environment["TMPDIR"] = _temp;
            using (var process = Process.Start(start))
            {
                // Reading the output to the end before WaitForExit keeps a full pipe from blocking
                // the child forever.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, output);
            }
        }

        [Fact]
        public void UnknownArgumentPrintsUsage()
        {
            var (exitCode, output) = Run("INSTALL");
            Assert.Equal(1, exitCode);
            Assert.Contains("Usage:", output);
        }

        [Fact]
        public void TestConnectionSucceedsWhenServiceAnswers()
        {
            Serve(null);
            var (exitCode, output) = Run("testconnection");
            Assert.Equal(0, exitCode);
            Assert.Contains("Connection to Configuration Service succeeded.", output);
        }

        [Fact]
        public void TestConnectionWithoutServiceFailsAndLogs()
        {
            // Without Serve there is no ProductVersion file; the output must name the service
            // folder, and one log line must equal the message exactly.
            var (exitCode, output) = Run("TESTCONNECTION");
            Assert.Equal(1, exitCode);
            Assert.Contains(_service, output);
            string[] log = File.ReadAllLines(Path.Combine(_temp, "TIInstall", "WebInstallerTool.log"));
            Assert.Contains("Could not connect to Service Management service.", log);
        }

        [Fact]
        public void GetDBTypeFindsOracle()
        {
            Serve("[ODBC]\nDBTYPE=Oracle\n");
            var (exitCode, output) = Run("GETDBTYPE");
            // GETDBTYPE reports through the exit code: 1 for Oracle, 0 otherwise, 2 without a
            // service.
            Assert.Equal(1, exitCode);
            Assert.EndsWith("1\n", output);
        }

        [Fact]
        public void GetDBTypeWithoutServiceFails()
        {
            var (exitCode, output) = Run("GETDBTYPE");
            Assert.Equal(2, exitCode);
            Assert.Contains("Could not connect to Service Management service.", output);
        }

        /// <summary>
        /// Oracle under another section or another key gives 0, spaced lower-case names still match
        /// and give 1, and a missing TrackItConfig gives 0.
        /// </summary>
        [Theory]
        [InlineData("[Other]\nDBTYPE=Oracle\n[ODBC]\nDBTYPE=SQL Server\n", 0)]
        [InlineData(" [ odbc ] \n dbtype = Oracle \n", 1)]
        [InlineData("[ODBC]\nSERVER=Oracle\n", 0)]
        [InlineData(null, 0)]
        public void GetDBTypeReadsOnlyODBCSection(string trackItConfig, int expected)
        {
            Serve(trackItConfig);
            Assert.Equal(expected, Run("GETDBTYPE").ExitCode);
        }
    }
}
