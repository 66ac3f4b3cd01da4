using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Arduino
{
    /// <summary>
    /// Writes a hex file to a board with avrdude.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// How long to wait for the bootloader's port after the 1200-baud touch.
        /// </summary>
        const int BOOTLOADER_WAIT_MSEC = 3000;

        public delegate void WriteConsoleDelegate(string str);
        #region OnWriteConsole
        private static WriteConsoleDelegate _on_write_console;
        public static WriteConsoleDelegate OnWriteConsole
        {
            get { return _on_write_console; }
            set { _on_write_console = value; }
        }
        #endregion
        #region CancelRequest
        private static volatile bool _cancel_request = false;
        public static bool CancelRequest
        {
            get { return _cancel_request; }
            set { _cancel_request = value; }
        }
        #endregion

        private static void WriteLine(string line)
        {
            if (OnWriteConsole != null)
            {
                OnWriteConsole(line + "\r\n");
            }
        }

        /// <summary>
        /// Resets the board into its bootloader and writes hex_file with avrdude, run in cwd.
        /// avrdude's output goes to OnWriteConsole on the calling thread. Returns true only when
        /// avrdude exits with 0; a failure writes a line with "ERROR".
        /// </summary>
        public static bool Upload(string port, Board board, string hex_file, string cwd, bool is_3v3)
        {
            try
            {
                if (board == null)
                {
                    WriteLine("ERROR: no board to upload to.");
                    return false;
                }
                WriteLine(string.Format("{0} ({1}) {2} {3}", board.Name, is_3v3 ? "3.3V" : "5.0V", port, hex_file));

                port = TouchBootloader(port);
                if (CancelRequest)
                {
                    return false;
                }

                string avrdude = "avrdude";
                if (System.Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    avrdude = Path.Combine(Application.StartupPath, "avrdude.exe");
                }
                ProcessStartInfo info = new ProcessStartInfo(avrdude, string.Format(
                    "-p{0} -c{1} -P{2} -b{3} -D -Uflash:w:\"{4}\":i", board.Mcu, board.Protocol, port, board.Speed, hex_file));
                info.WorkingDirectory = cwd;
                info.UseShellExecute = false;
                info.CreateNoWindow = true;
                info.RedirectStandardError = true;

                ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
                using (Process proc = new Process())
                {
                    proc.StartInfo = info;
                    proc.ErrorDataReceived += (sender, e) =>
                    {
                        if (e.Data != null)
                        {
                            lines.Enqueue(e.Data);
                        }
                    };
                    proc.Start();
                    proc.BeginErrorReadLine();
                    while (!proc.WaitForExit(10))
                    {
                        WriteLines(lines);
                        Application.DoEvents();
                        if (CancelRequest)
                        {
                            if (!proc.HasExited)
                            {
                                proc.Kill();
                            }
                            return false;
                        }
                    }
                    // The parameterless wait also waits for the redirected output to end.
                    proc.WaitForExit();
                    WriteLines(lines);
                    return proc.ExitCode == 0;
                }
            }
            catch (Exception ex)
            {
                WriteLine("ERROR: " + ex.Message);
                return false;
            }
        }

        private static void WriteLines(ConcurrentQueue<string> lines)
        {
            string line;
            while (lines.TryDequeue(out line))
            {
                WriteLine(line);
            }
        }

        /// <summary>
        /// Opens the port at 1200 baud and closes it, which restarts the board into its
        /// bootloader, then returns the bootloader's port: a port that was not listed before the
        /// touch, or the given port when none appears.
        /// </summary>
        private static string TouchBootloader(string port)
        {
            string[] before = SerialPort.GetPortNames();
            using (SerialPort touch = new SerialPort(port, 1200))
            {
                touch.Open();
                touch.Close();
            }
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < BOOTLOADER_WAIT_MSEC && !CancelRequest)
            {
                string added = SerialPort.GetPortNames().Except(before).FirstOrDefault();
                if (added != null)
                {
                    return added;
                }
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return port;
        }
    }
}
