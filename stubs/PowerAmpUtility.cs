// Stand-in for the maker's utility library PowerAmp.Utility: an INI file reader, and the
// service-password check, which always refuses.
using System.IO;

namespace PowerAmp.Utility
{
    public class INIConfigHelper
    {
        private readonly string _path;

        public INIConfigHelper(string path)
        {
            _path = path;
        }

        /// <summary>The value of key in [section], or "" when the file, section or key is missing.</summary>
        public string IniReadValue(string section, string key)
        {
            if (!File.Exists(_path)) return "";
            var inSection = false;
            foreach (var raw in File.ReadAllLines(_path))
            {
                var line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                    inSection = line.Substring(1, line.Length - 2).Trim() == section;
                else if (inSection && line.Contains("=") && line.Substring(0, line.IndexOf('=')).Trim() == key)
                    return line.Substring(line.IndexOf('=') + 1).Trim();
            }
            return "";
        }
    }

    public class DateEncrypt
    {
        /// <summary>The maker's service password cannot be checked here: every password is refused.</summary>
        public bool Check(string password)
        {
            return false;
        }
    }
}
