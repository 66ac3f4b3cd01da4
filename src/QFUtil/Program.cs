using System;
using System.IO;
using System.Windows.Forms;

namespace QFUtil
{
    /// <summary>
    /// Starts the program and reads its INI settings.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmMain());
        }

        /// <summary>
        /// Returns the value of key in [section] of a Windows INI file. Section and key are
        /// matched without regard to case; a missing section or key gives "".
        /// </summary>
        public static string GetIniValue(string file, string section, string key)
        {
            string current_section = null;
            foreach (string raw_line in File.ReadAllLines(file))
            {
                string line = raw_line.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current_section = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }
                int pos = line.IndexOf('=');
                if (pos < 0 || !string.Equals(current_section, section, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                if (string.Equals(line.Substring(0, pos).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    return line.Substring(pos + 1).Trim();
                }
            }
            return string.Empty;
        }
    }
}
