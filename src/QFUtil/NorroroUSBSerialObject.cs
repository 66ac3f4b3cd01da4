using System;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;
using SerialUtility;

namespace QFUtil
{
    /// <summary>
    /// The robot's USB serial protocol: the board answers a carriage return, which is the
    /// handshake that ComSearcher's Search mode runs on each port.
    /// </summary>
    public class NorroroUSBSerialObject : SerialObject
    {
        /// <summary>
        /// Mono never raises SerialPort.DataReceived.
        /// </summary>
        private static readonly bool IS_MONO = Type.GetType("Mono.Runtime") != null;

        public NorroroUSBSerialObject(int baudrate, int retry_num, Parity parity, int data_bits, StopBits stop_bits, int read_timeout, int write_timeout)
            : base(baudrate, retry_num, parity, data_bits, stop_bits, read_timeout, write_timeout)
        {
        }

        /// <summary>
        /// Adds the text waiting on the port to ReceivedString and wakes a SendAndWait that waits
        /// for it.
        /// </summary>
        public override void DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            SerialPort com = (SerialPort)sender;
            this.ReceivedString += com.ReadExisting();
            this.Received = true;
            AutoResetEvent resp_wait = this.RespWait;
            if (resp_wait != null)
            {
                resp_wait.Set();
            }
        }

        /// <summary>
        /// Sends a carriage return and records the port when the board answers. On Mono a task
        /// hands the answer to DataReceived while it is awaited.
        /// </summary>
        public override bool StartCommunicate(SafeSerialPort com)
        {
            bool waiting = true;
            Task poll = Task.Run(() =>
            {
                while (IS_MONO && waiting)
                {
                    if (com.BytesToRead > 0)
                    {
                        this.DataReceived(com, null);
                    }
                    Thread.Sleep(10);
                }
            });
            this.SendAndWait(com, "\r", this.ReadTimeout);
            waiting = false;
            poll.Wait();
            if (this.Received)
            {
                this.Port = com.PortName;
                return true;
            }
            return false;
        }
    }
}
