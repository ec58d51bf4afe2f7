// Stand-in for the Track-It! Configuration Service and its client library, which can't be had here.
// It plays the service with the folder that TRACKIT_CONFIG_SERVICE names: the file ProductVersion
// holds the product version, and System/<name> each system configuration.
using System;
using System.IO;

namespace TrackIt.Core.Configuration
{
    public class ConfigurationException : Exception
    {
        public ConfigurationException(string message) : base(message)
        {
        }
    }

    public static class ConfigurationFactory
    {
        public static Configuration GetInstance()
        {
            return new Configuration();
        }
    }

    public static class ConfigurationLocatorFactory
    {
        public static ConfigurationLocator GetSystemConfigurationLocator(string name)
        {
            return new ConfigurationLocator { Path = Path.Combine("System", name) };
        }
    }

    public class ConfigurationLocator
    {
        public string Path { get; set; }
    }

    public class ConfigurationData
    {
        public byte[] Content { get; set; }
    }

    public class ConfigurationSection
    {
        public ConfigurationData ConfigurationData { get; set; }
    }

    public class Configuration : IDisposable
    {
        private readonly string _folder = Environment.GetEnvironmentVariable("TRACKIT_CONFIG_SERVICE");

        public string GetProductVersion()
        {
            return File.ReadAllText(Service("ProductVersion"));
        }

        public ConfigurationSection GetRootSection(ConfigurationLocator locator)
        {
            string path = Service(locator.Path);
            if (!File.Exists(path))
            {
                return null;
            }

            return new ConfigurationSection { ConfigurationData = new ConfigurationData { Content = File.ReadAllBytes(path) } };
        }

        public void Dispose()
        {
        }

        private string Service(string path)
        {
            if (string.IsNullOrEmpty(_folder) || !File.Exists(Path.Combine(_folder, "ProductVersion")))
            {
                throw new ConfigurationException("No Configuration Service in the folder '" + _folder + "' that TRACKIT_CONFIG_SERVICE names.");
            }

            return Path.Combine(_folder, path);
        }
    }
}
