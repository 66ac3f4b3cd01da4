// Stand-in for Windows' WMI (System.Management), which Mono does not implement.
using System;
using System.Collections.Generic;

namespace System.Management
{
    /// <summary>
    /// The instances of a WMI class.
    /// </summary>
    public class ManagementObjectCollection : List<ManagementObject>, IDisposable
    {
        /// <summary>
        /// Holds nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
