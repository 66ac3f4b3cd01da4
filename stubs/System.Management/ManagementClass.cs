// Stand-in for Windows' WMI (System.Management), which Mono does not implement.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management
{
    /// <summary>
    /// A WMI class. Win32_PnPEntity lists this machine's serial devices as Windows names them:
    /// each entry COM&lt;n&gt; in the current folder is one device, and its friendly name is the
    /// first line of COM&lt;n&gt;.name beside it, or "USB Serial Device".
    /// </summary>
    public class ManagementClass : IDisposable
    {
        const string DEFAULT_DEVICE_NAME = "USB Serial Device";

        private string _path;

        public ManagementClass(string path)
        {
            this._path = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            ManagementObjectCollection instances = new ManagementObjectCollection();
            if (this._path != "Win32_PnPEntity")
            {
                return instances;
            }
            Regex port_name = new Regex(@"^COM[0-9]+$");
            foreach (string entry in Directory.GetFileSystemEntries(Directory.GetCurrentDirectory()))
            {
                string port = Path.GetFileName(entry);
                if (!port_name.IsMatch(port))
                {
                    continue;
                }
                string device_name = DEFAULT_DEVICE_NAME;
                string name_file = entry + ".name";
                if (File.Exists(name_file))
                {
                    device_name = File.ReadAllLines(name_file)[0];
                }
                string caption = string.Format("{0} ({1})", device_name, port);
                ManagementObject instance = new ManagementObject();
                instance.Properties.Add(new PropertyData("Name", caption));
                instance.Properties.Add(new PropertyData("Caption", caption));
                instances.Add(instance);
            }
            return instances;
        }

        /// <summary>
        /// Holds nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
