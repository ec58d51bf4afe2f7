/*
 * A command-line helper for an installer that either probes the configuration service or reports
 * whether the stored configuration names an Oracle database. Main checks that some argument
 * exists, lets ReadCommandLineArgs set two static flags, runs the selected check, then prints its
 * integer result and uses it as the process exit code. If both keywords are given, the connection
 * test wins. Failures are echoed to the console and appended to a log file under the temp folder.
 */
using System;
using System.IO;
using TrackIt.Core.Configuration;
using TrackIt.Utility.Common;

namespace WebInstallerTool
{

    class Program
    {
        /// <summary>
        /// Set by ReadCommandLineArgs and read once by Main, which checks this flag before
        /// _getDBType.
        /// </summary>
        private static bool _testConnection = false;
        private static bool _getDBType = false;

        static void Main(string[] args)
        {
            int result = 0;

            // An empty argument list prints usage and exits with code 1 before any flag parsing
            // happens.
            if (args.Length == 0)
            {
                Usage();
                System.Environment.Exit(1);
            }

            ReadCommandLineArgs();

            if (_testConnection)
            {
                result = TestServiceConnection();
            }
            else if (_getDBType)
            {
                result = GetDBTypeFromTrackitCfg();
            }
            else
            {
                Usage();
                System.Environment.Exit(1);
            }

            // The same number is printed and returned as the exit code, so a caller can read
            // either the output or the exit status.
            Console.WriteLine(result);
            System.Environment.Exit(result);
        }

        private static void Usage()
        {
            Console.WriteLine();
            Console.WriteLine("Usage: \"WebInstallerTool TESTCONNECTION\" or \"WebInstallerTool GETDBTYPE\"");
            Console.WriteLine();
        }

        /// <summary>
        /// Scans Environment.GetCommandLineArgs rather than Main's args, so element zero is the
        /// program path; a keyword matches only as a whole argument, ignoring case.
        /// </summary>
        private static void ReadCommandLineArgs()
        {
            foreach (string s in System.Environment.GetCommandLineArgs())
            {
                if (s.Equals("TESTCONNECTION", System.StringComparison.OrdinalIgnoreCase))
                {
                    _testConnection = true;
                }
                if (s.Equals("GETDBTYPE", System.StringComparison.OrdinalIgnoreCase))
                {
                    _getDBType = true;
                }
            }
        }

        /// <summary>
        /// Any call to GetProductVersion that returns counts as a working connection, and its value
        /// is discarded. Returns 0 on success, 1 for a ConfigurationException and 2 for any other
        /// exception; the using block disposes the configuration on each path.
        /// </summary>
        private static int TestServiceConnection()
        {
            int result = 1;

            using (var config = TrackIt.Core.Configuration.ConfigurationFactory.GetInstance())
            {
                try
                {
                    config.GetProductVersion();
                    Console.WriteLine("Connection to Configuration Service succeeded.");
                    result = 0;
                }
                catch (ConfigurationException ce)
                {
                    Console.WriteLine("Could not connect to Service Management service.");
                    Console.WriteLine(ce.Message);
                    WriteToErrorFile("Could not connect to Service Management service.");
                    WriteToErrorFile(ce.Message);
                    result = 1;
                }
                catch (Exception e)
                {
                    Console.WriteLine("Unknown exception raised connecting to Service Management service.");
                    Console.WriteLine(e.Message);
                    WriteToErrorFile("Unknown exception raised connecting to Service Management service.");
                    WriteToErrorFile(e.Message);
                    result = 2;
                }
            }

            return result;
        }

        /// <summary>
        /// Fetches the root section of the TrackItConfig system configuration, writes its bytes to
        /// a temporary INI file and reads DBTYPE from the ODBC section. Returns 1 for Oracle, 0
        /// otherwise, 2 for a ConfigurationException and 3 for any other exception.
        /// </summary>
        private static int GetDBTypeFromTrackitCfg()
        {
            const string FILENAME = "TrackItConfig";
            const string TRACKIT_FILE_NAME = "TrackIt.cfg";
            const string SECTION_NAME = "ODBC";
            const string DB_TYPE_NAME = "DBTYPE";
            const int ORACLE = 1;
            const int NOT_ORACLE = 0;
            string dbValue;

            ConfigurationLocator systemConfigurationLocator = ConfigurationLocatorFactory.GetSystemConfigurationLocator(FILENAME);
            TrackIt.Core.Configuration.Configuration newConfig = ConfigurationFactory.GetInstance();
            try
            {
                ConfigurationSection trackitSection = newConfig.GetRootSection(systemConfigurationLocator);
                if (trackitSection != null)
                {
                    byte[] convertedTrackitData = trackitSection.ConfigurationData.Content;
                    INIWrapper iniFileWrapper = INIHandler.ConvertByteArrayToFile(TRACKIT_FILE_NAME, convertedTrackitData);
                    // The inner finally removes the temporary INI file even when GetINIValue
                    // throws, before the outer catch handles the exception.
                    try
                    {
                        dbValue = iniFileWrapper.GetINIValue(SECTION_NAME, DB_TYPE_NAME);
                    }
                    finally
                    {
                        if (iniFileWrapper != null)
                        {
                            iniFileWrapper.DeleteTemporaryINIFile();
                        }
                    }

                    // Upper-casing makes the test case-insensitive, so "oracle11" returns 1 and
                    // "SQLServer" returns 0.
                    if (dbValue.ToUpper().Contains("ORACLE"))
                    {
                        return ORACLE;
                    }
                    else
                    {
                        return NOT_ORACLE;
                    }
                }

                // A missing root section is reported as not Oracle rather than as an error.
                return NOT_ORACLE;
            }
            catch (ConfigurationException ce)
            {
                Console.WriteLine("Could not connect to Service Management service.");
                Console.WriteLine(ce.Message);
                WriteToErrorFile("Could not connect to Service Management service.");
                WriteToErrorFile(ce.Message);
                return 2;
            }
            catch (Exception e)
            {
                Console.WriteLine("Unknown exception raised connecting to Service Management service.");
                Console.WriteLine(e.Message);
                WriteToErrorFile("Unknown exception raised connecting to Service Management service.");
                WriteToErrorFile(e.Message);
                return 3;
            }
            finally
            {
                // Runs after every return in the try and catch blocks, so the configuration is
                // disposed on all paths.
                if (newConfig != null)
                {
                    newConfig.Dispose();
                }
            }
        }

        /// <summary>
        /// Appends a timestamped entry to WebInstallerTool.log in a TIInstall folder under the temp
        /// path, creating the folder if needed. Every exception is swallowed, so a logging failure
        /// never changes the exit code.
        /// </summary>
        private static void WriteToErrorFile(String Text)
        {
            try
            {
                String tempPath = Path.GetTempPath();
                string tiInstallPath = Path.Combine(tempPath, "TIInstall");
                if (!Directory.Exists(tiInstallPath))
                {
                    Directory.CreateDirectory(tiInstallPath);
                }

                string logFile = Path.Combine(tiInstallPath, "WebInstallerTool.log");
                File.AppendAllText(logFile, DateTime.Now + Environment.NewLine + Text + Environment.NewLine);
            }
            catch
            { }
        }
    }

}
