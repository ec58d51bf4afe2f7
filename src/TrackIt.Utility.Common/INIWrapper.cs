/*
 * Reads one value from an INI-style file by rereading the whole file on each call and tracking
 * whether each line lies inside the wanted section; a missing section or key gives an empty
 * string.
 */
using System;
using System.IO;

namespace TrackIt.Utility.Common
{
    public class INIWrapper
    {
        private readonly string _fileName;

        public INIWrapper(string fileName)
        {
            _fileName = fileName;
        }

        public string GetINIValue(string section, string key)
        {
            bool inSection = false;
            foreach (string line in File.ReadAllLines(_fileName))
            {
                string text = line.Trim();
                if (text.StartsWith("[") && text.EndsWith("]"))
                {
                    // Names match ignoring case and outer spaces, so '[ odbc ]' selects ODBC; any
                    // other header ends the section.
                    inSection = text.Substring(1, text.Length - 2).Trim().Equals(section, StringComparison.OrdinalIgnoreCase);
                }
                else if (inSection)
                {
                    int equals = text.IndexOf('=');
                    // The check equals > 0 skips lines without '=' or starting with it; the value
                    // is everything after the first '=', so 'a=b=c' yields 'b=c'.
                    if (equals > 0 && text.Substring(0, equals).Trim().Equals(key, StringComparison.OrdinalIgnoreCase))
                    {
                        return text.Substring(equals + 1).Trim();
                    }
                }
            }

            return string.Empty;
        }

        public void DeleteTemporaryINIFile()
        {
            File.Delete(_fileName);
        }
    }
}
