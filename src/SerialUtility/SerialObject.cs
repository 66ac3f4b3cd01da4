/*
 * Base for device protocols driven over a SafeSerialPort. It holds the line settings that
 * ComSearcher copies into TryConnect, and offers Send and SendAndWait for commands. Derived
 * classes implement StartCommunicate, which ComSearcher calls on each opened port to decide
 * whether the device is there, and DataReceived, which gets every serial receive event for that
 * port. SendAndWait blocks on RespWait, which this class never sets; the property is protected so
 * a derived DataReceived can signal it.
 */
using System;
using System.IO.Ports;
using System.Threading;

namespace SerialUtility
{
    public abstract class SerialObject
    {
        #region DebugOut
        private bool _debug_out;
        public bool DebugOut
        {
            get { return this._debug_out; }
            set { this._debug_out = value; }
        }
        #endregion

        #region Port
        private string _port = string.Empty;
        public string Port
        {
            get { return this._port; }
            set { this._port = value; }
        }
        #endregion
        #region Baudrate
        private int _baudrate = 0;
        public int Baudrate
        {
            get { return this._baudrate; }
            set { this._baudrate = value; }
        }
        #endregion
        #region RetryNum
        private int _retry_num = 1;
        public int RetryNum
        {
            get { return this._retry_num; }
            set { this._retry_num = value; }
        }
        #endregion
        #region Parity
        private System.IO.Ports.Parity _parity;
        public System.IO.Ports.Parity Parity
        {
            get { return this._parity; }
            set { this._parity = value; }
        }
        #endregion
        #region DataBits
        private int _data_bits = 8;
        public int DataBits
        {
            get { return this._data_bits; }
            set { this._data_bits = value; }
        }
        #endregion
        #region StopBits
        private StopBits _stop_bits = StopBits.One;
        public StopBits StopBits
        {
            get { return this._stop_bits; }
            set { this._stop_bits = value; }
        }
        #endregion
        #region ReadTimeout
        private int _read_timeout = 500;
        /// <summary>
        /// Milliseconds; ComSearcher copies this and WriteTimeout onto each probe port.
        /// </summary>
        public int ReadTimeout
        {
            get { return this._read_timeout; }
            set { this._read_timeout = value; }
        }
        #endregion
        #region WriteTimeout
        private int _write_timeout = 500;
        public int WriteTimeout
        {
            get { return this._write_timeout; }
            set { this._write_timeout = value; }
        }
        #endregion
        #region RespWait
        private AutoResetEvent _resp_wait = null;
        /// <summary>
        /// Exists only during a SendAndWait call: it is created before the write and disposed and
        /// set to null afterwards, so code that signals it must allow for null.
        /// </summary>
        protected AutoResetEvent RespWait
        {
            get { return this._resp_wait; }
            set { this._resp_wait = value; }
        }
        #endregion
        #region Searching
        private bool _searching;
        /// <summary>
        /// Set true by ComSearcher while its SearchPort runs with this object, and false when the
        /// search ends, even after an exception.
        /// </summary>
        public bool Searching
        {
            get { return this._searching; }
            set { this._searching = value; }
        }
        #endregion
        #region Received
        private bool _received;
        /// <summary>
        /// Send resets this and ReceivedString before each command; only this class and derived
        /// classes can set them.
        /// </summary>
        public bool Received
        {
            get { return this._received; }
            protected set { this._received = value; }
        }
        #endregion
        #region ReceivedString
        private string _received_string = string.Empty;
        public string ReceivedString
        {
            get { return this._received_string; }
            protected set { this._received_string = value; }
        }
        #endregion


        /// <summary>
        /// Only the baud rate is required; the defaults are one open attempt, no parity, 8 data
        /// bits, one stop bit and 500 ms read and write timeouts.
        /// </summary>
        public SerialObject(int baudrate, int retry_num = 1, System.IO.Ports.Parity parity = System.IO.Ports.Parity.None, int data_bits = 8, System.IO.Ports.StopBits stop_bits = StopBits.One, int read_timeout = 500, int write_timeout = 500)
        {
            this.Baudrate = baudrate;
            this.RetryNum = retry_num;
            this.Parity = parity;
            this.DataBits = data_bits;
            this.StopBits = stop_bits;
            this.ReadTimeout = read_timeout;
            this.WriteTimeout = write_timeout;
        }
        /// <summary>
        /// Prints to the console with a millisecond timestamp, and only while DebugOut is true.
        /// </summary>
        protected void DebugOutWriteLine(string line)
        {
            if (this.DebugOut)
            {
                System.Console.WriteLine("[DEBUG] {0},{1}", System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff"), line);
            }
        }

        /// <summary>
        /// Clears Received and ReceivedString before writing, so a reply left over from the
        /// previous command is not taken for this one. Returns false when the port is closed or
        /// the write fails.
        /// </summary>
        public bool Send(SafeSerialPort com, string cmd)
        {
            try
            {
                this.Received = false;
                this.ReceivedString = string.Empty;
                if (!com.IsOpen)
                {
                    return false;
                }
                // Carriage returns are removed only from the debug line; com.Write sends cmd
                // unchanged.
                this.DebugOutWriteLine(cmd.Replace("\r",""));
                com.Write(cmd);
            }
            catch (System.Exception ex)
            {
                SerialUtilityLog.ExceptionProc("Send", ex);
                return false;
            }
            return true;
        }

        private bool _stop_request = false;
        /// <summary>
        /// Checked only before sending in SendAndWait; a wait already in progress runs on until its
        /// signal or timeout.
        /// </summary>
        public bool StopRequest
        {
            get { return _stop_request; }
            set { _stop_request = value; }
        }

        /// <summary>
        /// Returns false on StopRequest, a failed send, no response within wait_msec, or an
        /// exception.
        /// </summary>
        public bool SendAndWait(SafeSerialPort com, string cmd, int wait_msec)
        {
            try
            {
                if(StopRequest)
                {
                    DebugOutWriteLine(string.Format("[INFO ] Detect stop request no send command (cmd={0}).", cmd.Replace("\r", "")));
                    return false;
                }
                // Created before Send so that a reply arriving right after the write, on the
                // serial event thread, already finds a handle to signal; an AutoResetEvent keeps a
                // Set made before WaitOne starts.
                this.RespWait = new AutoResetEvent(false);
                if (!this.Send(com, cmd))
                {
                    this.DebugOutWriteLine("[ERROR] Send failure.");
                    return false;
                }
                // A wait_msec of Timeout.Infinite (-1) waits with no limit, and 0 only tests
                // whether the event is already set.
                if (!this.RespWait.WaitOne(wait_msec))
                {
                    this.DebugOutWriteLine("[ERROR] Detect timeout.");
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                SerialUtilityLog.ExceptionProc("SendAndWait", ex);
                return false;
            }
            finally
            {
                if (this.RespWait != null)
                {
                    this.RespWait.Dispose();
                    this.RespWait = null;
                }
            }
            return true;
        }
        public abstract void DataReceived(object sender, SerialDataReceivedEventArgs e);
        public abstract bool StartCommunicate(SafeSerialPort com);
    }
}
