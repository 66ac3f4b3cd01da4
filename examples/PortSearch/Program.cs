/*
 * Prints serial ports as they are added or removed for a given number of seconds, then searches
 * for the port whose board answers the handshake. Main blocks on an event that the searcher's end
 * callback sets, then reads Found and the port the serial object recorded.
 */
using System;
using System.IO.Ports;
using System.Threading;
using QFUtil;
using SerialUtility;

namespace PortSearch
{
    /// <summary>
    /// Watches the serial ports for the number of seconds given as the argument, printing each
    /// port added or removed, then searches for the port whose board answers the handshake.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Defaults to 10 seconds; a non-numeric argument makes int.Parse throw.
            int seconds = args.Length > 0 ? int.Parse(args[0]) : 10;

            SerialPortDetector detector = SerialPortDetector.Instance;
            detector.OnAddPort += (sender, e) => Console.WriteLine("Added: {0}", e.PortName);
            detector.OnDecreasedPort += (sender, e) => Console.WriteLine("Removed: {0}", e.PortName);
            detector.Start();
            Console.WriteLine("Watching the ports for {0} s...", seconds);
            Thread.Sleep(seconds * 1000);
            detector.Stop();

            NorroroUSBSerialObject serial_obj = new NorroroUSBSerialObject(9600, 1, Parity.None, 8, StopBits.One, 500, 500);
            ManualResetEvent ended = new ManualResetEvent(false);
            ComSearcher searcher = new ComSearcher();
            searcher.SerialObject = serial_obj;
            searcher.Mode = ComSearcher.SearchMode.Search;
            // Set before Start so the end of the search cannot be missed.
            searcher.OnEndSearching = () => ended.Set();
            Console.WriteLine("Searching for the board...");
            searcher.Start();
            ended.WaitOne();
            if (searcher.Found)
            {
                // StartCommunicate stores the name of the port that answered.
                Console.WriteLine("Answered: {0}", serial_obj.Port);
            }
            else
            {
                Console.WriteLine("No port answered.");
            }
        }
    }
}
