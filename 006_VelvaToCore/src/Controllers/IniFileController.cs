using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace VelvaTo.Core.Controllers
{
    /// <summary>
    /// Reads and writes an INI file. Read and Write use the file's default section, named after the file
    /// (e.g. [SmartAPI.Universal.SelfHost] in SmartAPI.Universal.SelfHost.ini); ReadManually and WriteManually
    /// find the key on any line of the file, whatever its section. Keys are matched case-insensitively; a key
    /// that is missing reads as null.
    /// </summary>
    public class IniFileController
    {
        private static readonly object _lock = new object();
        private static IniFileController _instance;

        private readonly string _path;
        private readonly string _section;

        /// <param name="path">The INI file; ".ini" is added when the path has no such extension</param>
        public IniFileController(string path)
        {
            _path = path.EndsWith(".ini", StringComparison.OrdinalIgnoreCase) ? path : path + ".ini";
            _section = Path.GetFileNameWithoutExtension(_path);
        }

        /// <summary>
        /// The app's INI file: next to the exe and named after it (the exe's configuration file with ".ini"
        /// in place of ".exe.config").
        /// </summary>
        public static IniFileController GetInstance()
        {
            lock (_lock)
            {
                if (_instance == null)
                {
                    var configFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
                    var name = Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(configFile));
                    _instance = new IniFileController(Path.Combine(Path.GetDirectoryName(configFile), name + ".ini"));
                }
                return _instance;
            }
        }

        public string Read(string key)
        {
            lock (_lock)
            {
                var lines = ReadLines();
                int start = FindSection(lines);
                if (start < 0)
                    return null;
                for (int i = start + 1; i < lines.Count && !IsSection(lines[i]); i++)
                {
                    if (TryGetValue(lines[i], key, out string value))
                        return value;
                }
                return null;
            }
        }

        /// <summary>
        /// Sets the key in the default section; a null value removes the key.
        /// </summary>
        public void Write(string key, string value)
        {
            lock (_lock)
            {
                var lines = ReadLines();
                int start = FindSection(lines);
                if (start < 0)
                {
                    if (value == null)
                        return;
                    lines.Add($"[{_section}]");
                    start = lines.Count - 1;
                }
                int end = start + 1;
                for (; end < lines.Count && !IsSection(lines[end]); end++)
                {
                    if (TryGetValue(lines[end], key, out _))
                    {
                        if (value == null)
                            lines.RemoveAt(end);
                        else
                            lines[end] = $"{key}={value}";
                        WriteLines(lines);
                        return;
                    }
                }
                if (value == null)
                    return;
                // After the section's last setting, before any blank lines that close it.
                while (end > start + 1 && string.IsNullOrWhiteSpace(lines[end - 1]))
                    end--;
                lines.Insert(end, $"{key}={value}");
                WriteLines(lines);
            }
        }

        /// <summary>
        /// The value of the first line of the file that sets the key, in any section.
        /// </summary>
        public string ReadManually(string key)
        {
            lock (_lock)
            {
                foreach (var line in ReadLines())
                {
                    if (TryGetValue(line, key, out string value))
                        return value;
                }
                return null;
            }
        }

        /// <summary>
        /// Sets the value on the first line of the file that sets the key, in any section; the line is
        /// added at the end of the file when there is none.
        /// </summary>
        public void WriteManually(string key, string value)
        {
            lock (_lock)
            {
                var lines = ReadLines();
                for (int i = 0; i < lines.Count; i++)
                {
                    if (TryGetValue(lines[i], key, out _))
                    {
                        lines[i] = lines[i].Substring(0, lines[i].IndexOf('=') + 1) + value;
                        WriteLines(lines);
                        return;
                    }
                }
                lines.Add($"{key}={value}");
                WriteLines(lines);
            }
        }

        private List<string> ReadLines()
        {
            return File.Exists(_path) ? new List<string>(File.ReadAllLines(_path)) : new List<string>();
        }

        private void WriteLines(List<string> lines)
        {
            File.WriteAllLines(_path, lines, new UTF8Encoding(false));
        }

        private int FindSection(List<string> lines)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                var line = lines[i].Trim();
                if (IsSection(line) && string.Equals(line.Substring(1, line.Length - 2).Trim(), _section, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }

        private static bool IsSection(string line)
        {
            line = line.Trim();
            return line.StartsWith("[") && line.EndsWith("]");
        }

        private static bool TryGetValue(string line, string key, out string value)
        {
            value = null;
            var trimmed = line.TrimStart();
            if (trimmed.StartsWith(";") || trimmed.StartsWith("#"))
                return false;
            int separator = trimmed.IndexOf('=');
            if (separator < 0 || !string.Equals(trimmed.Substring(0, separator).Trim(), key, StringComparison.OrdinalIgnoreCase))
                return false;
            value = trimmed.Substring(separator + 1).Trim();
            return true;
        }
    }
}
