using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace QFUtil.Tests
{
    /// <summary>
    /// Runs stubs/board.py, the board stand-in, on a pseudo terminal linked at a path.
    /// </summary>
    public sealed class BoardStandIn : IDisposable
    {
        private Process _process;

        public BoardStandIn(string link)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs", "board.py")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            this._process = Process.Start(new ProcessStartInfo("python3", string.Format("\"{0}\" \"{1}\"", Path.Combine(dir, "stubs", "board.py"), link)) { UseShellExecute = false });
            for (int i = 0; i < 100 && !File.Exists(link); i++)
            {
                Thread.Sleep(50);
            }
        }

        private void Signal(string signal)
        {
            Process.Start(new ProcessStartInfo("kill", "-" + signal + " " + this._process.Id) { UseShellExecute = false }).WaitForExit();
        }

        /// <summary>
        /// Stops the board's program, so that its port stays but nothing answers.
        /// </summary>
        public void Pause()
        {
            this.Signal("STOP");
        }

        public void Dispose()
        {
            if (!this._process.HasExited)
            {
                this.Signal("CONT");
                this.Signal("TERM");
                this._process.WaitForExit();
            }
        }
    }
}
