/*
 * These tests check the main window as it opens: which connector buttons setting.ini shows, how
 * GetIniValue reads that file, Exit, dragging the window by its message label, hover images and
 * device-change messages. Each window test shows a fresh frmMain on the UI thread and reads
 * private members through Get or calls protected handlers through Call.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NorlarelInstallLauncherCS;
using Xunit;

namespace QFUtil.Tests
{
    /// <summary>
    /// The window as it starts: the confirmation screen, its settings, Exit, dragging, the image
    /// buttons and device change messages.
    /// </summary>
    public class StartTests : ProgramFolderTest
    {
        /// <summary>
        /// With no setting.ini, the black connector's two buttons show. connecter = white hides
        /// them and shows btnNextEx3 instead. Either way the window opens at step 2 with a 771 by
        /// 450 client area.
        /// </summary>
        [Theory]
        [InlineData(null, true, false)]
        [InlineData("[setting]\nconnecter = white\n", false, true)]
        public void Start_ShowsTheConnectorsButtonsOnTheConfirmationScreen(string setting_ini, bool black, bool white)
        {
            if (setting_ini != null)
            {
                File.WriteAllText(Path.Combine(this.Folder, "setting.ini"), setting_ini);
            }
            OnUiThread(() =>
            {
                frmMain form = this.ShowForm();

                Assert.Equal(2, Get<int>(form, "_next"));
                Assert.Equal(new Size(771, 450), form.ClientSize);
                Assert.Equal(black, Get<ExButton>(form, "btnNextEx1").Visible);
                Assert.Equal(black, Get<ExButton>(form, "btnNextEx2").Visible);
                Assert.Equal(white, Get<ExButton>(form, "btnNextEx3").Visible);
            });
        }

        /// <summary>
        /// Section and key names match without regard to case, and spaces around = are dropped,
        /// while the value keeps its case. A key is read only from its own section: Logo is YES
        /// under Other but NO under SETTING. A missing key or section gives an empty string, not
        /// null.
        /// </summary>
        [Fact]
        public void GetIniValue_MatchesSectionAndKeyWithoutCase()
        {
            string file = Path.Combine(this.Folder, "setting.ini");
            File.WriteAllText(file, "[Other]\nLogo=YES\n[SETTING]\nconnecter = WHITE\nLogo=NO\n");

            Assert.Equal("WHITE", Program.GetIniValue(file, "Setting", "Connecter"));
            Assert.Equal("NO", Program.GetIniValue(file, "setting", "LOGO"));
            Assert.Equal("", Program.GetIniValue(file, "Setting", "Missing"));
            Assert.Equal("", Program.GetIniValue(file, "Missing", "Logo"));
        }

        [Fact]
        public void Exit_ClosesWithoutAsking()
        {
            OnUiThread(() =>
            {
                frmMain form = this.ShowForm();

                Get<Button>(form, "btnExit").PerformClick();

                // Either state counts as closed, so the test holds whether Exit closes or hides
                // the form. A confirmation dialog would block this call on the UI thread.
                Assert.True(form.IsDisposed || !form.Visible);
            });
        }

        [Fact]
        public void DraggingTheMessage_MovesTheWindow()
        {
            OnUiThread(() =>
            {
                frmMain form = this.ShowForm();
                Label message = Get<Label>(form, "lblMessage");
                Point start = form.Location;

                // Down at (10,10) and a left-button move to (40,30) give a (30,20) delta, which
                // the window must move by. Call reaches the protected handlers directly instead of
                // using real mouse input.
                Call(message, typeof(Control), "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0));
                Call(message, typeof(Control), "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 40, 30, 0));

                Assert.Equal(new Point(start.X + 30, start.Y + 20), form.Location);
            });
        }

        [Fact]
        public void ImageButton_ShowsTheOverImageWhileTheMouseIsOverIt()
        {
            OnUiThread(() =>
            {
                frmMain form = this.ShowForm();
                ExButton button = Get<ExButton>(form, "btnNextEx1");

                Call(button, typeof(ExButton), "OnMouseEnter", EventArgs.Empty);
                // Assert.Same compares references, so the button must show the exact Image objects
                // it holds.
                Assert.Same(button.OverBackgroundImage, button.BackgroundImage);
                Call(button, typeof(ExButton), "OnMouseLeave", EventArgs.Empty);
                Assert.Same(button.NormalBackgroundImage, button.BackgroundImage);
            });
        }

        [Fact]
        public void DeviceChangeArrival_RaisesDeviceArrival()
        {
            OnUiThread(() =>
            {
                frmMain form = this.ShowForm();
                bool arrived = false;
                form.DeviceArrival += (sender, e) => arrived = true;

                // Reading form.Handle forces the window handle to exist; the message is then
                // handed straight to the protected WndProc, outside the message loop.
                Message message = Message.Create(form.Handle, 0x0219, new IntPtr(0x8000), IntPtr.Zero);
                Call(form, typeof(frmMain), "WndProc", message);

                Assert.True(arrived);
            });
        }
    }
}
