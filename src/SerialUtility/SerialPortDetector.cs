/*
 * Tracks serial ports in two ways. A polling task compares SerialPort.GetPortNames with the
 * previous list and raises OnAddPort and OnDecreasedPort for the differences. A WMI query maps
 * each COM name to its Plug and Play device object. Start fills the list once without events and
 * then polls every Interval milliseconds until Stop; ComSearcher uses only the WMI query, through
 * the shared Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.IO.Ports;
using System.Net.NetworkInformation;
using System.Threading.Tasks;


namespace SerialUtility
{
    /// <summary>
    /// Event data naming the port that appeared or disappeared.
    /// </summary>
    public class ChangePortEventArgs
    {
        #region PortName
        private string _port_name = string.Empty;
        public string PortName
        {
            get { return _port_name; }
            set { _port_name = value; }
        }
        #endregion
        public ChangePortEventArgs()
        {
            this.PortName = string.Empty;
        }
        public ChangePortEventArgs(string port_name)
        {
            this.PortName = port_name;
        }
    }

    public class SerialPortDetector
    {
        private static SerialPortDetector _instance = null;
        /// <summary>
        /// Created on first access; the constructor is public as well, so separate instances can
        /// also exist.
        /// </summary>
        public static SerialPortDetector Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SerialPortDetector();
                }
                return _instance;
            }
        }

        private List<string> _port_list;
        /// <summary>
        /// Returns the same list object that UpdatePortList refills in place, not a copy; the lock
        /// covers only reading the reference.
        /// </summary>
        public List<string> PortList
        {
            get 
            {
                List<string> tmptgt = null;
                lock (lockObject)
                {
                    tmptgt = this._port_list;
                }
                return tmptgt; 
            }
        }

        public delegate void ChangePortEventHandler(object sender, ChangePortEventArgs e);
        /// <summary>
        /// Both events are raised with a null sender, on the thread running UpdatePortList (the
        /// polling task after Start), while lockObject is held.
        /// </summary>
        public event ChangePortEventHandler OnAddPort;
        public event ChangePortEventHandler OnDecreasedPort;
        
        #region Interval
        private int _interval = 500;
        /// <summary>
        /// Milliseconds between polls; a new value takes effect at the next sleep.
        /// </summary>
        public int Interval
        {
            get { return this._interval; }
            set 
            {
                lock (this.lockObject)
                {
                    this._interval = value;
                }
            }
        }
        #endregion
        private bool _stop_req = false;
        /// <summary>
        /// The polling loop checks this flag after each sleep, so it ends within one Interval plus
        /// any Update still in progress.
        /// </summary>
        public void Stop()
        {
            _stop_req = true;
        }
        #region DebugOut
        private bool _debug_out = false;
        public bool DebugOut
        {
            get { return this._debug_out; }
            set { this._debug_out = value; }
        }
        #endregion

        private object lockObject = new object();
        public SerialPortDetector()
        {
            _port_list = new List<string>();
        }
        ~SerialPortDetector()
        {
            this.Stop();
        }

        public void Start()
        {
            // Runs with init true so ports present at start raise no events; the flag is cleared
            // before the task starts, so an earlier Stop does not end the new loop at once.
            this.UpdatePortList(true);
            this._stop_req = false;
            Task.Factory.StartNew(this.UpdateProc);
        }

        protected void UpdateProc()
        {
            while (!this._stop_req)
            {
                this.Update();
                System.Threading.Thread.Sleep(this.Interval);
            }
        }

        public void Update()
        {
            this.UpdatePortList();
        }

        private void WriteLine(string line)
        {
            this.WriteLine("{0}", line);
        }
        private void WriteLine(string format, params object[] args)
        {
            if (DebugOut)
            {
            }
        }
        /// <summary>
        /// Keys each entry by "COM" plus one to three digits, the first nonzero, taken from the
        /// first match in the entity's Name: "USB Serial Device (COM12)" gives "COM12", and a name
        /// containing "COM1234" gives "COM123". Dictionary.Add throws ArgumentException if two
        /// entities give the same key, and the exception reaches the caller.
        /// </summary>
        public Dictionary<string, ManagementObject> GetComDeciveList()
        {
            string REGEX_COM_DEVICENAME = @"(COM[1-9][0-9]?[0-9]?)";

            Dictionary<string, ManagementObject> devices = new Dictionary<string, ManagementObject>();
            System.Text.RegularExpressions.Regex reg
                = new System.Text.RegularExpressions.Regex(REGEX_COM_DEVICENAME);
            // Every Win32_PnPEntity is read; entities with no Name, or with no COM pattern in it,
            // are skipped.
            using (ManagementClass cls
              = new ManagementClass("Win32_PnPEntity"))
            using (ManagementObjectCollection instances = cls.GetInstances())
            foreach (ManagementObject obj in instances)
            {
                object nameobj = obj.GetPropertyValue("Name");
                if (null == nameobj)
                    continue;

                string name = nameobj.ToString();
                if (!reg.IsMatch(name))
                    continue;

                System.Text.RegularExpressions.Match match = reg.Match(name);
                string comname = match.Value;
                devices.Add(comname, obj);
                WriteLine("----- [Properties]");
                foreach (PropertyData prop in obj.Properties)
                {
                    string comp = prop.Name;
                    object compval = obj.GetPropertyValue(comp);
                    WriteLine("[{0}] = [{1}]", comp, compval);
                }
                WriteLine("-----------------");
            }

            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface card in nics)
            {
                PhysicalAddress addr = card.GetPhysicalAddress();
                this.WriteLine("[{0}] [{1}] [{2}]", card.Name, addr, card.Description);
            }
            return devices;
        }
        /// <summary>
        /// Example: with the previous list {COM1, COM3} and the new names {COM1, COM4},
        /// OnDecreasedPort fires for COM3, OnAddPort fires for COM4, and the list ends as {COM1,
        /// COM4} in GetPortNames order. With init true the comparison runs but raises nothing.
        /// </summary>
        protected void UpdatePortList(bool init = false)
        {
            lock (this.lockObject)
            {
                string[] tmpports = SerialPort.GetPortNames();
                foreach (string key in this._port_list)
                {
                    if (!tmpports.Contains(key))
                    {
                        if (!init && this.OnDecreasedPort != null)
                        {
                            this.OnDecreasedPort(null, new ChangePortEventArgs(key));
                        }
                    }
                }
                foreach (string key in tmpports)
                {
                    if (!this._port_list.Contains(key))
                    {
                        if (!init && this.OnAddPort != null)
                        {
                            this.OnAddPort(null, new ChangePortEventArgs(key));
                        }
                        this._port_list.Add(key);
                    }
                }
                // Rebuilt from the fresh names, replacing the entries added in the loop above, so
                // after each call the list matches the last scan exactly.
                this._port_list.Clear();
                this._port_list.AddRange(tmpports);
            }
        }
    }
}
