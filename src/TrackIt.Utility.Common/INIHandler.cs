/*
 * Writes the bytes to the named file in the temp folder, replacing any file there, and returns a
 * reader for that path.
 */
using System.IO;

namespace TrackIt.Utility.Common
{
    public static class INIHandler
    {
        public static INIWrapper ConvertByteArrayToFile(string fileName, byte[] content)
        {
            string path = Path.Combine(Path.GetTempPath(), fileName);
            File.WriteAllBytes(path, content);
            return new INIWrapper(path);
        }
    }
}
