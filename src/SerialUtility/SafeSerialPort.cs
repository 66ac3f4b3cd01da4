/*
 * A SerialPort that keeps the BaseStream it had right after Open, and closes that stream itself in
 * Dispose once the port is closed, logging an UnauthorizedAccessException instead of throwing it.
 */
using System;
using System.IO.Ports;
using System.IO;

namespace SerialUtility
{
    public class SafeSerialPort : SerialPort
    {
        protected bool _userOpen;
        protected System.IO.Stream _safeBaseStream;

        public SafeSerialPort(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits) :base(portName, baudRate, parity, dataBits, stopBits)
        {
        }

        /// <summary>
        /// Hides rather than overrides the base Open, so the stream is cached only when Open is
        /// called through a SafeSerialPort reference.
        /// </summary>
        public new void Open()
        {
            base.Open();
            _userOpen = true;
            _safeBaseStream = this.BaseStream;
        }
        protected override void Dispose(bool disposing)
        {
            // This path is taken after Disconnect has closed the port; base.Dispose follows in
            // every case.
            if (_userOpen && !IsOpen)
            {
                try
                {
                    _userOpen = false;
                    if (disposing)
                    {
                        _safeBaseStream.Close();
                    }
                }
                catch (System.UnauthorizedAccessException ex)
                {
                    SerialUtilityLog.ExceptionProc("Dispose", ex);
                }
            }
            base.Dispose(disposing);
        }
    }
}
