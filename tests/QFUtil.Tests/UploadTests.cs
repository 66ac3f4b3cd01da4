using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Arduino;
using NorlarelInstallLauncherCS;
using SerialUtility;
using Xunit;

namespace QFUtil.Tests
{
    /// <summary>
    /// Writing the firmware: through the window, its folder rule, and Upload's failures.
    /// </summary>
    public class UploadTests : ProgramFolderTest
    {
        /// <summary>
        /// Two different byte strings let a test tell which folder's firmware reached the board.
        /// </summary>
        private static readonly byte[] FIRMWARE_5V = Encoding.ASCII.GetBytes("firmware for the 5.0V board");
        private static readonly byte[] FIRMWARE_3V3 = Encoding.ASCII.GetBytes("firmware for the 3.3V board");

        /// <summary>
        /// Presses the board button, chooses the port when the search has listed it and presses
        /// Next; returns the step that the window reached.
        /// </summary>
        private int UploadThroughTheWindow(string button, string port, BoardStandIn board_to_stop = null)
        {
            int step = 0;
            OnUiThread(() =>
            {
                frmMain form = this.ShowForm();
                Get<ExButton>(form, button).PerformClick();
                Pump(() => Get<int>(form, "_next") == 70, 15000);
                ComboBox ports = Get<ComboBox>(form, "cmbPortList");
                // Single throws if the port is missing from the list or listed twice, so the test
                // fails with an exception instead of an assert.
                ports.SelectedItem = ports.Items.Cast<ComSearcher.ComPortInfo>().Single(info => info.PortName == port);
                if (board_to_stop != null)
                {
                    // The board is removed after the port is chosen but before Next, so it
                    // vanishes between search and upload.
                    board_to_stop.Dispose();
                }
                Get<Button>(form, "btnNext").PerformClick();
                // _next is read right after the click, so the upload must finish within the click
                // handler for 90 or 91 to show.
                step = Get<int>(form, "_next");
            });
            return step;
        }

        [Fact]
        public void Upload_WritesTheFirmwareToTheChosenPort()
        {
            this.Own(new BoardStandIn("COM31"));
            this.WriteHex(Path.Combine("hex", "5.0v"), FIRMWARE_5V);

            Assert.Equal(90, this.UploadThroughTheWindow("btnNextEx2", "COM31"));
            // Only the leading bytes are compared, so anything stored in COM31.bin after the
            // firmware does not matter.
            Assert.Equal(FIRMWARE_5V, File.ReadAllBytes(Path.Combine(this.Folder, "COM31.bin")).Take(FIRMWARE_5V.Length));
        }

        [Fact]
        public void Upload_TakesTheWhiteConnectorsFirmwareFrom3v3()
        {
            // The white setting shows btnNextEx3. Writing both hex folders lets the byte check
            // prove that 3.3v was used over 5.0v.
            File.WriteAllText(Path.Combine(this.Folder, "setting.ini"), "[Setting]\nConnecter=WHITE\n");
            this.Own(new BoardStandIn("COM32"));
            this.WriteHex(Path.Combine("hex", "5.0v"), FIRMWARE_5V);
            this.WriteHex(Path.Combine("hex", "3.3v"), FIRMWARE_3V3);

            Assert.Equal(90, this.UploadThroughTheWindow("btnNextEx3", "COM32"));
            Assert.Equal(FIRMWARE_3V3, File.ReadAllBytes(Path.Combine(this.Folder, "COM32.bin")).Take(FIRMWARE_3V3.Length));
        }

        [Fact]
        public void Upload_FailsWhenTheBoardIsGone()
        {
            BoardStandIn board = this.Own(new BoardStandIn("COM33"));
            this.WriteHex(Path.Combine("hex", "5.0v"), FIRMWARE_5V);

            // Step 91, not 90, is where the window ends after a failed upload.
            Assert.Equal(91, this.UploadThroughTheWindow("btnNextEx2", "COM33", board));
        }

        [Fact]
        public void Upload_FailsWithoutABoardOrAnAnswer()
        {
            StringBuilder console = new StringBuilder();
            // OnWriteConsole is a static hook on Utility, so the collector stays set after this
            // test ends.
            Utility.OnWriteConsole = line => console.Append(line);
            this.Own(new BoardStandIn("COM34")).Pause();
            this.WriteHex(Path.Combine("hex", "5.0v"), FIRMWARE_5V);
            string hex_file = Path.Combine(this.Folder, "hex", "5.0v", "NorroroArduino.ino.hex");

            Assert.False(Utility.Upload("COM34", null, hex_file, this.Folder, false));
            Assert.Contains("ERROR", console.ToString());
            Assert.False(Utility.Upload("COM34", new Arduino.Environment().FindBoardFromName("Melvivex"), hex_file, this.Folder, false));
        }
    }
}
