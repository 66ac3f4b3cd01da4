/*
 * Scans the machine's COM ports on a BackgroundWorker. It either lists the ports whose device
 * caption matches ContainsKeys or finds the first port on which the attached SerialObject's
 * StartCommunicate succeeds. Start clears the results and launches DoWork, which runs SearchPort
 * for up to 50 passes with a 200 ms pause between them, re-reading the port list from
 * SerialPortDetector each time. For each candidate port, TryConnect opens a SafeSerialPort with
 * the SerialObject's settings, hands it to StartCommunicate and closes it again. Received data is
 * forwarded to SerialObject.DataReceived, and RunWorkerCompleted fires OnEndSearching unless a
 * cancel was requested.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.IO.Ports;
using System.Windows.Forms;
using System.Threading;


namespace SerialUtility
{
    public class ComSearcher
    {
        /// <summary>
        /// Pairs a port name with its device caption; ToString returns only the caption, so a list
        /// control holding these items displays the caption text.
        /// </summary>
        public class ComPortInfo
        {
            #region PortName
            private string _port_name = string.Empty;
            public string PortName
            {
                get { return _port_name; }
                set { _port_name = value; }
            }
            #endregion
            #region DeviceName
            private string _device_name = string.Empty;
            public string DeviceName
            {
                get { return _device_name; }
                set { _device_name = value; }
            }
            #endregion

            public ComPortInfo(string port_name, string device_name)
            {
                PortName = port_name;
                DeviceName = device_name;
            }

            public override string ToString()
            {
                return string.Format("{0}", this.DeviceName);
            }
        }

        #region ComPorts
        private List<string> _com_ports;
        /// <summary>
        /// Filled only in ListUp mode, with the name of each port that passes the ContainsKeys
        /// filter in the first pass that finds any; Start clears it.
        /// </summary>
        public List<string> ComPorts
        {
            get
            {
                if (_com_ports == null)
                {
                    _com_ports = new List<string>();
                }
                return _com_ports;
            }
        }
        #endregion
        private List<ComPortInfo> _com_port_with_device;
        /// <summary>
        /// Filled in step with ComPorts, in the same order, carrying the caption as well as the
        /// port name.
        /// </summary>
        public List<ComPortInfo> ComPortWithDevice
        {
            get
            {
                if(_com_port_with_device == null)
                {
                    _com_port_with_device = new List<ComPortInfo>();
                }
                return _com_port_with_device;
            }
        }
        #region Found
        private bool _found;
        /// <summary>
        /// True after a ListUp pass adds at least one port, or after TryConnect succeeds in the
        /// other modes; it is still false when OnEndSearching fires after all 50 passes matched
        /// nothing.
        /// </summary>
        public bool Found
        {
            get { return _found; }
            protected set { _found = value; }
        }
        #endregion

        #region Mode
        /// <summary>
        /// SearchPort tests only for ListUp, so None and Search both take the TryConnect path.
        /// </summary>
        public enum SearchMode
        {
            None = 0,
            Search = 1,
            ListUp,
        }
        private SearchMode _mode;
        public SearchMode Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }
        #endregion

        #region Searching
        private bool _searching;
        /// <summary>
        /// Set true by Start before the worker runs and again by DoWork, and set false at the top
        /// of RunWorkerCompleted.
        /// </summary>
        public bool Searching
        {
            get { return this._searching; }
            protected set { this._searching = value; }
        }
        #endregion

        public delegate void EndSearchingDelegate();
        #region OnEndSearching
        private EndSearchingDelegate _end_searching;
        /// <summary>
        /// Called from RunWorkerCompleted, which BackgroundWorker raises on the synchronization
        /// context current when RunWorkerAsync was called, such as the UI thread when Start is
        /// called from a form.
        /// </summary>
        public EndSearchingDelegate OnEndSearching
        {
            get { return _end_searching; }
            set { _end_searching = value; }
        }
        #endregion
        private BackgroundWorker backgroundWorker;

        #region SerialObject
        /// <summary>
        /// Must be assigned before Start: SearchPort reads its settings and sets its Searching flag
        /// without a null check, so a null here throws inside the worker.
        /// </summary>
        private SerialObject _serial_object = null;
        public SerialObject SerialObject
        {
            get { return _serial_object; }
            set { _serial_object = value; }
        }
        #endregion
        #region ContainsKeys
        private List<string> _contains_keys;
        /// <summary>
        /// Empty means no filter; otherwise a caption must contain at least one entry, compared
        /// case-sensitively by string.Contains.
        /// </summary>
        public List<string> ContainsKeys
        {
            get
            {
                if (_contains_keys == null)
                {
                    _contains_keys = new List<string>();
                }
                return _contains_keys;
            }
            set { _contains_keys = value; }
        }
        #endregion

        /// <summary>
        /// Start calls this for every search, so each run gets a fresh worker with its three
        /// handlers attached once.
        /// </summary>
        private bool InitBackgroundWorker()
        {
            backgroundWorker = new BackgroundWorker();
            if(backgroundWorker != null)
            {
                backgroundWorker.WorkerSupportsCancellation = true;
                backgroundWorker.DoWork += new DoWorkEventHandler(DoWork);
                backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(ProgressChanged);
                backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(RunWorkerCompleted);
            }
            return true;
        }

        private bool _cancel_request = false;
        /// <summary>
        /// SearchPort checks this at the start of each pass and after each 200 ms sleep; breaking
        /// on it does not set e.Cancel, so RunWorkerCompleted tests the flag itself.
        /// </summary>
        public bool CancelRequest
        {
            get { return _cancel_request; }
            set { _cancel_request = value; }
        }
        /// <summary>
        /// Sets the flag and also calls CancelAsync, because SearchPort checks both. With the flag
        /// set, or the worker cancelled, RunWorkerCompleted skips OnEndSearching.
        /// </summary>
        public void CancelBackgroundWorker()
        {
            CancelRequest = true;
            if(backgroundWorker != null)
            {
                backgroundWorker.CancelAsync();
            }
        }

        private void DoWork(object sender, DoWorkEventArgs e)
        {
            // Clears the flag when the worker thread starts; a cancel requested before this point
            // still stops the search through CancellationPending.
            _cancel_request = false;
            Searching = true;
            try
            {
                this.SearchPort(e);
            }
            finally
            {
                // An exception in SearchPort skips its own reset of SerialObject.Searching.
                this.SerialObject.Searching = false;
            }
        }
        private void ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }
        /// <summary>
        /// e.Error holds any exception that escaped SearchPort. It is logged, and OnEndSearching
        /// still runs unless a cancel was requested, so the callback cannot assume Found is true.
        /// </summary>
        private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Searching = false;
            if (e.Error != null)
            {
                SerialUtilityLog.ExceptionProc("SearchPort", e.Error);
            }
            if (CancelRequest || e.Cancelled)
            {
                return;
            }
            if (this.OnEndSearching != null)
            {
                this.OnEndSearching();
            }
        }
        /// <summary>
        /// Clears the lists and Found before launching, so readers see only this run's results; it
        /// returns as soon as RunWorkerAsync queues the work, and completion is reported through
        /// OnEndSearching.
        /// </summary>
        public bool Start()
        {
            ComPorts.Clear();
            ComPortWithDevice.Clear();
            this.Found = false;
            this.Searching = false;
            if (InitBackgroundWorker())
            {
                Searching = true;
                backgroundWorker.WorkerReportsProgress = true;
                backgroundWorker.RunWorkerAsync();
            }
            else
            {
                return false;
            }
            return true;
        }

        private void SearchPort(DoWorkEventArgs e)
        {
            // This first read is outside any try, so a WMI failure here ends the worker and
            // reaches RunWorkerCompleted as e.Error.
            var ports = SerialPortDetector.Instance.GetComDeciveList();
            System.Collections.Generic.Dictionary<string, System.Management.ManagementObject> port_devices
                = new System.Collections.Generic.Dictionary<string, System.Management.ManagementObject>();

            int baudrate = 0;
            // The other locals are overwritten from SerialObject below, but retry_num stays 1, so
            // TryConnect makes a single open attempt per port.
            int retry_num = 1;
            System.IO.Ports.Parity parity = System.IO.Ports.Parity.None;
            int data_bits = 8;
            StopBits stop_bits = StopBits.One;
            int read_timeout = 0;
            int write_timeout = 0;
            foreach (string port_name in ports.Keys)
            {
                port_devices.Add(port_name, ports[port_name]);
            }

            this.SerialObject.Searching = true;
            baudrate = this.SerialObject.Baudrate;
            parity = this.SerialObject.Parity;
            data_bits = this.SerialObject.DataBits;
            stop_bits = this.SerialObject.StopBits;
            read_timeout = this.SerialObject.ReadTimeout;
            write_timeout = this.SerialObject.WriteTimeout;
            System.Text.StringBuilder captions = new StringBuilder();

            foreach (string key in port_devices.Keys)
            {
                System.Management.ManagementObject device = port_devices[key];
                string tmpmsg = string.Format("{0}:{1}", key, device.Properties["Caption"].Value.ToString());
                captions.AppendLine(tmpmsg);
            }
            // Fifty passes, each followed by a 200 ms sleep, give about 10 s before giving up when
            // nothing matches, plus whatever time each TryConnect takes.
            int try_num = 50;
            do
            {
                if(this.CancelRequest)
                {
                    break;
                }
                if(backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }
                foreach (string key in port_devices.Keys)
                {
                    System.Management.ManagementObject device = port_devices[key];
                    // Example: with ContainsKeys {"USB Serial"}, the caption "USB Serial Device
                    // (COM3)" passes. "USB Serial bootloader (COM4)" is skipped, because the
                    // bootloader test looks at the whole caption and so no key can mark it found.
                    if (0 < this.ContainsKeys.Count)
                    {
                        bool isFound = false;
                        string tmpDeviceName = device.Properties["Caption"].Value.ToString();
                        foreach (string tmpText in this.ContainsKeys)
                        {
                            if (tmpDeviceName.Contains(tmpText))
                            {
                                // Only the lowercase word is excluded, and only when ContainsKeys
                                // is non-empty.
                                if (tmpDeviceName.Contains("bootloader"))
                                    continue;
                                isFound = true;
                                break;
                            }
                        }
                        if (!isFound)
                        {
                            continue;
                        }
                    }
                    // In ListUp mode every matching port of this pass is added without being
                    // opened; Found then ends the do loop after the pass, so a later pass cannot
                    // add the same port again.
                    if (Mode == SearchMode.ListUp)
                    {
                        ComPorts.Add(key);
                        ComPortWithDevice.Add(new ComPortInfo(key, device.Properties["Caption"].Value.ToString()));
                        Found = true;
                    }
                    else
                    {
                        // The first port whose StartCommunicate succeeds wins, and the rest of
                        // this pass is not tried; TryConnect has already closed the port by the
                        // time it returns.
                        if (TryConnect(key, baudrate, parity, data_bits, stop_bits, read_timeout, write_timeout, retry_num))
                        {
                            this.Found = true;
                            break;
                        }
                    }
                }
                if (this.Found)
                {
                    break;
                }

                // Pause between passes; the list re-read below can then include ports that
                // appeared in the meantime.
                System.Threading.Thread.Sleep(200);
                if (CancelRequest)
                {
                    break;
                }
                if (backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }
                // If reading the port list throws, port_devices stays empty. The next pass then
                // checks nothing but still counts against the 50.
                port_devices.Clear();
                try
                {
                    // Replaces the cleared dictionary with the fresh scan's own dictionary.
                    port_devices = SerialPortDetector.Instance.GetComDeciveList();
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                }
                try_num--;
            } while (try_num > 0);
            this.SerialObject.Searching = false;
        }
        

        /// <summary>
        /// Takes the port by ref so the caller's variable ends up null. Removing a newly created
        /// delegate works because delegate equality compares target and method. Close runs only on
        /// an open port, Dispose always.
        /// </summary>
        private void Disconnect(ref SafeSerialPort com)
        {
            if (com != null)
            {
                com.DataReceived -= new System.IO.Ports.SerialDataReceivedEventHandler(com_DataReceived);
                if (com.IsOpen)
                {
                    com.Close();
                }
                com.Dispose();
                com = null;
            }
        }

        /// <summary>
        /// Tries Open up to retry_num times, with a 100 ms pause after each failed or unopened
        /// attempt; i stays below retry_num only through the break, so the test after the loop
        /// means the port opened. With retry_num 1, success leaves i at 0 and StartCommunicate
        /// runs, while a throw leaves i at 1 and result stays false. The finally closes and
        /// disposes the port on every path, so even a successful probe does not leave it open.
        /// </summary>
        private bool TryConnect(string port, int baudrate, System.IO.Ports.Parity parity, int data_bits, System.IO.Ports.StopBits stop_bits, int read_timeout, int write_timeout, int retry_num)
        {
            bool result = false;
            SafeSerialPort com = null;
            try
            {
                com = new SafeSerialPort(port, baudrate, parity, data_bits, stop_bits);
                // Attached before Open, so data arriving during StartCommunicate's exchange is
                // forwarded to SerialObject.
                com.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(com_DataReceived);
                com.RtsEnable = true;
                com.ReadTimeout = read_timeout;
                com.WriteTimeout = write_timeout;
                int i = 0;
                for (i = 0; i < retry_num; i++)
                {
                    try
                    {
                        com.Open();
                        if (com.IsOpen)
                        {
                            break;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        SerialUtilityLog.ExceptionProc("TryConnect", ex);
                    }
                    System.Threading.Thread.Sleep(100);
                }
                if (retry_num > i)
                {
                    result = StartCommunicate(com);
                }
            }
            catch (System.Exception ex)
            {
                SerialUtilityLog.ExceptionProc("TryConnect", ex);
            }
            finally
            {
                this.Disconnect(ref com);
            }
            return result;
        }

        /// <summary>
        /// Hands the open port to the SerialObject's handshake; returns false when no SerialObject
        /// is assigned.
        /// </summary>
        public bool StartCommunicate(SafeSerialPort com)
        {
            if (this.SerialObject != null)
            {
                return this.SerialObject.StartCommunicate(com);
            }
            return false;
        }

        /// <summary>
        /// SerialPort raises DataReceived on a secondary thread, so SerialObject.DataReceived runs
        /// on neither the worker thread nor the UI thread.
        /// </summary>
        private void com_DataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
        {
            if (this.SerialObject != null)
            {
                this.SerialObject.DataReceived(sender, e);
            }
        }
    }
}
