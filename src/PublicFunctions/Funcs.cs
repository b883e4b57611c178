/*
 * Reads the database settings of one section of an INI-style text file into the caller's
 * variables. Read_DBFileSetting first gathers the Name=Value lines found under matching headers
 * into a dictionary. Value then copies each setting found there over the caller's current value,
 * so a setting the section lacks passes through unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace PublicFunctions
{
    public static class Funcs
    {
        /// <summary>
        /// Reads one section of the Config file: "[Section]" headers and "Name=Value" lines.
        /// Returns false when the file or the section is missing; a setting that the section does
        /// not hold keeps its value.
        /// </summary>
        public static bool Read_DBFileSetting(ref bool IsServer, ref string ServerIp, ref string TinyServerIP, ref string SqlInstanceName, ref string DataBaseName, ref string DataBaseUserName, ref string DataBasePassword, string FilePath, string Section)
        {
            if (!File.Exists(FilePath)) return false;

            // Keys ignore case, so "serverip=x" fills ServerIp. A key that appears twice in the
            // section keeps its last value.
            Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            bool inSection = false, found = false;
            foreach (string raw in File.ReadAllLines(FilePath))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    // Each header resets inSection, so "[bradetodb]" matches Section "BradetoDb"
                    // and a later "[Other]" stops the gathering. Lines before any header are
                    // skipped, and so are lines without "=".
                    inSection = line.Substring(1, line.Length - 2).Trim().Equals(Section, StringComparison.OrdinalIgnoreCase);
                    found |= inSection;
                }
                else if (inSection && line.Contains("="))
                    values[line.Substring(0, line.IndexOf('=')).Trim()] = line.Substring(line.IndexOf('=') + 1).Trim();
            }
            if (!found) return false;

            string isServer = Value(values, "IsServer", IsServer.ToString());
            // Only "1" or "true", in any case, sets true, so "yes" gives false. When the key is
            // absent, the default is IsServer.ToString(), "True" or "False", which keeps the
            // current value.
            IsServer = isServer == "1" || isServer.Equals("true", StringComparison.OrdinalIgnoreCase);
            ServerIp = Value(values, "ServerIp", ServerIp);
            TinyServerIP = Value(values, "TinyServerIP", TinyServerIP);
            SqlInstanceName = Value(values, "SqlInstanceName", SqlInstanceName);
            DataBaseName = Value(values, "DataBaseName", DataBaseName);
            DataBaseUserName = Value(values, "DataBaseUserName", DataBaseUserName);
            DataBasePassword = Value(values, "DataBasePassword", DataBasePassword);
            return true;
        }

        private static string Value(Dictionary<string, string> values, string name, string current)
        {
            string value;
            return values.TryGetValue(name, out value) ? value : current;
        }
    }
}
