/*
 * A step-by-step WinForms screen for writing a firmware hex file to a serial-connected board.
 * frmMain_Load first reads setting.ini into _select_type and _board_type and sets up the radios,
 * the image buttons, the port searcher and the state number _next. Each click on any next-style
 * button goes through btnNext_Click, which switches on _next. State 2 starts an asynchronous port
 * search whose callback, OnSearchCOMEnd, fills the port list and moves to 70. Choosing a port runs
 * 80 and 81 (the upload) in one click, ending in 90 or 91, which return to 2. ChangeSequence shows
 * the prompt text for each state, and _processing blocks re-entry until the message queue goes
 * idle.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using SerialUtility;
using Arduino;
using FormUtility;

namespace QFUtil
{
    /// <summary>
    /// The single window of the tool; the fields _next, _current_select_index and
    /// _current_boardlogo_index carry the wizard's state between clicks and the search callback.
    /// </summary>
    public class frmMain : Form
    {
        /// <summary>
        /// wParam codes carried by WM_DEVICECHANGE; OnDeviceChange acts on only DBT_DEVICEARRIVAL
        /// and DBT_DEVICEREMOVECOMPLETE, and the other codes pass through unhandled.
        /// </summary>
        private enum DBT : int
        {
            DBT_DEVICEARRIVAL = 0x8000,  // system detected a new device
            DBT_DEVICEQUERYREMOVE = 0x8001,  // wants to remove, may fail
            DBT_DEVICEQUERYREMOVEFAILED = 0x8002,  // removal aborted
            DBT_DEVICEREMOVEPENDING = 0x8003,  // about to remove, still avail.
            DBT_DEVICEREMOVECOMPLETE = 0x8004,  // device is gone
        }
        private enum DBT_DEVTP : int
        {
            DBT_DEVTYP_OEM = 0x00000000,  // oem-defined device type
            DBT_DEVTYP_DEVNODE = 0x00000001,  // devnode number
            DBT_DEVTYP_VOLUME = 0x00000002,  // logical volume

            DBT_DEVTYP_PORT = 0x00000003,  // serial, parallel
            DBT_DEVTYP_NET = 0x00000004,  // network resource
            DBT_DEVTYP_DEVICEINTERFACE = 0x00000005,  // device interface class
            DBT_DEVTYP_HANDLE = 0x00000006,  // file system handle
        }
        /// <summary>
        /// The message numbers WndProc intercepts; m.Msg is cast to this enum, so any other number
        /// lands in the default branch.
        /// </summary>
        enum WINDOW_MESSAGES : uint
        {
            WM_DEVICECHANGE = 0x0219,

        }
        /// <summary>
        /// Raised from OnDeviceChange inside the window procedure with null event args;
        /// frmMain_Load subscribes the logging handlers.
        /// </summary>
        public event EventHandler DeviceArrival;
        public event EventHandler DeviceRemoveComplete;
        /// <summary>
        /// Converts the message's wParam to an int and compares it against the two DBT codes;
        /// query-remove, remove-pending and every other code raise nothing.
        /// </summary>
        protected void OnDeviceChange(object sender, ref Message msg)
        {
            Int32 wParam = msg.WParam.ToInt32();

            if (wParam == (int)DBT.DBT_DEVICEARRIVAL)
            {
                this.DeviceArrival(sender, null);
            }
            else if (wParam == (int)DBT.DBT_DEVICEREMOVECOMPLETE)
            {
                this.DeviceRemoveComplete(sender, null);
            }
        }
        /// <summary>
        /// Device-change messages are inspected before the base call, so the form sees the
        /// notification and Windows still gets its default handling.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            WINDOW_MESSAGES wMsg = (WINDOW_MESSAGES)m.Msg;

            switch (wMsg)
            {
                case WINDOW_MESSAGES.WM_DEVICECHANGE:
                    this.OnDeviceChange(this, ref m);
                    break;
                default:
                    break;
            }

            // Every message, including WM_DEVICECHANGE, still reaches the base procedure; skipping
            // this would break painting, input and closing.
            base.WndProc(ref m);
        }
        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// hexファイルのデフォルトファイル名
        /// </summary>
        const string DEFAULT_HEX_FILE = "NorroroArduino.ino.hex";

        /// <summary>
        /// Created once in InitForCOMSearch and reused for every search; FormClosing cancels its
        /// background work.
        /// </summary>
        private ComSearcher _searcher;
        /// <summary>
        /// Name of the serial port the upload writes to; OnSearchCOMEnd sets it, case 70 of
        /// btnNext_Click overwrites it with the chosen port, and UploadFirmware refuses to run
        /// while it is empty.
        /// </summary>
        private string _target_com_port = string.Empty;
        private NorroroUSBSerialObject _serial_obj;
        private Arduino.Environment _env;
        private string _hex_file_path = string.Empty;
        /// <summary>
        /// Wizard state read by btnNext_Click and ChangeSequence: 1 reset/choose, 2 confirmation
        /// screen, 70 port choice, 80 and 81 upload, 90 success, 91 failure.
        /// </summary>
        private int _next;
        private MovableForm _movable_form = null;
        private Assembly _my_assembly;
        /// <summary>
        /// From setting.ini: 2 when Logo is NO, otherwise 1; note this coding differs from
        /// GetBoardVal's 0/1.
        /// </summary>
        private int _board_type;
        /// <summary>
        /// From setting.ini: 1 when Connecter is WHITE, otherwise 2; the same coding as
        /// GetSelectVal (1 white, 2 black).
        /// </summary>
        private int _select_type;
        /// <summary>
        /// Connector choice used for the search keys and the hex folder: 2 black, 1 white, -1 not
        /// yet chosen.
        /// </summary>
        private int _current_select_index = -1;
        /// <summary>
        /// Logo choice used for the hex folder: 0 no logo, 1 with logo, -1 not yet chosen.
        /// </summary>
        private int _current_boardlogo_index = -1;

        /// <summary>
        /// Set at the start of btnNext_Click and cleared only by Application_Idle, so a click that
        /// arrives while a step is still running, for instance while message boxes or Update calls
        /// pump messages, returns without doing anything.
        /// </summary>
        private bool _processing = false;

        /// <summary>
        /// Tells FormClosing that the close came from btnExit, which skips the Yes/No confirmation.
        /// </summary>
        private bool _click_close = false;
        /// <summary>
        /// Set once the user confirms closing; btnNext_Click checks it after each step and returns
        /// at once instead of touching the controls again.
        /// </summary>
        private bool _force_exit = false;

        [DllImport("user32.dll")]
        private static extern bool ShowCaret(IntPtr hWnd);

        /// <summary>
        /// Used by UpdateDescription to hide the text caret in the message and detail controls.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool HideCaret(IntPtr hWnd);

        /// <summary>
        /// InitializeComponent must run first because lblMessage is handed to the MovableForm
        /// helper and would still be null before it.
        /// </summary>
        public frmMain()
        {
            this.InitializeComponent();
            this._movable_form = new MovableForm(this);
            this._movable_form.AddTargetControl(this.lblMessage);
        }
        /// <summary>
        /// 画像を変更して同時にウインドウサイズを画像と同じにする
        /// </summary>
        /// <param name="image_resource_name">リソースに設定された画像で拡張子付きの名前</param>
        private void ChangeBackground(string image_resource_name)
        {
            // The assembly is looked up once and cached for later background changes.
            if (this._my_assembly == null)
            {
                this._my_assembly = Assembly.GetExecutingAssembly();
            }
            // The previous image is kept so it can be disposed only after the new one is in place.
            Image old_image = this.BackgroundImage;
            Bitmap bmp = new Bitmap(this._my_assembly.GetManifestResourceStream(image_resource_name));
            this.BackgroundImage = bmp;
            // The replaced screen's bitmap is released; the resource stream stays open, as a
            // bitmap reads from its stream while it lives.
            if (old_image != null)
            {
                old_image.Dispose();
            }
            // The client area takes the image's size, so each screen image decides the window
            // size.
            this.ClientSize = this.BackgroundImage.Size;
            // Repaints at once, because callers often go straight into blocking work such as a
            // search or an upload in the same handler.
            this.Update();
        }
        /// <summary>
        /// 詳細表示する欄をON/OFFする
        /// </summary>
        /// <param name="visible"></param>
        private void VisibleDetailControl(bool visible)
        {
            // Shows or hides the message, detail and console controls together; the port list
            // panel is hidden in both cases.
            this.lblMessage.Visible = visible;
            this.txtConsole.Visible = visible;
            this.txtDetail.Visible = visible;
            this.pnlPortList.Visible = false;

            if (!visible)
            {
                // Texts are cleared on hide so the next screen does not show leftover output.
                this.lblMessage.Text = string.Empty;
                this.txtConsole.Text = string.Empty;
                this.txtDetail.Text = string.Empty;
            }
            else
            {
                // Fixed layout stacked under the label with 8-pixel gaps: with the designer height
                // of 34, the label sits at y 100, the detail box at 100+34+8 = 142 with height
                // 100, and the console at 142+100+8 = 250 with height 160, all 560 wide.
                this.lblMessage.Location = new Point(30, 100);
                this.lblMessage.Size = new Size(560, this.lblMessage.Size.Height);
                this.txtDetail.Location = new Point(this.lblMessage.Location.X, this.lblMessage.Location.Y + this.lblMessage.Size.Height + 8);
                this.txtDetail.Size = new Size(this.lblMessage.Size.Width, 100);
                this.txtConsole.Location = new Point(this.txtDetail.Location.X, this.txtDetail.Location.Y + this.txtDetail.Size.Height + 8);
                this.txtConsole.Size = new Size(this.lblMessage.Size.Width, 160);
            }
        }
        /// <summary>
        /// ボード選択画面を表示して選択可能にする
        /// </summary>
        /// <param name="visible">表示可能にするならtrue</param>
        private void VisibleBoardSelect(bool visible)
        {
            // Shows or hides the three selection panels; each Update call paints the change before
            // the caller continues.
            this.pnlTitleCheck.Visible = visible;
            this.pnlBoard.Visible = visible;
            this.pnlSelect.Visible = visible;

            this.pnlTitleCheck.Update();
            this.pnlBoard.Update();
            this.pnlSelect.Update();
        }
        /// <summary>
        /// コネクタの色を返す
        /// 未設定の場合は-1
        /// </summary>
        /// <returns></returns>
        private int GetSelectVal()
        {
            // Returns 2 for rdoSelect1 (labelled black in frmMain_Load), 1 for rdoSelect2 (white),
            // and -1 when neither is checked; these match the _select_type and
            // _current_select_index codes.
            if (this.rdoSelect1.Checked)
            {
                return 2;
            }
            else if (this.rdoSelect2.Checked)
            {
                return 1;
            }
            else
            {
                return -1;
            }
        }
        /// <summary>
        /// ボードロゴの有無を返す
        /// </summary>
        /// <returns></returns>
        private int GetBoardVal()
        {
            // Returns 0 for rdoBoard1 (no logo), 1 for rdoBoard2 (with logo), and -1 when neither
            // is checked.
            if (this.rdoBoard1.Checked)
            {
                return 0;
            }
            else if (this.rdoBoard2.Checked)
            {
                return 1;
            }
            else
            {
                return -1;
            }
        }
        /// <summary>
        /// INIによる設定読み込み
        /// </summary>
        private void LoadIniSetting()
        {
            // The file is read from the program folder; if it is absent, the defaults are black
            // connector (2) and logo present (1).
            string ini_file = Path.Combine(Application.StartupPath, "setting.ini");

            if (File.Exists(ini_file) == false)
            {
                this._select_type = 2;
                this._board_type = 1;
                return;
            }

            string after_str = Program.GetIniValue(ini_file, "Setting", "Connecter");
            // The ToUpper comparison makes the check case-insensitive, so white or White also
            // select 1; any other value, including an empty one, means black.
            if (after_str.ToUpper() == "WHITE")
            {
                this._select_type = 1;
            }
            else
            {
                this._select_type = 2;
            }

            after_str = Program.GetIniValue(ini_file, "Setting", "Logo");
            // Only NO, in any letter case, gives no logo; every other value keeps the logo.
            if (after_str.ToUpper() == "NO")
            {
                this._board_type = 2;
            }
            else
            {
                this._board_type = 1;
            }
        }
        /// <summary>
        /// 「次へ」ボタンの切り替え
        /// </summary>
        /// <param name="pattern">"次へ"の切り替えパターン</param>
        private void VisibleNextButton(int pattern)
        {
            // Pattern 1 shows only the plain btnNext; pattern 2 shows the image buttons that fit
            // the connector; any other number hides all four.
            switch (pattern)
            {
                case 1:
                    this.btnNext.Visible = true;
                    btnNextEx1.Visible = false;
                    btnNextEx2.Visible = false;
                    btnNextEx3.Visible = false;
                    break;
                case 2:
                    this.btnNext.Visible = false;
                    // A white connector gets only btnNextEx3 (tag 3), while black gets btnNextEx1
                    // and btnNextEx2 (tags 1 and 2), whose tags preselect black without and with
                    // logo.
                    if (this._select_type == 1)
                    {
                        btnNextEx1.Visible = false;
                        btnNextEx2.Visible = false;
                        btnNextEx3.Visible = true;
                    }
                    else
                    {
                        btnNextEx1.Visible = true;
                        btnNextEx2.Visible = true;
                        btnNextEx3.Visible = false;
                    }
                    break;
                default:
                    {
                        this.btnNext.Visible = false;
                        btnNextEx1.Visible = false;
                        btnNextEx2.Visible = false;
                        btnNextEx3.Visible = false;
                        break;
                    }
            }
        }
        private void frmMain_Load(object sender, EventArgs e)
        {
            this.Text = Application.ProductName + " - Ver." + Application.ProductVersion;

            // Must run before the radio and button setup below, which read _select_type and
            // _board_type.
            this.LoadIniSetting();
            this.ChangeBackground("QFUtil.images.確認.png");

            this.btnExit.Text = "終了";
            this.btnNext.Text = "次へ";
            this.btnNextEx2.Text = string.Empty;

            this._env = new Arduino.Environment();

            // Routes upload output into txtConsole; UploadFirmware later scans that text for
            // ERROR, so this hook must be set before any upload.
            Utility.OnWriteConsole = this.WriteConsole;

            this.rdoSelect1.Text = "黒";
            this.rdoSelect2.Text = "白";
            this.rdoBoard1.Text = "なし";
            this.rdoBoard2.Text = "あり";
            this.lblTitleCheck.Text = "アップデートするロボットが";
            this.lblTitleCheck2.Text = "下記のものか確認してください";

            // The searcher and serial object must exist before any click can reach StartSearchCOM;
            // InitSequence sets state 1, and the state is changed to 2 further down.
            this.InitForCOMSearch();
            this.InitSequence();

            // The panels are shown here and hidden again further down, so they stay hidden after
            // load until a step shows them.
            VisibleBoardSelect(true);

            // コネクタの色

            if (this._select_type == 1)
            {
                // 白
                this.rdoSelect1.Checked = false;
                this.rdoSelect2.Checked = true;
                this.lblTitleSelect.Text = this.rdoSelect2.Text;
            }
            else
            {
                // 黒
                this.rdoSelect1.Checked = true;
                this.rdoSelect2.Checked = false;
                this.lblTitleSelect.Text = this.rdoSelect1.Text;
            }

            // ロゴ有無
            if (this._board_type == 2)
            {
                // ロゴなし
                this.rdoBoard1.Checked = true;
                this.rdoBoard2.Checked = false;
                this.lblTitleBoard.Text = this.rdoBoard1.Text;
            }
            else if (this._select_type == 1)
            {
                this.rdoBoard1.Checked = true;
                this.rdoBoard2.Checked = false;
                this.lblTitleBoard.Text = this.rdoBoard1.Text;
            }
            else
            {
                // ロゴあり
                this.rdoBoard1.Checked = false;
                this.rdoBoard2.Checked = true;
                this.lblTitleBoard.Text = this.rdoBoard2.Text;
            }
            this.lblTitleSelect.Visible = false;
            this.lblTitleBoard.Visible = false;

            // When the SetupUtil setting is off, the user cannot change the choice: the radios are
            // hidden and labels showing the ini values take their place at (21,7) in each panel.
            if (!Properties.Settings.Default.SetupUtil)
            {
                Point pos = new Point(21, 7);
                this.rdoSelect1.Visible = false;
                this.rdoSelect2.Visible = false;
                this.rdoBoard1.Visible = false;
                this.rdoBoard2.Visible = false;

                this.lblTitleSelect.Visible = true;
                this.lblTitleSelect.Location = pos;
                this.lblTitleBoard.Visible = true;
                this.lblTitleBoard.Location = pos;
            }

            this.pnlTitleCheck.Visible = false;
            this.pnlSelect.Visible = false;
            this.pnlBoard.Visible = false;
            this.pnlPortList.Visible = false;

            // For white, btnNextEx3 is moved to (39,307), the spot btnNextEx1 takes in the
            // designer, since btnNextEx1 is hidden in that case.
            if (this._select_type == 1)
            {
                btnNextEx1.Visible = false;
                btnNextEx2.Visible = false;
                btnNextEx3.Visible = true;
                btnNextEx3.Location = new Point(39, 307);
            }
            else
            {
                btnNextEx1.Visible = true;
                btnNextEx2.Visible = true;
                btnNextEx3.Visible = false;
            }

            // State 2 makes the first image-button click start the port search.
            this._next = 2;
            this.VisibleNextButton(2);

            this.DeviceArrival += new EventHandler(this.FrmMain_DeviceArrival);
            this.DeviceRemoveComplete += new EventHandler(this.FrmMain_DeviceRemoveComplete);

            // Clearing _processing on idle re-arms btnNext_Click once every queued message has
            // been handled.
            Application.Idle += new EventHandler(this.Application_Idle);
        }
        /// <summary>
        /// Logs a timestamp and the current port list to the console, e.g. " COM3 COM4"; it does
        /// not change the wizard state.
        /// </summary>
        void FrmMain_DeviceArrival(object sender, EventArgs e)
        {
            string m = string.Empty;
            foreach (string p in System.IO.Ports.SerialPort.GetPortNames())
            {
                m = m + " " + p;
            }
            Console.Write(string.Format("{0} デバイスが装着された  ", DateTime.Now.ToString("HH:mm:ss.fff")));
            Console.WriteLine(m);
        }
        void FrmMain_DeviceRemoveComplete(object sender, EventArgs e)
        {
            string m = string.Empty;
            foreach (string p in System.IO.Ports.SerialPort.GetPortNames())
            {
                m = m + " " + p;
            }
            Console.Write(string.Format("{0} デバイスが取り外された", DateTime.Now.ToString("HH:mm:ss.fff")));
            Console.WriteLine(m);
        }

        void Application_Idle(object sender, EventArgs e)
        {
            this._processing = false;
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            // Marks the close as button-driven so FormClosing does not ask again.
            this._click_close = true;
            this.Close();
        }

        /// <summary>
        /// Tag 1 means black without logo and tag 2 black with logo; any other tag (3 from
        /// btnNextEx3, 0 from btnNext, or -1 when the tag did not parse) takes the values from the
        /// radios.
        /// </summary>
        private void UpdateSelectBoardValue(int tag)
        {
            switch (tag)
            {
                case 1:
                    // コネクタ「黒」、ロゴなし
                    this._current_select_index = 2;	// 黒
                    this._current_boardlogo_index = 0; 	// なし
                    break;
                case 2:
                    // コネクタ「黒」、ロゴあり
                    this._current_select_index = 2;	// 黒
                    this._current_boardlogo_index = 1;	// あり
                    break;
                default:
                    // ラジオボタンの値をみる
                    this._current_select_index = this.GetSelectVal();
                    this._current_boardlogo_index = this.GetBoardVal();
                    break;
            }
        }
        /// <summary>
        /// Runs the wizard step chosen by _next; the button's Tag picks the board preset in state
        /// 2.
        /// </summary>
        private void btnNext_Click(object sender, EventArgs e)
        {
            if (this._processing)
            {
                return;
            }
            this._processing = true;
            int tag = -1;


            Button theSender = (Button)sender;

            if (theSender != null)
            {
                int workInt = -1;
                // Tags from the designer are "0" for btnNext and "1" to "3" for the image buttons;
                // a tag that does not parse leaves tag at -1, which UpdateSelectBoardValue treats
                // as "read the radios".
                if (Int32.TryParse(theSender.Tag.ToString(), out workInt))
                {
                    tag = workInt;
                }
            }

            // Buttons stay disabled while the step runs; the branches and the end of this method
            // re-enable them as each outcome needs.
            this.ButtonEnabled(false);

            // Usually runs once, but repeats while _next is 80 or 81: choosing a port moves 70 to
            // 80, the loop runs 80 to 81 and then the upload, and stops at 90 or 91 within the
            // same click.
            do
            {
                // Default label colours, which stay in place unless state 81 picks white on red or
                // white on blue.
                Color foreColorNext = System.Drawing.SystemColors.ControlText;
                Color backColorNext = System.Drawing.SystemColors.Control;

                this.lblMessage.BackColor = Color.SeaGreen;
                this.lblMessage.ForeColor = Color.Orange;

                Console.WriteLine("btnNext_Click _next={0}", this._next);

                switch (this._next)
                {
                    // ロゴの有無
                    case 1:
                        this.VisibleDetailControl(false);
                        // すでに選択をしている場合はチェックにもどす
                        if (0 < _current_select_index)
                        {
                            _current_select_index = this.GetSelectVal();
                        }
                        else if (0 < this.GetSelectVal())
                        {
                            _current_select_index = this.GetSelectVal();
                        }

                        // White with the logo radio checked is corrected to no logo, and the
                        // method stays in state 1 without going back to the confirmation screen.
                        if (_current_select_index == 1)
                        {
                            _current_boardlogo_index = this.GetBoardVal();
                            if (_current_boardlogo_index == 1)
                            {
                                // 白ではロゴ無しと決め打ち
                                _current_boardlogo_index = 0;
                                this.rdoBoard1.Checked = true;
                                this.rdoBoard1.Update();
                                this._next = 1;
                                break;
                            }
                        }

                        // 一つ前に戻す
                        this.VisibleBoardSelect(false);
                        this.ChangeBackground("QFUtil.images.確認.png");
                        this.VisibleNextButton(2);
                        this.ButtonEnabled(true);
                        _next = 2;
                        break;
                    // 起動時-ファームウェアスケッチアップロード確認画面表示
                    case 2:
                        this.VisibleDetailControl(false);
                        // Example: a click on btnNextEx1 (tag 1) sets black/no logo, and with
                        // rdoSelect1 checked, GetSelectVal also returns 2, so the search starts;
                        // if the radios say white, the values differ and the state stays 2.
                        this.UpdateSelectBoardValue(tag);
                        if (0 < _current_select_index)
                        {
                            if (_current_select_index != GetSelectVal())
                            {
                                _next = 2;
                                break;
                            }
                            // The search runs asynchronously; _next stays 2 until OnSearchCOMEnd
                            // moves it to 70, or back to 2 when no port is found.
                            this.StartSearchCOM();
                            this.VisibleDetailControl(true);
                            this.VisibleBoardSelect(false);
                            this.ChangeBackground("QFUtil.images.動作.png");
                            this.VisibleNextButton(1);
                        }
                        else
                        {
                            System.Windows.Forms.MessageBox.Show("モーターのコネクタの色を選んでください", "エラー",
                                System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
                            // State 1 triggers the shared reset block after the switch, which
                            // redraws the confirmation screen.
                            _next = 1;
                        }
                        break;
                    case 70:
                        if (cmbPortList.Text != string.Empty)
                        {
                            // The combo holds the ComPortInfo objects added in OnSearchCOMEnd, so
                            // SelectedItem can be cast back to read PortName.
                            SerialUtility.ComSearcher.ComPortInfo cpInf =
                                (SerialUtility.ComSearcher.ComPortInfo)this.cmbPortList.SelectedItem;
                            this._target_com_port = cpInf.PortName;
                            this.VisibleDetailControl(true);
                            this.VisibleBoardSelect(false);
                            _next = 80;
                        }
                        else
                        {
                            _next = 1;
                        }
                        break;
                    case 80:
                        // Appends nothing and moves on; the real effect is that ChangeSequence(81)
                        // runs before the upload, so the "writing" prompt is painted first.
                        this.WriteConsole("");
                        _next = 81;
                        break;
                    case 81:
                        // ファームウェアの書き込み
                        if (this.UploadFirmware() == false)
                        {	///< ファームウェアの書き込みに問題があった場合
                            foreColorNext = Color.White;
                            backColorNext = Color.Red;
                            _next = 91;
                        }
                        else
                        {	///< ファームウェアの書き込みに問題がなかった場合
                            foreColorNext = Color.White;
                            backColorNext = Color.Blue;
                            _next = 90;
                            if (this.chkForWireless.Checked)
                            {
                                this.chkForWireless.Checked = false;
                            }
                        }
                        break;
                    // States 90 and 91 reset the screen in the same way and return to state 2 with
                    // the buttons enabled.
                    case 90:
                        this.txtConsole.Text = string.Empty;
                        this.VisibleDetailControl(false);
                        this.VisibleBoardSelect(false);
                        this.ChangeBackground("QFUtil.images.確認.png");
                        this.VisibleNextButton(2);
                        this.ButtonEnabled(true);
                        _next = 2;
                        break;
                    case 91:
                        this.txtConsole.Text = string.Empty;
                        this.VisibleDetailControl(false);
                        this.VisibleBoardSelect(false);
                        this.ChangeBackground("QFUtil.images.確認.png");
                        this.VisibleNextButton(2);
                        this.ButtonEnabled(true);
                        _next = 2;
                        break;
                    // An unknown state leaves btnNext disabled.
                    default:
                        this.btnNext.Enabled = false;
                        break;
                }

                // After a confirmed close, the method returns before any further control updates
                // or re-enabling.
                if (this._force_exit)
                {
                    return;
                }
                // Shared reset used by every branch that ends in state 1.
                if (_next == 1)
                {
                    VisibleDetailControl(false);
                    VisibleBoardSelect(false);
                    ChangeBackground("QFUtil.images.確認.png");
                    VisibleNextButton(2);
                }

                this.lblMessage.BackColor = backColorNext;
                this.lblMessage.ForeColor = foreColorNext;

                // Shows the prompt for the new state on each loop pass, so the 81 message appears
                // before UploadFirmware blocks the thread.
                this.ChangeSequence(this._next);
            } while (_next == 80
                || _next == 81);
            // When the state ends as 2, the enabled state is left as the branch or the search
            // callback set it.
            if (_next != 2)
            {
                this.ButtonEnabled(true);
            }

        }
        /// <summary>
        /// NEXTまたはEXITのボタンを押せるかどうかを設定する
        /// </summary>
        /// <param name="enabled">押せるならtrue</param>
        private void ButtonEnabled(bool enabled)
        {
            // Sets the enabled state of the navigation buttons and btnExit together.
            this.btnNext.Enabled = enabled;
            this.btnExit.Enabled = enabled;
            this.btnNextEx2.Enabled = enabled;
            this.btnNextEx3.Enabled = enabled;
        }
        /// <summary>
        /// Puts the prompt and detail text in place, hides their carets, and repaints the label
        /// immediately.
        /// </summary>
        private void UpdateDescription(string message, string detail)
        {
            this.lblMessage.Text = message;

            HideCaret(this.lblMessage.Handle);

            this.txtDetail.Text = detail;

            HideCaret(this.txtDetail.Handle);

            this.lblMessage.Update();
            txtDetail.HideSelection = true;
        }

        private delegate void WriteConsoleDelegate(string str);
        /// <summary>
        /// Can be called from another thread through Utility.OnWriteConsole; Invoke runs the same
        /// method synchronously on the UI thread, and only that thread touches txtConsole.
        /// </summary>
        private void WriteConsole(string str)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new WriteConsoleDelegate(this.WriteConsole), new object[] { str });
            }
            else
            {

                // Appends the text, moves the caret to the end and scrolls so the newest output is
                // visible.
                this.txtConsole.Text += str;
                this.txtConsole.SelectionStart = this.txtConsole.Text.Length;
                this.txtConsole.Focus();
                this.txtConsole.ScrollToCaret();
                this.txtConsole.Invalidate();
            }
        }

        private void InitForCOMSearch()
        {
            // Both objects are made once at load; StartSearchCOM reuses them and sets their
            // options for each search.
            this._searcher = new ComSearcher();
            this._serial_obj = new NorroroUSBSerialObject(9600, 1, Parity.None, 8, StopBits.One, 500, 500);

        }
        /// <summary>
        /// The connector choice decides the keys handed to the searcher: white adds two, black adds
        /// three, and any other value leaves the key list empty after Clear.
        /// </summary>
        private void StartSearchCOM()
        {
            this.ButtonEnabled(false);
            this._serial_obj.DebugOut = true;

            this._searcher.ContainsKeys.Clear();
            if (_current_select_index == 1)
            {

                this._searcher.ContainsKeys.Add("USB");
                this._searcher.ContainsKeys.Add("SparkFun Pro Micro");
            }
            else if (_current_select_index == 2)
            {
                this._searcher.ContainsKeys.Add("Arduino");
                this._searcher.ContainsKeys.Add("USB Serial");
                this._searcher.ContainsKeys.Add("USB シリアル");
            }
            this._searcher.SerialObject = this._serial_obj;
            this._searcher.Mode = ComSearcher.SearchMode.ListUp;
            // OnSearchCOMEnd is the only continuation after a search; it sets the next state and
            // re-enables the buttons.
            this._searcher.OnEndSearching = this.OnSearchCOMEnd;
            this._searcher.Start();
        }

        /// <summary>
        /// Opens the port at 115200 baud, 8 data bits, no parity and one stop bit, reads away
        /// waiting bytes, lowers DTR and RTS, discards both buffers, waits 100 ms, then raises the
        /// lines again before closing.
        /// </summary>
        private void ClearCOMBuffer(string com_port)
        {
            using (SerialPort port = new SerialPort(com_port, 115200, Parity.None, 8, StopBits.One))
            {
                port.Open();
                int byte_count = 0;
                int tick = System.Environment.TickCount;
                byte[] byte_to_buffer = new byte[8096];
                // Stops as soon as no bytes are waiting or 4000 ms have passed, e.g. a device that
                // keeps sending is drained for 4 seconds only.
                while ((byte_count = port.BytesToRead) > 0 &&
                    Math.Abs(System.Environment.TickCount - tick) < 4000)
                {
                    port.Read(byte_to_buffer, 0, byte_count);
                    System.Threading.Thread.Sleep(1);
                }
                port.DtrEnable = false;
                port.RtsEnable = false;
                port.DiscardInBuffer();
                port.DiscardOutBuffer();
                System.Threading.Thread.Sleep(100);
                port.DtrEnable = true;
                port.RtsEnable = true;
                port.Close();
            }
        }

        /// <summary>
        /// Finishes a search: with no ports found, it reports the error and returns to the
        /// confirmation screen in state 2; otherwise, it lists the found ports and waits in state
        /// 70 for the user's choice.
        /// </summary>
        private void OnSearchCOMEnd()
        {
            Console.WriteLine("OnSearchCOMEnd start");
            string tmp = string.Empty;
            MessageBoxButtons button = MessageBoxButtons.OK;
            MessageBoxIcon icon = MessageBoxIcon.None;
            if (this._searcher.ComPorts.Count <= 0)
            {
                string message = "COMポートが見つかりませんでした。\r\nQumcumとUSBケーブルでつないでください。";
                icon = MessageBoxIcon.Stop;
                MessageBox.Show(message, Application.ProductName, button, icon);
                this.VisibleDetailControl(false);
                this.VisibleBoardSelect(false);
                this.ChangeBackground("QFUtil.images.確認.png");
                this.VisibleNextButton(2);
                this.ButtonEnabled(true);
                _next = 2;
                this.ChangeSequence(this._next);
                this.Invalidate();
                return;
            }
            tmp = "tmp";
            if (tmp != string.Empty)
            {
                this._target_com_port = tmp;
                this.txtConsole.Text = "Found COM Port [ " + this._target_com_port + " ].";
                this.VisibleDetailControl(false);
                this.VisibleBoardSelect(false);

                this.lblMessage.Visible = true;
                this.pnlPortList.Visible = true;
                // The list sits 40 pixels under the label with the label's height: with the label
                // at (30,100) and 560x34, the panel is at (30,174) and 564x34.
                this.pnlPortList.Location = new Point(this.lblMessage.Left, this.lblMessage.Top + this.lblMessage.Height + 40);
                this.pnlPortList.Size = new Size(this.lblMessage.Width + 4, this.lblMessage.Height);

                this.cmbPortList.Items.Clear();
                if (this._searcher != null)
                {
                    // Each entry is a ComPortInfo object, which case 70 reads back through
                    // SelectedItem.
                    foreach (ComSearcher.ComPortInfo ci in this._searcher.ComPortWithDevice)
                    {
                        this.cmbPortList.Items.Add(ci);
                    }
                }
                this.ChangeBackground("QFUtil.images.動作.png");
                this.ButtonEnabled(true);
                this._next = 70;
                this.ChangeSequence(this._next);
            }
            else
            {
                this.ButtonEnabled(true);
                this._next = 80;
                this.ChangeSequence(this._next);
            }
            Console.WriteLine("OnSearchCOMEnd end");
        }
        /// <summary>
        /// 「次へ」ボタンを押した時の動作切り替えを初期化する
        /// </summary>
        private void InitSequence()
        {
            // Starts the wizard in state 1, which shows no prompt text.
            this._next = 1;
            this.ChangeSequence(this._next);
        }
        /// <summary>
        /// 「次へ」ボタンを押した時の動作を切り替える
        /// </summary>
        /// <param name="next">動作切り替え位置番号</param>
        private void ChangeSequence(int next)
        {
            string message = string.Empty;
            StringBuilder detail = new StringBuilder();
            // Button captions are read at call time, so the prompts quote whatever btnNext and
            // btnExit show, which are the texts set in frmMain_Load.
            string after_button_text = "[ " + this.btnNext.Text + " ] ボタンを押してください";
            string exit_button_text = "[ " + this.btnExit.Text + " ] ボタンを押してください";
            switch (next)
            {
                case 2:
                    message = "COMポートを探しています";
                    detail.AppendLine("しばらくお待ちください...");
                    break;
                case 70:
                    message = "ポートを選択してください";
                    break;
                case 80:
                    message = "ファームウェアを書き込んでいいですか？";
                    detail.AppendLine(after_button_text);
                    break;
                case 81:
                    message = "ファームウェアを書き込んでいます...";
                    detail.AppendLine("しばらくお待ちください...");
                    break;
                case 90:
                    message = "ファームウェアの書き込みが終了しました";
                    detail.Append("続けてファームウェアを書き込むときは");
                    detail.AppendLine(after_button_text);
                    detail.Append("プログラムを終了するときは");
                    detail.AppendLine(exit_button_text);
                    break;
                case 91:
                    message = "ファームウェアの書き込みに失敗しました";
                    detail.Append("もう一度ファームウェアを書き込むときは");
                    detail.AppendLine(after_button_text);
                    detail.Append("プログラムを終了するときは");
                    detail.AppendLine(exit_button_text);
                    break;

                case 1:
                    // ロゴの有無を選択する
                    break;

                case 10:
                    break;
                default:
                    Console.WriteLine(string.Format("next={0}", next));
                    // Only the local copy is remapped, to 99 above 91 and to 1 otherwise; _next
                    // keeps its value.
                    if (next > 91)
                    {
                        next = 99;
                    }
                    else
                    {
                        next = 1;
                    }
                    message = "プログラムを終了してください";
                    detail.Clear();
                    this.btnNext.Enabled = false;
                    break;
            }
            // The display is rewritten only when there is something to show, and Update paints it
            // before the caller continues.
            if (message != string.Empty ||
                detail.Length > 0)
            {
                this.UpdateDescription(message, detail.ToString());
                this.Update();
            }
            this.btnNext.Focus();
        }

        /// <summary>
        /// Works out the hex file from the connector and logo choices, checks the port and file,
        /// and runs Utility.Upload; true means no failure was reported and no ERROR text appeared
        /// in the console.
        /// </summary>
        private bool UploadFirmware()
        {
            this.txtConsole.Text = string.Empty;

            this.ButtonEnabled(false);

            bool is_3v3 = this.chkVoltage.Checked;
            if (_current_select_index < 0)
            {
                return false;
            }

            // The connector overrides the chkVoltage value: white uses 3.3 V and black uses 5 V;
            // any other value stops the upload.
            if (_current_select_index == 1)
            {
                // 白の場合
                is_3v3 = true;
            }
            else if (_current_select_index == 2)
            {
                // 黒の場合
                is_3v3 = false;
            }
            else
            {
                return false;
            }
            if (_current_boardlogo_index < 0)
            {
                return false;
            }
            {
                // Folder rule: white uses hex\3.3v, black with a logo uses hex\5.0v, and black
                // without a logo uses hex\5.0v\i2c. With StartupPath C:\Tool and a black board
                // without a logo, the file is C:\Tool\hex\5.0v\i2c\NorroroArduino.ino.hex.
                if (is_3v3)
                {
                    // 3.3Vの場合
                    this._hex_file_path = System.IO.Path.Combine(
                                        Application.StartupPath
                                        , "hex"
                                        , "3.3v"
                                        );
                }
                else
                {
                    this._hex_file_path = System.IO.Path.Combine(
                                            Application.StartupPath
                                            , "hex"
                                            , "5.0v"
                                            );

                    if (_current_boardlogo_index == 0)
                    {
                        // ロゴなし
                        this._hex_file_path = System.IO.Path.Combine(
                                                this._hex_file_path
                                                , "i2c"
                                                );
                    }
                }
            }
            // The fixed file name is appended to whichever folder was chosen.
            this._hex_file_path = System.IO.Path.Combine(
                                    this._hex_file_path
                                    , DEFAULT_HEX_FILE
                                    );

            // Refuses to upload without a target port.
            if (this._target_com_port == string.Empty)
            {
                System.Windows.Forms.MessageBox.Show("COMポートが見つかりませんでした", "エラー",
                System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
                this.ButtonEnabled(true);
                return false;
            }
            if (File.Exists(this._hex_file_path) == false)
            {
                System.Windows.Forms.MessageBox.Show("書き込むファームウェアのファイル( " + this._hex_file_path + " )が存在しません", "エラー",
                System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
                this.ButtonEnabled(true);
                return false;
            }
            string cwd = System.Windows.Forms.Application.StartupPath;
            // Passes the port, the board looked up by the name "Melvivex", the hex path, the
            // program folder as working directory and the voltage flag.
            if (Utility.Upload(this._target_com_port, this._env.FindBoardFromName("Melvivex"), this._hex_file_path, cwd, is_3v3) == false)
            {
                this.ButtonEnabled(true);
                return false;
            }
            // Output streamed through WriteConsole is checked too, so an ERROR line counts as
            // failure even when Upload returned true.
            if (this.txtConsole.Text.Contains("ERROR"))
            {
                this.ButtonEnabled(true);
                return false;
            }
            this.ButtonEnabled(true);
            return true;
        }

        /// <summary>
        /// Shared CheckedChanged handler for all four radio buttons.
        /// </summary>
        private void Select_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton rdo = (RadioButton)sender;
            if (rdo == this.rdoBoard1 || rdo == this.rdoBoard2)
            {
                this.GetBoardVal();
            }
            else if (rdo == this.rdoSelect1 || rdo == this.rdoSelect2)
            {
                this.GetSelectVal();
            }
        }
        /// <summary>
        /// Kills every running process with the given name; a failure on one process is logged and
        /// the rest are still tried, and the result is true in every case.
        /// </summary>
        private bool KillProcs(string processName)
        {
            var procs = Process.GetProcessesByName(processName);
            if (procs.Length != 0)
            {
                foreach (Process proc in Process.GetProcessesByName(processName))
                {
                    try
                    {
                        proc.Kill();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("[EXCEPTION] {0}", ex.Message);
                    }
                }
            }
            return true;
        }

        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a close started by the user that did not come through btnExit asks for
            // confirmation; choosing No cancels the close.
            if (e.CloseReason == CloseReason.UserClosing && !this._click_close)
            {
                if (MessageBox.Show(this, "終了しますか？", "確認", MessageBoxButtons.YesNo) != DialogResult.Yes)
                {
                    e.Cancel = true;
                    this._click_close = false;
                }
                else
                {
                    // After Yes, the click handler is told to stop, the upload is asked to cancel,
                    // the search is cancelled and avrdude processes are killed, so the window can
                    // close while work is running.
                    this._force_exit = true;
                    Arduino.Utility.CancelRequest = true;
                    if (this._searcher != null)
                    {
                        this._searcher.CancelBackgroundWorker();
                    }
                    this.KillProcs("avrdude");
                }
            }
        }
        /// <summary>
        /// Designer layout: all four next-style buttons share btnNext_Click and differ only by Tag,
        /// and all four radios share Select_CheckedChanged.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.btnNext = new System.Windows.Forms.Button();
            this.btnExit = new System.Windows.Forms.Button();
            this.lblMessage = new System.Windows.Forms.Label();
            this.txtDetail = new System.Windows.Forms.TextBox();
            this.txtConsole = new System.Windows.Forms.TextBox();
            this.chkForWireless = new System.Windows.Forms.CheckBox();
            this.chkVoltage = new System.Windows.Forms.CheckBox();
            this.pnlSelect = new System.Windows.Forms.Panel();
            this.lblTitleSelect = new System.Windows.Forms.Label();
            this.rdoSelect2 = new System.Windows.Forms.RadioButton();
            this.rdoSelect1 = new System.Windows.Forms.RadioButton();
            this.pnlBoard = new System.Windows.Forms.Panel();
            this.lblTitleBoard = new System.Windows.Forms.Label();
            this.rdoBoard2 = new System.Windows.Forms.RadioButton();
            this.rdoBoard1 = new System.Windows.Forms.RadioButton();
            this.pnlTitleCheck = new System.Windows.Forms.Panel();
            this.lblTitleCheck2 = new System.Windows.Forms.Label();
            this.lblTitleCheck = new System.Windows.Forms.Label();
            this.btnNextEx3 = new NorlarelInstallLauncherCS.ExButton();
            this.btnNextEx1 = new NorlarelInstallLauncherCS.ExButton();
            this.btnNextEx2 = new NorlarelInstallLauncherCS.ExButton();
            this.pnlPortList = new System.Windows.Forms.Panel();
            this.cmbPortList = new System.Windows.Forms.ComboBox();
            this.pnlSelect.SuspendLayout();
            this.pnlBoard.SuspendLayout();
            this.pnlTitleCheck.SuspendLayout();
            this.pnlPortList.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnNext
            // 
            this.btnNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnNext.BackColor = System.Drawing.Color.Orange;
            this.btnNext.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnNext.Font = new System.Drawing.Font("Meiryo UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btnNext.ForeColor = System.Drawing.Color.White;
            this.btnNext.Location = new System.Drawing.Point(537, 388);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(95, 40);
            this.btnNext.TabIndex = 0;
            this.btnNext.Tag = "0";
            this.btnNext.Text = "Next";
            this.btnNext.UseVisualStyleBackColor = false;
            this.btnNext.Click += this.btnNext_Click;
            // 
            // btnExit
            // 
            this.btnExit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnExit.BackColor = System.Drawing.Color.Orange;
            this.btnExit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnExit.Font = new System.Drawing.Font("Meiryo UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btnExit.ForeColor = System.Drawing.Color.White;
            this.btnExit.Location = new System.Drawing.Point(638, 388);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(95, 40);
            this.btnExit.TabIndex = 1;
            this.btnExit.Text = "Exit";
            this.btnExit.UseVisualStyleBackColor = false;
            this.btnExit.Click += this.btnExit_Click;
            // 
            // lblMessage
            // 
            this.lblMessage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblMessage.BackColor = System.Drawing.Color.Transparent;
            this.lblMessage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblMessage.Font = new System.Drawing.Font("Meiryo UI", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lblMessage.Location = new System.Drawing.Point(12, 13);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(370, 34);
            this.lblMessage.TabIndex = 2;
            this.lblMessage.Text = "lblMessage";
            this.lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblMessage.Visible = false;
            // 
            // txtDetail
            // 
            this.txtDetail.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDetail.Font = new System.Drawing.Font("Meiryo UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.txtDetail.Location = new System.Drawing.Point(12, 50);
            this.txtDetail.Multiline = true;
            this.txtDetail.Name = "txtDetail";
            this.txtDetail.ReadOnly = true;
            this.txtDetail.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtDetail.Size = new System.Drawing.Size(370, 107);
            this.txtDetail.TabIndex = 3;
            this.txtDetail.Visible = false;
            // 
            // txtConsole
            // 
            this.txtConsole.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtConsole.BackColor = System.Drawing.Color.Black;
            this.txtConsole.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.txtConsole.ForeColor = System.Drawing.Color.LightGreen;
            this.txtConsole.Location = new System.Drawing.Point(12, 163);
            this.txtConsole.Multiline = true;
            this.txtConsole.Name = "txtConsole";
            this.txtConsole.ReadOnly = true;
            this.txtConsole.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtConsole.Size = new System.Drawing.Size(370, 157);
            this.txtConsole.TabIndex = 9;
            this.txtConsole.Visible = false;
            // 
            // chkForWireless
            // 
            this.chkForWireless.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkForWireless.AutoSize = true;
            this.chkForWireless.Font = new System.Drawing.Font("Meiryo UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.chkForWireless.Location = new System.Drawing.Point(124, 409);
            this.chkForWireless.Name = "chkForWireless";
            this.chkForWireless.Size = new System.Drawing.Size(98, 19);
            this.chkForWireless.TabIndex = 10;
            this.chkForWireless.Text = "For Wireless";
            this.chkForWireless.UseVisualStyleBackColor = true;
            this.chkForWireless.Visible = false;
            // 
            // chkVoltage
            // 
            this.chkVoltage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkVoltage.AutoSize = true;
            this.chkVoltage.Font = new System.Drawing.Font("Meiryo UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.chkVoltage.Location = new System.Drawing.Point(13, 409);
            this.chkVoltage.Name = "chkVoltage";
            this.chkVoltage.Size = new System.Drawing.Size(105, 19);
            this.chkVoltage.TabIndex = 11;
            this.chkVoltage.Text = "Voltage(3.3V)";
            this.chkVoltage.UseVisualStyleBackColor = true;
            this.chkVoltage.Visible = false;
            // 
            // pnlSelect
            // 
            this.pnlSelect.BackColor = System.Drawing.Color.Transparent;
            this.pnlSelect.Controls.Add(this.lblTitleSelect);
            this.pnlSelect.Controls.Add(this.rdoSelect2);
            this.pnlSelect.Controls.Add(this.rdoSelect1);
            this.pnlSelect.Font = new System.Drawing.Font("Meiryo UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.pnlSelect.Location = new System.Drawing.Point(571, 194);
            this.pnlSelect.Name = "pnlSelect";
            this.pnlSelect.Size = new System.Drawing.Size(156, 38);
            this.pnlSelect.TabIndex = 18;
            // 
            // lblTitleSelect
            // 
            this.lblTitleSelect.BackColor = System.Drawing.Color.Transparent;
            this.lblTitleSelect.Font = new System.Drawing.Font("Meiryo UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lblTitleSelect.Location = new System.Drawing.Point(21, 7);
            this.lblTitleSelect.Name = "lblTitleSelect";
            this.lblTitleSelect.Size = new System.Drawing.Size(114, 25);
            this.lblTitleSelect.TabIndex = 23;
            this.lblTitleSelect.Text = "lblTitleSelect";
            this.lblTitleSelect.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // rdoSelect2
            // 
            this.rdoSelect2.BackColor = System.Drawing.Color.Transparent;
            this.rdoSelect2.Font = new System.Drawing.Font("Meiryo UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.rdoSelect2.Location = new System.Drawing.Point(79, 4);
            this.rdoSelect2.Name = "rdoSelect2";
            this.rdoSelect2.Size = new System.Drawing.Size(62, 31);
            this.rdoSelect2.TabIndex = 1;
            this.rdoSelect2.TabStop = true;
            this.rdoSelect2.Text = "2";
            this.rdoSelect2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rdoSelect2.UseVisualStyleBackColor = false;
            this.rdoSelect2.CheckedChanged += this.Select_CheckedChanged;
            // 
            // rdoSelect1
            // 
            this.rdoSelect1.BackColor = System.Drawing.Color.Transparent;
            this.rdoSelect1.Font = new System.Drawing.Font("Meiryo UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.rdoSelect1.Location = new System.Drawing.Point(4, 4);
            this.rdoSelect1.Name = "rdoSelect1";
            this.rdoSelect1.Size = new System.Drawing.Size(69, 31);
            this.rdoSelect1.TabIndex = 0;
            this.rdoSelect1.TabStop = true;
            this.rdoSelect1.Text = "1";
            this.rdoSelect1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rdoSelect1.UseVisualStyleBackColor = false;
            this.rdoSelect1.CheckedChanged += this.Select_CheckedChanged;
            // 
            // pnlBoard
            // 
            this.pnlBoard.BackColor = System.Drawing.Color.Transparent;
            this.pnlBoard.Controls.Add(this.lblTitleBoard);
            this.pnlBoard.Controls.Add(this.rdoBoard2);
            this.pnlBoard.Controls.Add(this.rdoBoard1);
            this.pnlBoard.Font = new System.Drawing.Font("Meiryo UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.pnlBoard.Location = new System.Drawing.Point(571, 345);
            this.pnlBoard.Name = "pnlBoard";
            this.pnlBoard.Size = new System.Drawing.Size(156, 39);
            this.pnlBoard.TabIndex = 19;
            // 
            // lblTitleBoard
            // 
            this.lblTitleBoard.BackColor = System.Drawing.Color.Transparent;
            this.lblTitleBoard.Font = new System.Drawing.Font("Meiryo UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lblTitleBoard.Location = new System.Drawing.Point(21, 7);
            this.lblTitleBoard.Name = "lblTitleBoard";
            this.lblTitleBoard.Size = new System.Drawing.Size(114, 25);
            this.lblTitleBoard.TabIndex = 24;
            this.lblTitleBoard.Text = "lblTitleBoard";
            this.lblTitleBoard.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // rdoBoard2
            // 
            this.rdoBoard2.BackColor = System.Drawing.Color.Transparent;
            this.rdoBoard2.Font = new System.Drawing.Font("Meiryo UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.rdoBoard2.Location = new System.Drawing.Point(72, 4);
            this.rdoBoard2.Name = "rdoBoard2";
            this.rdoBoard2.Size = new System.Drawing.Size(79, 32);
            this.rdoBoard2.TabIndex = 1;
            this.rdoBoard2.TabStop = true;
            this.rdoBoard2.Text = "4";
            this.rdoBoard2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rdoBoard2.UseVisualStyleBackColor = false;
            this.rdoBoard2.CheckedChanged += this.Select_CheckedChanged;
            // 
            // rdoBoard1
            // 
            this.rdoBoard1.BackColor = System.Drawing.Color.Transparent;
            this.rdoBoard1.Font = new System.Drawing.Font("Meiryo UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.rdoBoard1.Location = new System.Drawing.Point(4, 4);
            this.rdoBoard1.Name = "rdoBoard1";
            this.rdoBoard1.Size = new System.Drawing.Size(69, 32);
            this.rdoBoard1.TabIndex = 0;
            this.rdoBoard1.TabStop = true;
            this.rdoBoard1.Text = "3";
            this.rdoBoard1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rdoBoard1.UseVisualStyleBackColor = false;
            this.rdoBoard1.CheckedChanged += this.Select_CheckedChanged;
            // 
            // pnlTitleCheck
            // 
            this.pnlTitleCheck.BackColor = System.Drawing.Color.Transparent;
            this.pnlTitleCheck.Controls.Add(this.lblTitleCheck2);
            this.pnlTitleCheck.Controls.Add(this.lblTitleCheck);
            this.pnlTitleCheck.Location = new System.Drawing.Point(446, 119);
            this.pnlTitleCheck.Name = "pnlTitleCheck";
            this.pnlTitleCheck.Size = new System.Drawing.Size(313, 69);
            this.pnlTitleCheck.TabIndex = 22;
            // 
            // lblTitleCheck2
            // 
            this.lblTitleCheck2.BackColor = System.Drawing.Color.Transparent;
            this.lblTitleCheck2.Font = new System.Drawing.Font("Meiryo UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lblTitleCheck2.Location = new System.Drawing.Point(6, 36);
            this.lblTitleCheck2.Name = "lblTitleCheck2";
            this.lblTitleCheck2.Size = new System.Drawing.Size(300, 25);
            this.lblTitleCheck2.TabIndex = 23;
            this.lblTitleCheck2.Text = "lblTitleCheck2";
            this.lblTitleCheck2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblTitleCheck
            // 
            this.lblTitleCheck.BackColor = System.Drawing.Color.Transparent;
            this.lblTitleCheck.Font = new System.Drawing.Font("Meiryo UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lblTitleCheck.Location = new System.Drawing.Point(6, 6);
            this.lblTitleCheck.Name = "lblTitleCheck";
            this.lblTitleCheck.Size = new System.Drawing.Size(300, 25);
            this.lblTitleCheck.TabIndex = 22;
            this.lblTitleCheck.Text = "lblTitleCheck";
            this.lblTitleCheck.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnNextEx3
            // 
            this.btnNextEx3.BackColor = System.Drawing.Color.DarkGray;
            this.btnNextEx3.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnNextEx3.BackgroundImage")));
            this.btnNextEx3.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnNextEx3.FlatAppearance.BorderSize = 0;
            this.btnNextEx3.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnNextEx3.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnNextEx3.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnNextEx3.Location = new System.Drawing.Point(94, 352);
            this.btnNextEx3.Name = "btnNextEx3";
            this.btnNextEx3.NormalBackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnNextEx3.NormalBackgroundImage")));
            this.btnNextEx3.OverBackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnNextEx3.OverBackgroundImage")));
            this.btnNextEx3.Size = new System.Drawing.Size(266, 120);
            this.btnNextEx3.TabIndex = 25;
            this.btnNextEx3.Tag = "3";
            this.btnNextEx3.UseVisualStyleBackColor = false;
            this.btnNextEx3.Click += this.btnNext_Click;
            // 
            // btnNextEx1
            // 
            this.btnNextEx1.BackColor = System.Drawing.Color.DarkGray;
            this.btnNextEx1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnNextEx1.BackgroundImage")));
            this.btnNextEx1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnNextEx1.FlatAppearance.BorderSize = 0;
            this.btnNextEx1.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnNextEx1.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnNextEx1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnNextEx1.Location = new System.Drawing.Point(39, 307);
            this.btnNextEx1.Name = "btnNextEx1";
            this.btnNextEx1.NormalBackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnNextEx1.NormalBackgroundImage")));
            this.btnNextEx1.OverBackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnNextEx1.OverBackgroundImage")));
            this.btnNextEx1.Size = new System.Drawing.Size(266, 50);
            this.btnNextEx1.TabIndex = 24;
            this.btnNextEx1.Tag = "1";
            this.btnNextEx1.UseVisualStyleBackColor = false;
            this.btnNextEx1.Click += this.btnNext_Click;
            // 
            // btnNextEx2
            // 
            this.btnNextEx2.BackColor = System.Drawing.Color.DarkGray;
            this.btnNextEx2.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnNextEx2.BackgroundImage")));
            this.btnNextEx2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnNextEx2.FlatAppearance.BorderSize = 0;
            this.btnNextEx2.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnNextEx2.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnNextEx2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnNextEx2.Location = new System.Drawing.Point(39, 373);
            this.btnNextEx2.Name = "btnNextEx2";
            this.btnNextEx2.NormalBackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnNextEx2.NormalBackgroundImage")));
            this.btnNextEx2.OverBackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnNextEx2.OverBackgroundImage")));
            this.btnNextEx2.Size = new System.Drawing.Size(266, 50);
            this.btnNextEx2.TabIndex = 23;
            this.btnNextEx2.Tag = "2";
            this.btnNextEx2.UseVisualStyleBackColor = false;
            this.btnNextEx2.Click += this.btnNext_Click;
            // pnlPortList
            // 
            this.pnlPortList.Controls.Add(this.cmbPortList);
            this.pnlPortList.Location = new System.Drawing.Point(308, 264);
            this.pnlPortList.Name = "pnlPortList";
            this.pnlPortList.Size = new System.Drawing.Size(451, 38);
            this.pnlPortList.TabIndex = 26;
            // 
            // cmbPortList
            // 
            this.cmbPortList.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbPortList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPortList.Font = new System.Drawing.Font("Meiryo UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.cmbPortList.FormattingEnabled = true;
            this.cmbPortList.Location = new System.Drawing.Point(0, 4);
            this.cmbPortList.Name = "cmbPortList";
            this.cmbPortList.Size = new System.Drawing.Size(451, 28);
            this.cmbPortList.TabIndex = 0;
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(771, 450);
            this.Controls.Add(this.btnNextEx3);
            this.Controls.Add(this.btnNextEx1);
            this.Controls.Add(this.btnNextEx2);
            this.Controls.Add(this.pnlTitleCheck);
            this.Controls.Add(this.pnlBoard);
            this.Controls.Add(this.pnlSelect);
            this.Controls.Add(this.chkVoltage);
            this.Controls.Add(this.chkForWireless);
            this.Controls.Add(this.txtConsole);
            this.Controls.Add(this.txtDetail);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.pnlPortList);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(610, 340);
            this.Name = "frmMain";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmMain";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.pnlSelect.ResumeLayout(false);
            this.pnlBoard.ResumeLayout(false);
            this.pnlTitleCheck.ResumeLayout(false);
            this.pnlPortList.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btnNext;
        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.TextBox txtDetail;
        private System.Windows.Forms.TextBox txtConsole;
        private System.Windows.Forms.CheckBox chkForWireless;
        private System.Windows.Forms.CheckBox chkVoltage;
        private System.Windows.Forms.Panel pnlSelect;
        private System.Windows.Forms.RadioButton rdoSelect2;
        private System.Windows.Forms.RadioButton rdoSelect1;
        private System.Windows.Forms.Panel pnlBoard;
        private System.Windows.Forms.RadioButton rdoBoard2;
        private System.Windows.Forms.RadioButton rdoBoard1;
        private System.Windows.Forms.Panel pnlTitleCheck;
        private System.Windows.Forms.Label lblTitleCheck2;
        private System.Windows.Forms.Label lblTitleCheck;
        private System.Windows.Forms.Label lblTitleSelect;
        private System.Windows.Forms.Label lblTitleBoard;
        /// <summary>
        /// Image buttons whose Tag values 1 to 3 choose the board preset in state 2 of
        /// btnNext_Click.
        /// </summary>
        private NorlarelInstallLauncherCS.ExButton btnNextEx2;
        private NorlarelInstallLauncherCS.ExButton btnNextEx1;
        private NorlarelInstallLauncherCS.ExButton btnNextEx3;
        private System.Windows.Forms.Panel pnlPortList;
        private System.Windows.Forms.ComboBox cmbPortList;
    }
}
