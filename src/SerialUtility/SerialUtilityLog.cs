/*
 * Writes timestamped lines to the console. ExceptionProc always prints the method name and
 * exception message, while WriteLine prints only when DebugOut or force is set.
 */
using System;

namespace SerialUtility
{
    public static class SerialUtilityLog
    {
        #region DebugOut
        private static bool _debug_out;
        public static bool DebugOut
        {
            get { return _debug_out; }
            set { _debug_out = value; }
        }
        #endregion
        public static void ExceptionProc(string method, System.Exception ex)
        {
            string tmpline = string.Format("[EXCEPTION] {0} {1}", method, ex.Message);
            WriteLine(tmpline, true);
        }
        /// <summary>
        /// Uses the same timestamp format as SerialObject's debug lines.
        /// </summary>
        public static void WriteLine(string line, bool force = false)
        {
            if (DebugOut || force)
            {
                System.Console.WriteLine("{0},{1}", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff"), line);
            }
        }
    }
}
