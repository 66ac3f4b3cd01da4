/*
 * These tests check how the launcher finds its board's serial port. Each test works in the program
 * folder given by ProgramFolderTest, fills it with files named after ports and with BoardStandIn
 * objects, then expects those names back as ports. Window tests run on the UI thread and pump
 * messages until the form's _next step changes. ComSearcher tests run a searcher until its end
 * callback fires, then read Found, ComPorts or the port left on the SerialObject.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NorlarelInstallLauncherCS;
using SerialUtility;
using Xunit;

namespace QFUtil.Tests
{
    /// <summary>
    /// Finding the board's port: the window's search, ComSearcher's rules and handshake, and the
    /// port watcher.
    /// </summary>
    public class SearchTests : ProgramFolderTest
    {
        /// <summary>
        /// Blocks on an event that OnEndSearching sets, so the asserts read results only after the
        /// search says it has ended. The event is created unsignalled before Start, so an end
        /// reported at once is not lost. The 60-second wait fails the test instead of hanging if
        /// the callback never fires.
        /// </summary>
        private static ComSearcher RunSearcher(ComSearcher.SearchMode mode, SerialObject serial_obj, params string[] keys)
        {
            ManualResetEvent ended = new ManualResetEvent(false);
            ComSearcher searcher = new ComSearcher();
            searcher.Mode = mode;
            searcher.SerialObject = serial_obj;
            searcher.ContainsKeys.AddRange(keys);
            searcher.OnEndSearching = () => ended.Set();
            searcher.Start();
            Assert.True(ended.WaitOne(60000));
            return searcher;
        }

        [Fact]
        public void BlackButton_OffersTheFoundPortsAndWaitsForAChoice()
        {
            File.WriteAllText(Path.Combine(this.Folder, "COM5"), string.Empty);
            OnUiThread(() =>
            {
                frmMain form = this.ShowForm();

                Get<ExButton>(form, "btnNextEx1").PerformClick();
                // Pump keeps the message loop running while the search works; the assert below is
                // what fails the test if 15 seconds pass before _next reaches 70.
                Pump(() => Get<int>(form, "_next") == 70, 15000);

                Assert.Equal(70, Get<int>(form, "_next"));
                ComSearcher.ComPortInfo port = Assert.Single(Get<ComboBox>(form, "cmbPortList").Items.Cast<ComSearcher.ComPortInfo>());
                Assert.Equal("COM5", port.PortName);
                // COM5 has no .name file beside it, yet the combo is expected to show it as USB
                // Serial Device followed by the port name in parentheses.
                Assert.Equal("USB Serial Device (COM5)", port.ToString());
            });
        }

        /// <summary>
        /// Captions come from .name files beside COM11 to COM15. In the first row, USB matches
        /// COM12's caption and the second key matches COM13's, giving COM12 and COM13. An empty key
        /// list is expected to keep all five ports.
        /// </summary>
        [Theory]
        [InlineData(new[] { "USB", "SparkFun Pro Micro" }, new[] { "COM12", "COM13" })]
        [InlineData(new[] { "Arduino", "USB Serial", "USB シリアル" }, new[] { "COM11", "COM12" })]
        [InlineData(new string[0], new[] { "COM11", "COM12", "COM13", "COM14", "COM15" })]
        public void ListUp_TakesThePortsWhoseCaptionHoldsAKey(string[] keys, string[] expected)
        {
            string[] names = { "Arduino Leonardo", "USB シリアル デバイス", "SparkFun Pro Micro", "Arduino Leonardo bootloader", "Bluetooth Device" };
            for (int i = 0; i < names.Length; i++)
            {
                // 11 + i pairs names[i] with COM(11+i), so COM11 gets the first caption and COM15
                // the last.
                File.WriteAllText(Path.Combine(this.Folder, "COM" + (11 + i)), string.Empty);
                File.WriteAllText(Path.Combine(this.Folder, "COM" + (11 + i) + ".name"), names[i] + "\n");
            }

            ComSearcher searcher = RunSearcher(ComSearcher.SearchMode.ListUp, new NorroroUSBSerialObject(9600, 1, Parity.None, 8, StopBits.One, 500, 500), keys);

            // The found ports are sorted before comparing, so the order in which the searcher
            // finds them does not matter.
            Assert.Equal(expected, searcher.ComPorts.OrderBy(port => port).ToArray());
        }

        [Fact]
        public void Search_FindsThePortWhoseBoardAnswers()
        {
            this.Own(new BoardStandIn("COM21"));
            File.WriteAllText(Path.Combine(this.Folder, "COM22"), string.Empty);
            NorroroUSBSerialObject serial_obj = new NorroroUSBSerialObject(9600, 1, Parity.None, 8, StopBits.One, 500, 500);

            ComSearcher searcher = RunSearcher(ComSearcher.SearchMode.Search, serial_obj);

            Assert.True(searcher.Found);
            Assert.Equal("COM21", serial_obj.Port);
        }

        [Fact]
        public void Search_DoesNotFindABoardThatNeverAnswers()
        {
            this.Own(new BoardStandIn("COM23")).Pause();

            ComSearcher searcher = RunSearcher(ComSearcher.SearchMode.Search, new NorroroUSBSerialObject(9600, 1, Parity.None, 8, StopBits.One, 50, 50));

            Assert.False(searcher.Found);
        }

        [Fact]
        public void Send_FailsWhenTheWaitOrTheWriteFails()
        {
            BoardStandIn board = this.Own(new BoardStandIn("COM24"));
            NorroroUSBSerialObject serial_obj = new NorroroUSBSerialObject(9600, 1, Parity.None, 8, StopBits.One, 500, 500);
            using (SafeSerialPort com = new SafeSerialPort("COM24", 9600, Parity.None, 8, StopBits.One))
            {
                com.Open();

                // A wait of -2 must make SendAndWait return false rather than throw. Disposing the
                // board under the still-open port must then make a plain Send fail the same way.
                Assert.False(serial_obj.SendAndWait(com, "\r", -2));
                board.Dispose();
                Assert.False(serial_obj.Send(com, "\r"));
            }
        }

        [Fact]
        public void Detector_ReportsPortsThatComeAndGoAfterStart()
        {
            ConcurrentQueue<string> events = new ConcurrentQueue<string>();
            SerialPortDetector detector = new SerialPortDetector();
            detector.Interval = 50;
            detector.OnAddPort += (sender, e) => events.Enqueue("+" + e.PortName);
            detector.OnDecreasedPort += (sender, e) => events.Enqueue("-" + e.PortName);
            // ttyACM7 exists before Start, so it belongs to the starting set and must not be
            // reported as added. Only ttyACM8, which comes and goes after Start, should raise
            // events.
            using (new BoardStandIn("/dev/ttyACM7"))
            {
                detector.Start();
                using (new BoardStandIn("/dev/ttyACM8"))
                {
                    // The 300 ms sleeps give the 50 ms interval several passes to notice each
                    // change.
                    Thread.Sleep(300);
                }
                Thread.Sleep(300);
            }
            detector.Stop();

            // Only the first two events are checked: ttyACM8 added, then removed, in that order. A
            // removal of ttyACM7, disposed just before Stop, may follow and is ignored.
            Assert.Equal(new[] { "+/dev/ttyACM8", "-/dev/ttyACM8" }, events.Take(2).ToArray());
        }
    }
}
