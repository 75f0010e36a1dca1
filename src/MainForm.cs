using System;
using System.IO.Ports;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;

namespace EPMonForVOSv201
{
    /// <summary>
    /// Index 0 of the paired arrays is the temperature side and index 1 the vacuum side. CtrlBtn
    /// has a third row for the synchronized control. Settings held in myInit are strings, so flags
    /// are compared against "true" and numbers are converted through Lib.
    /// </summary>
    class MainForm : Form
    {
        /// <summary>
        /// Passed to Information_Form when the information window is first created.
        /// </summary>
        private const string Version = "Ver.2.03.W11";

        // インスタンス
        // 初期化管理
        private InitialFile myInit;
        // 言語
        private Language myLanguage;
        // ステータス管理
        private StatusManeger mySatus;
        // 記録
        private Recording myREC;
        // 一秒間タイマ
        private OneSecTimer myOneSec;
        // ログ
        private Logger myLogger;
        // 温度コントロールパラメーター
        private TempPrgCtrlParam myPtcParam;
        // 真空コントロールパラメーター
        private VcumPrgCtrlParam myPvcParam;
        // シンクロコントロールパラメーター
        private CyncCtrlParam myCyncParam;
        // 監視モード
        private MonitorMode myMonitor;
        // 温度通常コントロール
        private TempNorCtrlMode myTempNor;
        // 温度プログラムコントロール
        private TempPrgCtrlMode myTempPrg;
        // 真空通常コントロール
        private VcumNorCtrlMode myVcumNor;
        // 真空プログラムコントロール
        private VcumPrgCtrlMode myVcumPrg;
        // シンクロコントロール
        private CyncCtrlMode myCync;

        // フォーム
        // USB通信画面
        private USBcommForm myUSB;
        // グラフ画面
        private GraphicForm myGrahp;
        // Hisory画面
        private History_Form myHis_Form;
        // Information画面
        private Information_Form myInfo;
        // 温度通常コントロール画面
        private TempNorCtrlForm myTempNorForm;
        // 温度プログラムコントロール画面
        private TempPrgCtrlForm myTempPrgForm;
        // 真空通常コントロール画面
        private VcumNorCtrlForm myVcumNorForm;
        // 真空プログラムコントロール画面
        private VcumPrgCtrlForm myVcumPrgForm;
        // シンクロプログラムコントロール画面
        private CyncCtrlForm myCyncForm;

        // 各設定用画面
        // シリアルポート
        private SettingPortForm mySettingComm;
        // 記録
        private SettingRecordingForm mySettingRecording;
        // 温度コントロール
        private SettingTempCtrlForm mySettingTemp;
        // 真空コントロール
        private SettingVcumCtrlForm mySettingVcum;
        // シンクロコントロール
        private SettingCyncCtrlForm mySettingCync;

        // メイン画面コンポーネント
        public GroupBox[] myGroups = new GroupBox[2];
        // 各枠組み内コンポーネント
        private TextBox[,] myTexts = new TextBox[2, 3];
        /// <summary>
        /// Colour swatches under the PV and SV boxes. Their colours come from
        /// GraphicForm.LineColor, so they match the graph lines. The vacuum SV swatch [1,1] is
        /// hidden while the two-stage check is off.
        /// </summary>
        private PictureBox[,] myPcts = new PictureBox[2, 2];
        /// <summary>
        /// Scale trackbars for the temperature and vacuum graphs. Each value is stored back into
        /// myInit as a string whenever it changes.
        /// </summary>
        private TrackBar[] myTracks = new TrackBar[2];
        /// <summary>
        /// Two-stage setting, mirrored in myInit.Option as "true" or "false". When it is off, the
        /// vacuum and sync start/stop and settings buttons are hidden and the sync group is
        /// disabled. Rcv_GOPT can force it off.
        /// </summary>
        private CheckBox mySV2Chk;
        private GroupBox TimeGroup;
        private GroupBox CyncGroup;
        /// <summary>
        /// Indexed [row, role]. Rows are 0 temperature, 1 vacuum, 2 sync. Role 0 is start/stop,
        /// role 1 restart/pause, role 2 settings. Role 1 buttons are created and wired to Btn_Click
        /// but never placed on the form.
        /// </summary>
        public ButtonWrap[,] CtrlBtn = new ButtonWrap[3, 3];
        private TrackBar TimeTrack;
        private TextBox myStatusBox;
        private TextBox ErrBox;
        private TextBox myCtrlBox;
        private TextBox[] TimeTextBox = new TextBox[2];
        /// <summary>
        /// Filled in j-major order from SetLabel: [0,0] port settings, [0,1] connect/disconnect,
        /// [1,0] recording settings, [1,1] recording start/stop.
        /// </summary>
        private ButtonWrap[,] SettingBtns = new ButtonWrap[2, 2];
        /// <summary>
        /// [0] opens the information window and [1] closes the application.
        /// </summary>
        private Button[] myBtn = new Button[2];

        /// <summary>
        /// Latest formatted readings, index 0 temperature and 1 vacuum, with "--" meaning no value.
        /// The one-second handler reads these every tick for the log file and the Logger, so they
        /// must always hold a string.
        /// </summary>
        private string[] PV = new string[2];    // ログ記録用
        private string[] SV = new string[2];

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MainForm()
        {
            // スリープ停止
            Win32ApiExecutionState.PreventSleep();
            
            // Init
            myInit = new InitialFile();

            // 言語
            myLanguage = new Language(CultureInfo.CurrentCulture.Name);

            // ステータス管理
            mySatus = new StatusManeger();

            // 記録用
            myREC = new Recording();

            // 一秒間
            myOneSec = new OneSecTimer(new Timer());
            // Only subscribed here. The timer itself is started by Port_Message when the port
            // reports "Port Open", so nothing is logged or graphed before the first connection.
            myOneSec.CyclicEvent += new OneSecTimer.CyclicEventHandler(this.OneSec_Cyclic);

            // Logger
            myLogger = new Logger();

            // 各コントロールパラメータクラスをインスタンス生成
            myPtcParam = new TempPrgCtrlParam(myInit);
            // The three parameter objects are built once. The same instances are handed to the
            // mode objects, their control windows and the settings windows, so edits made in a
            // settings window are what the next run uses.
            myPvcParam = new VcumPrgCtrlParam(myInit);
            myCyncParam = new CyncCtrlParam(myInit);

            // USB通信
            myUSB = new USBcommForm(myInit.Port);
            // Subscribed before the window is shown so every port status message reaches
            // Port_Message. With ControlBox off, the communication window has no title-bar close
            // box.
            myUSB.StatMsg += new USBcommForm.StatEventHandler(this.Port_Message);
            myUSB.ControlBox = false;
            myUSB.Show();

            // 監視モードクラスをインスタンス生成
            myMonitor = new MonitorMode();

            // 温度通常コントロールをインスタンス生成
            myTempNor = new TempNorCtrlMode(mySatus, myInit);
            // All five mode timers share Timer_Tick, which identifies the mode by comparing the
            // sender with each mode's myTimer.
            myTempNor.myTimer.Tick += new EventHandler(Timer_Tick);

            // 温度プログラムコントロールをインスタンス生成
            myTempPrg = new TempPrgCtrlMode(myPtcParam, mySatus, myUSB);
            myTempPrg.myTimer.Tick += new EventHandler(Timer_Tick);

            // 真空通常コントロールをインスタンス生成
            myVcumNor = new VcumNorCtrlMode(mySatus, myInit);
            myVcumNor.myTimer.Tick += new EventHandler(Timer_Tick);

            // 真空プログラムコントロールをインスタンス生成
            myVcumPrg = new VcumPrgCtrlMode(myPvcParam, mySatus, myInit, myUSB);
            myVcumPrg.myTimer.Tick += new EventHandler(Timer_Tick);
            
            // シンクロコントロールをインスタンス生成
            myCync = new CyncCtrlMode(myCyncParam, mySatus, myInit, myUSB);
            myCync.myTimer.Tick += new EventHandler(Timer_Tick);
            
            // ウィンドウサイズ
            MinimumSize = new Size(200, 200);
            BackColor = Color.WhiteSmoke;

            // ウィンドウ位置
            StartPosition = FormStartPosition.Manual;
            // Stored position and size are strings in myInit, converted through Lib.Get_Val. The
            // position calls pass 10 as a second argument; the size calls use the one-argument
            // form.
            Location = new Point(Lib.Get_Val(myInit.MainForm_Xpos, 10), Lib.Get_Val(myInit.MainForm_Ypos, 10));

            // ウィンドウサイズ
            Size = new Size(Lib.Get_Val(myInit.MainForm_WW), Lib.Get_Val(myInit.MainForm_HH));

            // アイコンセット
            try
            {
                // Loaded from a path relative to the working directory. Any exception is
                // swallowed, so a missing or bad icon file leaves the default icon and start-up
                // continues.
                Icon = new Icon("Graph\\EPMon.ico");
            }
            catch (Exception)
            {
            }

            // ウィンドタイトル
            Text = "EPMon for VOS [ " + myInit.Port + " ]";

            // ダブルバッファ
            DoubleBuffered = true;

            // アプリ終了
            FormClosing += new FormClosingEventHandler(MainForm_FormClosing);

            // ウィンドウサイズ
            SizeChanged += new EventHandler(Form_SizeChanged);

            // メイン画面テキストラベル
            string[] TxtLabel = { "PV:", "SV:", "Scale:" };

            // メイン画面ボタンラベル
            string[,] BtnLabel = { { myLanguage.Get_label(Language.Tag.Stop), myLanguage.Get_label(Language.Tag.Run) },
                                    {myLanguage.Get_label(Language.Tag.Restart),myLanguage.Get_label(Language.Tag.Pause) },
                                    { myLanguage.Get_label(Language.Tag.Setting),myLanguage.Get_label(Language.Tag.Setting)}
            };


            // メインフォーム生成

            // 温度コントロール枠

            int idx = 0;
            // 枠
            myGroups[idx] = new GroupBox();
            myGroups[idx].Location = new Point(5, 5);
            myGroups[idx].Size = new Size(300, 130);
            myGroups[idx].Font = new Font("Arial", 12);
            myGroups[idx].BackColor = Color.LightGray;
            // The title shows the mode and, in normal mode, the stored SV. BtnClick_myTempNorForm
            // rebuilds it after an SV update.
            myGroups[idx].Text = Get_LabelTempCtrl();

            // 文字表示 PV/SV/Scale 
            for (int i = 0; i < 3; i++)
            {
                Label label = new Label();
                // Rows are 30 pixels apart: labels sit at y 26, 56 and 86, and each text box is 5
                // pixels higher, at 21, 51 and 81.
                label.Location = new Point(5, 26 + i * 30);
                label.Size = new Size(70, 20);
                label.Text = TxtLabel[i];
                label.Font = new Font(myLanguage.Get_font(), 12.0f, FontStyle.Bold);
                myGroups[idx].Controls.Add(label);

                // 文字ボックス
                myTexts[idx, i] = new TextBox();
                myTexts[idx, i].Location = new Point(75, 21 + i * 30);
                myTexts[idx, i].Size = new Size(85, 25);
                // Read-only: PV and SV are written only by the Rcv_ methods, and Scale only by the
                // trackbar handler.
                myTexts[idx, i].ReadOnly = true;
                myTexts[idx, i].BackColor = Color.White;
                myTexts[idx, i].TextAlign = HorizontalAlignment.Right;
                myTexts[idx, i].Font = new Font(myLanguage.Get_font(), 13.0f, FontStyle.Bold);
                myGroups[idx].Controls.Add(myTexts[idx, i]);

            }           
            

            // Pictureボックス

            for (int i = 0; i < 2; i++)
            {
                myPcts[idx, i] = new PictureBox();
                myPcts[idx, i].Size = new Size(85, 6);
                myPcts[idx, i].Location = new Point(75, 45 + 30 * i);
                // The colour index is idx*2+i, so temperature PV and SV use entries 0 and 1, and
                // vacuum PV and SV use 2 and 3.
                myPcts[idx, i].BackColor = GraphicForm.LineColor[idx * 2 + i];
                myGroups[idx].Controls.Add(myPcts[idx, i]);
            }


            // Trackbar 
            myTracks[idx] = new TrackBar();
            myTracks[idx].Location = new Point(5, 105);
            myTracks[idx].Size = new Size(290, 15);
            //
            int val = Lib.Get_Val(myInit.TempScale, 10);
            // Temperature scale positions run 0 to 5. Lib.Get_TempScl turns the stored position
            // into the displayed scale, the same way trackBar_ValueChanged does later.
            Lib.Set_Tracks_Val(myTracks[idx], val, 0, 5);
            //
            int scl = Lib.Get_TempScl(val);
            myTexts[idx, 2].Text = scl.ToString();          
            
            //　イベント
            myTracks[idx].ValueChanged += new EventHandler(trackBar_ValueChanged);
            myGroups[idx].Controls.Add(myTracks[idx]);
  
            // ボタン
            for (int i = 0; i < 3; i++)
            {
                // Each ButtonWrap carries a label pair from BtnLabel: Stop/Run for role 0,
                // Restart/Pause for role 1, Setting/Setting for role 2.
                CtrlBtn[idx, i] = new ButtonWrap(new Button(), false, false, BtnLabel[i, 0], BtnLabel[i, 1]);
                CtrlBtn[idx, i].myBtn.Size = new Size(90, 28);
                CtrlBtn[idx, i].myBtn.Location = new Point(180, 30 + i * 20);
                CtrlBtn[idx, i].myBtn.Font = new Font(myLanguage.Get_font(), 11.0f, FontStyle.Bold);
                CtrlBtn[idx, i].myBtn.Click += new EventHandler(Btn_Click);
                if(i != 1) myGroups[idx].Controls.Add(CtrlBtn[idx, i].myBtn);
             
            }
            Controls.Add(myGroups[idx]);
            // Only the settings button starts enabled. The start/stop button stays disabled until
            // Refine_Button runs after a connection.
            CtrlBtn[0, 2].Set_Ena(true);

            // 温度コントロール枠
            // ============================================================================================

            // 真空コントロール枠

            idx = 1;
            // 枠
            myGroups[idx] = new GroupBox();
            myGroups[idx].Location = new Point(5, 140);
            myGroups[idx].Size = new Size(300, 130);
            myGroups[idx].Font = new Font("Arial", 12);
            myGroups[idx].BackColor = Color.LightGray;
            myGroups[idx].Text = Get_LabelVcumCtrl();

            // 二段設定チェック
            this.mySV2Chk = new CheckBox();
            mySV2Chk.Location = new Point(5, 54);
            mySV2Chk.Size = new Size(18, 20);
            mySV2Chk.ForeColor = Color.Red;
            // Compared case-sensitively, so any stored value other than exactly "true" starts with
            // two-stage off.
            mySV2Chk.Checked = myInit.Option.Equals("true");
            mySV2Chk.Click += new EventHandler(this.Sv2chk_Click);
            myGroups[idx].Controls.Add(mySV2Chk);

            // 文字表示 PV/SV/Scale 
            for (int i = 0; i < 3; i++)
            {
                Label label = new Label();
                // The SV label (i == 1) is moved right and narrowed to leave room for the check
                // box at x 5, y 54.
                label.Location = new Point(i == 1 ? 20 : 5, 26 + i * 30);
                label.Size = new Size(i == 1 ? 50 : 70, 20);
                label.Text = TxtLabel[i];
                label.Font = new Font(myLanguage.Get_font(), 12.0f, FontStyle.Bold);
                myGroups[idx].Controls.Add(label);

                // 文字ボックス
                myTexts[idx, i] = new TextBox();
                myTexts[idx, i].Location = new Point(75, 21 + i * 30);
                myTexts[idx, i].Size = new Size(85, 25);
                myTexts[idx, i].ReadOnly = true;
                myTexts[idx, i].BackColor = Color.White;
                myTexts[idx, i].TextAlign = HorizontalAlignment.Right;
                myTexts[idx, i].Font = new Font(myLanguage.Get_font(), 13.0f, FontStyle.Bold);
                myGroups[idx].Controls.Add(myTexts[idx, i]);

            }


            // Pictureボックス

            for (int i = 0; i < 2; i++)
            {
                myPcts[idx, i] = new PictureBox();
                myPcts[idx, i] = new PictureBox();
                myPcts[idx, i].Size = new Size(85, 6);
                myPcts[idx, i].Location = new Point(75, 45 + 30 * i);
                myPcts[idx, i].BackColor = GraphicForm.LineColor[idx * 2 + i];
                myGroups[idx].Controls.Add(myPcts[idx, i]);
            }
            // Matches Sv2chk_Click: without two-stage, the SV2 swatch is not shown.
            if (!mySV2Chk.Checked) myPcts[1, 1].Hide();


            // Trackbar 
            myTracks[idx] = new TrackBar();
            myTracks[idx].Location = new Point(5, 105);
            myTracks[idx].Size = new Size(290, 15);
            //
            val = Lib.Get_Val(myInit.VcumScale, 10);
            // Vacuum scale positions run 0 to 7. The displayed value is the Get_VcumScl result
            // divided by 100, so a scale of 150 shows as 1.5.
            Lib.Set_Tracks_Val(myTracks[idx], val, 0, 7);
            //
            scl = Lib.Get_VcumScl(val);
            myTexts[idx, 2].Text = (scl / 100.0f).ToString();
            //　イベント
            myTracks[idx].ValueChanged += new EventHandler(trackBar_ValueChanged);
            myGroups[idx].Controls.Add(myTracks[idx]);

            // ボタン
            for (int i = 0; i < 3; i++)
            {
                CtrlBtn[idx, i] = new ButtonWrap(new Button(), false, false, BtnLabel[i, 0], BtnLabel[i, 1]);
                CtrlBtn[idx, i].myBtn.Size = new Size(90, 28);
                CtrlBtn[idx, i].myBtn.Location = new Point(180, 30 + i * 20);
                CtrlBtn[idx, i].myBtn.Font = new Font(myLanguage.Get_font(), 11.0f, FontStyle.Bold);
                CtrlBtn[idx, i].myBtn.Click += new EventHandler(Btn_Click);
                if (i != 1) myGroups[idx].Controls.Add(CtrlBtn[idx, i].myBtn);
            }
            this.Controls.Add(myGroups[idx]);
            CtrlBtn[1, 2].Set_Ena(true);
            this.Controls.Add(myGroups[idx]);
            // Hiden is the ButtonWrap call that Sv2chk_Click and Rcv_GOPT also use to take these
            // buttons away when two-stage is off.
            if (!mySV2Chk.Checked)
            {
                CtrlBtn[1, 0].Hiden();
                CtrlBtn[1, 2].Hiden();
            }

            // シンクロコントロール

            // 枠
            this.CyncGroup = new GroupBox();
            CyncGroup.Location = new Point(5, 280);
            CyncGroup.Size = new Size(150, 100);
            CyncGroup.Font = new Font("Arial", 11);
            CyncGroup.BackColor = Color.LightGray;
            CyncGroup.Text = myLanguage.Get_label(Language.Tag.CyncControl);
            

            // ボタン
            for (int i = 0; i < 3; i++)
            {
                CtrlBtn[2, i] = new ButtonWrap(new Button(), false,false, BtnLabel[i, 0], BtnLabel[i, 1]);
                CtrlBtn[2, i].myBtn.Size = new Size(90, 28);
                CtrlBtn[2, i].myBtn.Location = new Point(30, 20 + i * 20);
                CtrlBtn[2, i].myBtn.Font = new Font(myLanguage.Get_font(), 11.0f, FontStyle.Bold);
                CtrlBtn[2, i].myBtn.Click += new EventHandler(Btn_Click);
                if (i != 1) CyncGroup.Controls.Add(CtrlBtn[2, i].myBtn);
            }
            
            Controls.Add(CyncGroup);
            // The sync group is usable only with two-stage on; Sv2chk_Click and Rcv_GOPT toggle it
            // together with the buttons.
            CyncGroup.Enabled = mySV2Chk.Checked;
            CtrlBtn[2, 2].Set_Ena(true);
            this.Controls.Add(myGroups[idx]);
            if (!mySV2Chk.Checked)
            {
                CtrlBtn[2, 0].Hiden();
                CtrlBtn[2, 2].Hiden();
            }

            // 時間制御枠

            this.TimeGroup = new GroupBox();
            TimeGroup.Location = new Point(5, 390);
            TimeGroup.Size = new Size(300, 110);
            TimeGroup.Font = new Font("Arial", 12);
            TimeGroup.BackColor = Color.LightGray;
            TimeGroup.Text = "Time(Min)";

            //ラベル
            Label TimeLabel1 = new Label();
            TimeLabel1.Location = new Point(5, 30);
            TimeLabel1.Size = new Size(90, 20);
            TimeLabel1.Text = myLanguage.Get_label(Language.Tag.PassedTime);
            TimeLabel1.Font = new Font(myLanguage.Get_font(), 12.0f, FontStyle.Bold);
            TimeGroup.Controls.Add(TimeLabel1);
            //ラベル
            Label TimeLabel2 = new Label();
            TimeLabel2.Location = new Point(5, 60);
            TimeLabel2.Size = new Size(90, 20);
            TimeLabel2.Text = "Scale:";
            TimeLabel2.Font = new Font(myLanguage.Get_font(), 12.0f, FontStyle.Bold);
            TimeGroup.Controls.Add(TimeLabel2);
            //文字ボックス
            TimeTextBox = new TextBox[2];
            for (int i = 0; i < 2; i++)
            {
                TimeTextBox[i] = new TextBox();
                TimeTextBox[i].Location = new Point(100, 22 + i * 30);
                TimeTextBox[i].Size = new Size(90, 30);
                TimeTextBox[i].ReadOnly = true;
                TimeTextBox[i].BackColor = Color.White;
                TimeTextBox[i].TextAlign = HorizontalAlignment.Right;
                TimeTextBox[i].Font = new Font(myLanguage.Get_font(), 13.0f, FontStyle.Bold);
                TimeGroup.Controls.Add(TimeTextBox[i]);
            }
            // Shows the starting elapsed time. After that, OneSec_Cyclic overwrites this box every
            // second with the timer counter.
            TimeTextBox[0].Text = mySatus.PassedTime.ToString();

            // Trackbar 
            TimeTrack = new TrackBar();
            TimeTrack.Location = new Point(5, 80);
            TimeTrack.Size = new Size(290, 15);
            //
            val = Lib.Get_Val(myInit.TimeScale, 10);
            // Time scale positions run 0 to 9, converted through Lib.Get_TimeScl just like the
            // other two trackbars.
            Lib.Set_Tracks_Val(TimeTrack, val, 0, 9);
            //
            scl = Lib.Get_TimeScl(val);
            TimeTextBox[1].Text = scl.ToString();

            //　イベント
            TimeTrack.ValueChanged += new EventHandler(trackBar_ValueChanged);
            TimeGroup.Controls.Add(TimeTrack);

            Controls.Add(TimeGroup);

            // ============================================================================================
            // 設定ボタン
            SettingBtns = new ButtonWrap[2, 2];

            string[,] SetLabel = {{ myLanguage.Get_label(Language.Tag.CommSetting),myLanguage.Get_label(Language.Tag.CommSetting) } ,
                                  { myLanguage.Get_label(Language.Tag.Disconnect), myLanguage.Get_label(Language.Tag.Connect) },
                                  { myLanguage.Get_label(Language.Tag.RecSetting),myLanguage.Get_label(Language.Tag.RecSetting) } ,
                                  {myLanguage.Get_label(Language.Tag.StopREC),myLanguage.Get_label(Language.Tag.StartREC) }};

            // ll walks the four SetLabel rows in step with the nested loops, so row k of SetLabel
            // goes to SettingBtns[k / 2, k % 2].
            int ll = 0;
            for (int j = 0; j < 2; j++)
            {
                for (int i = 0; i < 2; i++)
                {
                    SettingBtns[j, i] = new ButtonWrap(new Button(), true, false, SetLabel[ll, 0], SetLabel[ll, 1]);
                    SettingBtns[j, i].myBtn.Size = new Size(90, 30);
                    // Two columns at x 5 and 105, with the second button of each column 40 pixels
                    // below the first, at y 510 and 550.
                    SettingBtns[j, i].myBtn.Location = new Point(5 + j * 100, 510 + i * 40);
                    SettingBtns[j, i].myBtn.Font = new Font(myLanguage.Get_font(), 9.0f, FontStyle.Bold);
                    SettingBtns[j, i].myBtn.Click += new EventHandler(Btn_Click);
                    Controls.Add(SettingBtns[j, i].myBtn);
                    ll += 1;
                }
            }

            //
            // 情報/終了ボタン
            myBtn = new Button[2];
            for (int j = 0; j < 2; j++)
            {
                myBtn[j] = new Button();
                myBtn[j].Size = new Size(90, 30);
                myBtn[j].Location = new Point(205, 510 + j * 40);
                myBtn[j].Font = new Font(myLanguage.Get_font(), 9.0f, FontStyle.Bold);
                myBtn[j].BackColor = Color.Green;
                myBtn[j].ForeColor = Color.White;
                myBtn[j].Click += new EventHandler(Btn_Click);
                Controls.Add(myBtn[j]);
            }
            myBtn[0].Text = myLanguage.Get_label(Language.Tag.Information);         // "情報";
            myBtn[1].Text = myLanguage.Get_label(Language.Tag.Exit);                // = "終了";
            
            // ステータス
            // 枠
            myStatusBox = new TextBox();
            // Each bar is 40 pixels narrower than the form. Form_SizeChanged repeats the same
            // calculation on every resize.
            myStatusBox.Size = new Size(this.Width - 40, 20);
            myStatusBox.Location = new Point(5, 600);
            myStatusBox.ReadOnly = true;
            Controls.Add(myStatusBox);
            myStatusBox.Text = mySatus.Get_Now_Status();

            // Arduinoからの応答
            myCtrlBox = new TextBox();
            myCtrlBox.Size = new Size(this.Width - 40, 20);
            myCtrlBox.Location = new Point(5, 630);
            myCtrlBox.ReadOnly = true;
            Controls.Add(myCtrlBox);
            myCtrlBox.Text = "";

            // エラー表示
            ErrBox = new TextBox();
            ErrBox.Size = new Size(this.Width - 40, 20);
            ErrBox.Location = new Point(5, 660);
            ErrBox.ReadOnly = true;
            Controls.Add(ErrBox);
            ErrBox.Text = "";
            // エラーboxにフォーカス、全て表示させる為
            ActiveControl = ErrBox;

            // ============================================================================================
            // ============================================================================================

            // 各画面

            // グラフ画面
            myGrahp = new GraphicForm(myInit, myLogger);

            // 温度通常コントロール画面
            myTempNorForm = new TempNorCtrlForm(myInit, myLanguage);
            // Update and Stop share one handler, which decides what to do by comparing the sender.
            myTempNorForm.BtnUpdate.Click += new EventHandler(BtnClick_myTempNorForm);
            myTempNorForm.BtnStop.Click += new EventHandler(BtnClick_myTempNorForm);
            // FormChanged disables the settings button while this window is visible and re-enables
            // it on hide.
            myTempNorForm.VisibleChanged += new EventHandler(FormChanged);

            // 温度プログラムコントロール画面
            myTempPrgForm = new TempPrgCtrlForm(myPtcParam, myLanguage);
            myTempPrgForm.BtnStop.myBtn.Click += new EventHandler(BtnClick_myTempPrgForm);
            myTempPrgForm.BtnPause.myBtn.Click += new EventHandler(BtnClick_myTempPrgForm);
            myTempPrgForm.VisibleChanged += new EventHandler(FormChanged);

            // 真空通常コントロール画面
            myVcumNorForm = new VcumNorCtrlForm(myInit, myLanguage);
            myVcumNorForm.BtnUpdate.Click += new EventHandler(BtnClick_myVcumNorForm);
            myVcumNorForm.BtnStop.Click += new EventHandler(BtnClick_myVcumNorForm);
            myVcumNorForm.BtnHold.Click += new EventHandler(BtnClick_myVcumNorForm);
            myVcumNorForm.VisibleChanged += new EventHandler(FormChanged);

            // 真空プログラムコントロール画面
            myVcumPrgForm = new VcumPrgCtrlForm(myPvcParam, myLanguage);
            myVcumPrgForm.BtnStop.myBtn.Click += new EventHandler(BtnClick_myVcumPrgForm);
            myVcumPrgForm.BtnPause.myBtn.Click += new EventHandler(BtnClick_myVcumPrgForm);
            myVcumPrgForm.VisibleChanged += new EventHandler(FormChanged);

            // シンクロコントロール画面
            myCyncForm = new CyncCtrlForm(myCyncParam, myLanguage);
            myCyncForm.BtnStop.myBtn.Click += new EventHandler(BtnClick_myCyncCtrlForn);
            myCyncForm.BtnPause.myBtn.Click += new EventHandler(BtnClick_myCyncCtrlForn);
            myCyncForm.VisibleChanged += new EventHandler(FormChanged);

            // 表示クリア
            PV[0] = "--";
            PV[1] = "--";
            SV[0] = "--";
            SV[1] = "--";

            // 履歴画面
            myHis_Form = new History_Form(myREC.readBuff);

        }

        /// <summary>
        /// 温度コントロールラベル表記
        /// </summary>
        public string Get_LabelTempCtrl()
        {
            // For example, with TempProgram "true" the result is the label plus " :Program".
            // Otherwise it is the label plus " :Normal ( " + TempSV + " )".
            string txt = myLanguage.Get_label(Language.Tag.TempCtrl);

            if (myInit.TempProgram.Equals("true"))
                txt += " :" + "Program";
            else
                txt += " :" + "Normal" + " ( " + myInit.TempSV + " )";

            return txt;
        }


        /// <summary>
        /// 真空コントロールラベル表記
        /// </summary>
        public string Get_LabelVcumCtrl()
        {
            // Same pattern as Get_LabelTempCtrl, but it reads VcumProgram and VcumSV, and the
            // non-program word is "Manual".
            String txt = myLanguage.Get_label(Language.Tag.VcumCtrl);

            if (myInit.VcumProgram.Equals("true"))
                txt += " :" + "Program";
            else
                txt += " :" + "Manual" + " ( " + myInit.VcumSV + " )";

            return txt;
        }

        /// <summary>
        /// 一秒間タイマイベント 
        /// </summary>
        private void OneSec_Cyclic(object sender, EventArgs e)
        {
            // 経過時間表示
            TimeTextBox[0].Text = myOneSec.Get_Counter();

            // ログ記録
            if (myREC.LogFileOpen)
                myREC.Add_Logg(myOneSec.Get_NowTime(), Lib.Get_Val(myInit.RecIntervol), PV, SV);

            //ステータス表示
            myStatusBox.Text = mySatus.Get_Now_Status();

            //ログ 記録1秒分
            myLogger.Add(PV,SV);

            // グラフ再描画 
            myGrahp.Draw_Graph(myLogger, mySatus);

        }

        /// <summary>
        /// アプリケーション終了処理
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // メイン画面情報保存

            myInit.MainForm_WW = this.Width.ToString();
            myInit.MainForm_HH = this.Height.ToString();
            myInit.MainForm_Xpos = this.Location.X.ToString();
            myInit.MainForm_Ypos = this.Location.Y.ToString();

            // グラフ画面情報保存
            myInit.GraphForm_WW = myGrahp.Width.ToString();
            // Main and graph window geometry are written into myInit before myInit.save(), so the
            // next start restores both windows. The port is closed only if StatusManeger says it
            // is connected, the log file only while recording, and the history file always.
            myInit.GraphForm_HH = myGrahp.Height.ToString();
            myInit.GraphForm_Xpos = myGrahp.Location.X.ToString();
            myInit.GraphForm_Ypos = myGrahp.Location.Y.ToString();

            // 初期化ファイル保存
            myInit.save();

            // USB通信停止
            if (mySatus.Connect)
                myUSB.Port_Close();

            // ロギング停止
            if (mySatus.Rec)
                myREC.Close_LoggFile();

            // 履歴用ファイルクローズ
            myREC.Close_HisFile();
           
        }

        /// <summary>
        /// 各設定画面からクローズ処理後の実行イベント
        /// </summary>
        private void SubFormClosed(object sender, EventArgs e)
        {
            // シリアル設定からの操作
            if (sender.Equals(mySettingComm)) 
            { 
                // Closing the port settings window re-enables both port buttons, which were
                // disabled when it opened. Each branch returns, so at most one window is handled
                // per call.
                SettingBtns[0, 0].Set_Ena(true);
                SettingBtns[0, 1].Set_Ena(true);
                return;
            }

            // 記録設定からの操作
            if (sender.Equals(mySettingRecording)) 
            { 
                // Closing the recording settings window re-enables the recording settings and
                // start/stop buttons.
                SettingBtns[1, 0].Set_Ena(true);
                SettingBtns[1, 1].Set_Ena(true);
                return;
            }

            // 温度および真空コントロールの確認
            bool ctrl = mySatus.TempCtrl | mySatus.VcumCtrl;

            // 温度設定からの操作
            if(sender.Equals(mySettingTemp)) {
                // After temperature settings close, start/stop becomes usable only while
                // connected; otherwise it stays disabled. The settings button is always
                // re-enabled.
                if (mySatus.Connect) CtrlBtn[0, 0].Set_Stat(true, false);
                else CtrlBtn[0, 0].Set_Ena(false);
                CtrlBtn[0, 2].Set_Ena(true);
                return;
            }

            // 真空設定からの操作
            if(sender.Equals(mySettingVcum)) {
                if (mySatus.Connect) CtrlBtn[1, 0].Set_Stat(true, false);
                else CtrlBtn[1, 0].Set_Ena(false);
                CtrlBtn[1, 2].Set_Ena(true);
                return;
            }

            // シンクロ設定からの操作
            if(sender.Equals(mySettingCync))
            {
                // Sync start is offered only when the device reports neither temperature nor
                // vacuum control (ctrl false), so sync cannot start over a running control.
                if (mySatus.Connect) CtrlBtn[2, 0].Set_Stat(!ctrl , false);
                else CtrlBtn[2, 0].Set_Ena(false);
                CtrlBtn[2, 2].Set_Ena(true);
                return;
            }
        }

        /// <summary>
        /// 温度および真空のコントロール画面クローズ処理後の実行イベント
        /// </summary>
        private void FormChanged(object sender, EventArgs e)
        {
            // 温度通常
            if (sender.Equals(myTempNorForm))
            {
                // Each branch disables the matching settings button while that control window is
                // visible and enables it again once the window is hidden.
                CtrlBtn[0, 2].Set_Ena(!myTempNorForm.Visible);
                return;
            }

            // 温度プログラム
            if (sender.Equals(myTempPrgForm))
            {
                CtrlBtn[0, 2].Set_Ena(!myTempPrgForm.Visible);
                return;
            }

            // 真空通常
            if (sender.Equals(myVcumNorForm))
            {
                CtrlBtn[1, 2].Set_Ena(!myVcumNorForm.Visible);
                return;
            }

            // 真空プログラム
            if (sender.Equals(myVcumPrgForm))
            {
                CtrlBtn[1, 2].Set_Ena(!myVcumPrgForm.Visible);
                return;
            }

            // シンクロプログラム
            if (sender.Equals(myCyncForm))
            {
                CtrlBtn[2, 2].Set_Ena(!myCyncForm.Visible);
                return;
            }
        }

        /// <summary>
        /// トラックバー操作による値変更イベント
        /// </summary>
        private void trackBar_ValueChanged(object sender, EventArgs e)
        {
            // 温度スケール
            if (sender.Equals(myTracks[0]))
            {
                // Stores the raw trackbar position in myInit and pushes the converted scale to the
                // graph. Refresh forces the panel to redraw at once.
                int val = myTracks[0].Value;
                int scl = Lib.Get_TempScl(val);
                myTexts[0, 2].Text = scl.ToString();
                myInit.TempScale = val.ToString();
                myGrahp.myTemp.Change_Scal(scl);
                myGrahp.myTemp.myPanel.Refresh();
                return;
            }

            // 真空スケール
            if (sender.Equals(myTracks[1]))
            {
                int val = myTracks[1].Value;
                int scl = Lib.Get_VcumScl(val);
                // Displayed divided by 100, as in the constructor, but the graph receives the
                // undivided scale value.
                myTexts[1, 2].Text = (scl / 100f).ToString();
                myInit.VcumScale = val.ToString();
                myGrahp.myVcum.Change_Scal(scl);
                myGrahp.myVcum.myPanel.Refresh();
                return;
            }

            // 経過時間スケール
            if (sender.Equals(TimeTrack))
            {
                // Time-axis scale, handled the same way as the temperature trackbar.
                int val = TimeTrack.Value;
                int scl = Lib.Get_TimeScl(val);
                TimeTextBox[1].Text = scl.ToString();
                myInit.TimeScale = val.ToString();
                myGrahp.myTime.Change_Scal(scl);
                myGrahp.myTime.myPanel.Refresh();
                return;
            }
        }

        /// <summary>
        /// 二段設定チェック操作
        /// </summary>
        private void Sv2chk_Click(object sender, EventArgs e)
        {
            // チェックが入ったら二段設定モード
            if (mySV2Chk.Checked)
            {
                // Stores the choice as a string in myInit. Rcv_GOPT makes the same "off" changes
                // when the device reports the option as missing.
                myInit.Option = "true";
                myPcts[1, 1].Show(); // SV2ライン表示
                CtrlBtn[1, 0].Show(); // 開始/停止ボタン表示
                CtrlBtn[1, 2].Show(); // 設定ボタン表示
                CtrlBtn[2, 0].Show(); // 開始/停止ボタン表示
                CtrlBtn[2, 2].Show(); // 設定ボタン表示
                CyncGroup.Enabled = true;
            }
            else
            {
                myInit.Option = "false";
                myPcts[1, 1].Hide(); // SV2ライン非表示
                CtrlBtn[1, 0].Hiden(); // 開始/停止ボタン非表示
                CtrlBtn[1, 2].Hiden(); // 設定ボタン非表示
                CtrlBtn[2, 0].Hiden(); // 開始/停止ボタン非表示
                CtrlBtn[2, 2].Hiden(); // 設定ボタン非表示
                CyncGroup.Enabled = false;
            }
        }

        /// <summary>
        /// 画面サイズ変更イベント
        /// </summary>
        private void Form_SizeChanged(object sender, EventArgs e)
        {
            // Only this form subscribes, so the sender is the form itself. The new size is stored
            // at once, and the three text bars are resized to width minus 40.
            Control ctl = (Control)sender;
            myInit.MainForm_WW = ctl.Width.ToString();
            myInit.MainForm_HH = ctl.Height.ToString();

            // ステータスバーサイズ追従
            myStatusBox.Size = new Size(Width - 40, 20);

            myCtrlBox.Size = new Size(Width - 40, 20);

            // エラーバーサイズ追従
            ErrBox.Size = new Size(Width - 40, 20);

        }

        /// <summary>
        /// 記録用Text
        /// </summary>
        private void Recording_Text(string ss)
        {
            // Sends one message to three places: the response text bar, the history file and the
            // history window.
            myCtrlBox.Text = ss;
            myREC.Add_HisFile(ss);
            myHis_Form.Add_Msg(ss);
        }

        /// <summary>
        /// ボタン操作イベント 
        /// </summary>
        private void Btn_Click(object sender, EventArgs e)
        {
            // 温度コントロールスタート/ストップ
            if (sender.Equals(CtrlBtn[0, 0].myBtn))
            {
                // A ButtonWrap whose enabled flag is off ignores clicks here. The sender checks
                // below are exclusive, so only one branch applies to a click.
                if (!CtrlBtn[0, 0].Get_Ena()) return;

                // "--" is a sentinel. msg changes only when the mode object reports success, so a
                // failed start or stop records nothing and leaves the buttons unchanged.
                string msg = "--";

                // 温度通常コントロール
                if (!myInit.TempProgram.Equals("true"))
                {
                    // 温度通常コントロール停止
                    if(CtrlBtn[0, 0].Get_Act())
                    {
                        // The active flag means the control is running, so this click stops it;
                        // the true argument marks a stop requested from the UI.
                        if (myTempNor.Run_Stop(true, myUSB))
                        {
                            msg = myLanguage.Get_label(Language.Tag.CommandTempStop);
                            myTempNorForm.Hide();
                        }
                    }
                    // 温度通常コントロール開始
                    else
                    { 
                        // Normal start reads the SV from the control window's text box and sends
                        // it through myUSB.
                        if (myTempNor.Stop_Run(myTempNorForm.myTbSV, myUSB))
                        {
                            msg = myLanguage.Get_label(Language.Tag.CommandTempRun);
                            myTempNorForm.Show();
                        }                      
                    }

                }

                // 温度プログラムコントロール
                else
                {
                    // 温度プログラムコントロール停止
                    if (CtrlBtn[0, 0].Get_Act())
                    {
                        if (myTempPrg.Event_Stop(true))
                        {
                            msg = myLanguage.Get_label(Language.Tag.TempCtrlStop);
                            myTempPrgForm.Hide();
                        }
                    }

                    // 温度プログラムコントロール開始
                    else
                    {
                        // The program window is reset before Event_Run. The Pause button then
                        // copies myTempPrg.myPause, so it matches the state the run starts in.
                        myTempPrgForm.Init_View();
                        if (myTempPrg.Event_Run(myTempPrgForm, myLanguage))
                        {
                            msg = myLanguage.Get_label(Language.Tag.CommandTempRun);
                            myTempPrgForm.BtnPause.Set_Act(myTempPrg.myPause);
                            myTempPrgForm.Show();
                        }
                    }
                }

                // 操作記録
                if (!msg.Equals("--"))
                {
                    Recording_Text(msg);
                    Refine_Button();
                }
                    
            }

            // 温度設定画面表示
            if (sender.Equals(CtrlBtn[0, 2].myBtn)) {

                // ボタン押下可能
                if (CtrlBtn[0, 2].Get_Ena())
                {

                    // 環境測定中
                    if (myTempNor.Active) {
                        // While a temperature control runs, the settings button reopens that
                        // control's window instead of the settings window, and returns before any
                        // settings window is created.
                        myTempNorForm.Show();
                        return;
                    }

                    // プログラム実行中
                    if (myTempPrg.Active)
                    {
                        myTempPrgForm.Show();
                        return;
                    }

                    // 設定前
                    if (mySettingTemp == null || mySettingTemp.IsDisposed)
                    {
                        // 設定前または、Formがdisposeされていた場合(Newして初期化する必要がある)
                        mySettingTemp = new SettingTempCtrlForm(myPtcParam, myLanguage,myInit);
                    }

                    // The settings window is reused unless it has been disposed. It has no close
                    // box, and its Closed event routes to SubFormClosed, which restores the
                    // buttons disabled below.
                    mySettingTemp.Owner = this;
                    mySettingTemp.ControlBox = false;
                    mySettingTemp.Closed += new EventHandler(this.SubFormClosed);
                    mySettingTemp.Show();
                    // Start/stop and settings both stay disabled until SubFormClosed re-enables
                    // them.
                    CtrlBtn[0, 0].Set_Ena(false);
                    CtrlBtn[0, 2].Set_Ena(false);
                }
            }

            // 真空コントロールスタート/ストップ
            if (sender.Equals(CtrlBtn[1, 0].myBtn))
            {
                // Vacuum start and stop are also refused while mySatus.Leak is set; Rcv_GSTA
                // maintains that flag.
                if (CtrlBtn[1, 0].Get_Ena() && !mySatus.Leak)
                {

                    string msg = "--";

                    // 真空通常コントロール
                    if (!myInit.VcumProgram.Equals("true"))
                    {
                        // 真空通常コントロール停止
                        if (CtrlBtn[1, 0].Get_Act())
                        {
                            // The stop path records and calls Refine_Button directly instead of
                            // using msg, so only the start paths reach the shared block below.
                            if (myVcumNor.Run_Stop(true, myUSB))
                            {
                                Recording_Text(myLanguage.Get_label(Language.Tag.CommandVcumStop));
                                myVcumNorForm.Hide();
                                Refine_Button(); // ボタン修正
                            }
                        }
                        // 真空通常コントロール開始

                        else
                        {
                            if (myVcumNor.Stop_Run(myVcumNorForm.TbSV, myUSB))
                            {
                                msg = myLanguage.Get_label(Language.Tag.CommandVcumRun);
                                myVcumNorForm.Show();
                            }
                        }
                    }

                    // 真空プログラムコントロール
                    else
                    {
                        // 真空プログラムコントロール停止
                        if (CtrlBtn[1, 0].Get_Act())
                        {
                            if (myVcumPrg.Event_Stop(true))
                            {
                                myVcumPrgForm.Hide();
                                Recording_Text(myLanguage.Get_label(Language.Tag.VcumCtrlStop));
                                Refine_Button(); // ボタン修正
                            }
                        }

                        // 真空プログラムコントロール開始
                        else
                        {
                            // Same order as the temperature program: reset the view, start, and
                            // show the window only if Event_Run succeeds.
                            myVcumPrgForm.Init_View();
                            if (myVcumPrg.Event_Run(myVcumPrgForm, myLanguage))
                            {
                                msg = myLanguage.Get_label(Language.Tag.CommandVcumRun);
                                myVcumPrgForm.Show();
                            }
                                
                        }
                    }
                    
                    // 操作記録
                    if (!msg.Equals("--"))
                    {
                        Recording_Text(msg);
                        Refine_Button();
                    }

                }
            }

            // 真空設定画面表示
            if (sender.Equals(CtrlBtn[1, 2].myBtn))
            {
                // ボタン押下可能
                if (CtrlBtn[1, 2].Get_Ena())
                {
                    // 環境測定中
                    if (myVcumNor.Active)
                    {
                        myVcumNorForm.Show();
                        return;
                    }

                    // プログラム実行中
                    if (myVcumPrg.Active)
                    {
                        myVcumPrgForm.Show();
                        return;
                    }

                    // 設定前
                    if (mySettingVcum == null || mySettingVcum.IsDisposed)
                    {
                        // 設定前または、Formがdisposeされていた場合(Newして初期化する必要がある)
                        mySettingVcum = new SettingVcumCtrlForm(myPvcParam, myLanguage, myInit);
                    }

                    mySettingVcum.Owner = this;
                    mySettingVcum.ControlBox = false;
                    mySettingVcum.Closed += new EventHandler(this.SubFormClosed);
                    mySettingVcum.Show();
                    CtrlBtn[1, 0].Set_Ena(false);
                    CtrlBtn[1, 2].Set_Ena(false);
                }
            }

            // シンクロスタート/ストップ
            if (sender.Equals(CtrlBtn[2, 0].myBtn))
            {
                // Sync start and stop follow the same leak and enabled rules as the vacuum button.
                if (CtrlBtn[2, 0].Get_Ena() && !mySatus.Leak)
                {
                    // シンクロ停止
                    if (CtrlBtn[2, 0].Get_Act())
                    {
                        // Passing true and 0 marks a manual stop. Rcv_GSTA passes false and the
                        // device status value when the device ends the run.
                        if (myCync.Event_Stop(true,0))
                        {
                            myCyncForm.Hide();
                            Recording_Text(myLanguage.Get_label(Language.Tag.CyncCtrlStop));
                            Refine_Button();
                        }
                    }
                    // シンクロ開始

                    else
                    {
                        // The sync window is reset and shown before Stop_Run is tried, so it stays
                        // visible even if the start does not succeed.
                        myCyncForm.Init_View();
                        myCyncForm.Show();

                        if(myCync.Stop_Run(myCyncForm, myLanguage))
                        {
                            Recording_Text(myLanguage.Get_label(Language.Tag.CyncCtrlStart));
                            Refine_Button();
                        }
                    }
                }
            }

            // シンクロ設定画面表示
            if (sender.Equals(CtrlBtn[2, 2].myBtn))
            {
                // ボタン押下可能
                if (CtrlBtn[2, 2].Get_Ena())
                {
                    // 実行中
                    if (myCync.Active)
                    {
                        myCyncForm.Show();
                        return;
                    }

                    // 設定前
                    if (mySettingCync == null || mySettingCync.IsDisposed)
                    {
                        // 設定前または、Formがdisposeされていた場合(Newして初期化する必要がある)
                        mySettingCync = new SettingCyncCtrlForm(myCyncParam, myLanguage, myInit, mySatus);
                        // These handlers are attached only when a new sync settings window is
                        // created, so each instance gets a single pair.
                        mySettingCync.BtnCtrl[0].myBtn.Click += new EventHandler(CyncBtn_Clic);
                        mySettingCync.BtnCtrl[1].myBtn.Click += new EventHandler(CyncBtn_Clic);
                    }

                    mySettingCync.Owner = this;
                    mySettingCync.ControlBox = false;
                    mySettingCync.Closed += new EventHandler(this.SubFormClosed);
                    mySettingCync.Show();
                    // Only the settings button is disabled here. SubFormClosed later sets sync
                    // start/stop from the connection state and the device's control flags.
                    CtrlBtn[2, 2].Set_Ena(false);
                }
            }


            // ===========================================================================================
            // Port設定
            if (sender.Equals(SettingBtns[0,0].myBtn))
            {
                // ボタン押下可能
                if (SettingBtns[0,0].Get_Ena())
                {
                    // 設定前
                    if (mySettingComm == null || mySettingComm.IsDisposed)
                    {
                        // 設定前または、Formがdisposeされていた場合(Newして初期化する必要がある)
                        string[] port = SerialPort.GetPortNames();
                        // Available port names are read once, when a new port settings window is
                        // created.
                        mySettingComm = new SettingPortForm(myInit, myLanguage, port);
                    }
                    mySettingComm.Owner = this;
                    mySettingComm.ControlBox = false;
                    mySettingComm.Closed += new EventHandler(this.SubFormClosed);
                    mySettingComm.Show();
                    SettingBtns[0, 0].Set_Ena(false);
                    SettingBtns[0, 1].Set_Ena(false);
                }
                return;
            }

            // Port接続/切断
            if (sender.Equals(SettingBtns[0, 1].myBtn))
            {
                if (SettingBtns[0, 1].Get_Ena())
                {
                    // The port name is taken from myInit just before toggling, so a port chosen in
                    // settings is used. The outcome comes back through Port_Message.
                    myUSB.Show();
                    myUSB.myPortName = myInit.Port;
                    myUSB.Start_Stop();
                }
                return;
            }

            // ===========================================================================================
            // 記録設定　
            if (sender.Equals(SettingBtns[1, 0].myBtn))
            {
                // ボタン押下可能
                if (SettingBtns[1, 0].Get_Ena())
                {
                    // 設定前
                    if (mySettingRecording == null || mySettingRecording.IsDisposed)
                    {
                        // 設定前または、Formがdisposeされていた場合(Newして初期化する必要がある)
                        mySettingRecording = new SettingRecordingForm(myInit, myLanguage);
                    }
                    mySettingRecording.Owner = this;
                    mySettingRecording.ControlBox = false;
                    mySettingRecording.Closed += new EventHandler(this.SubFormClosed);
                    mySettingRecording.Show();
                    SettingBtns[1, 0].Set_Ena(false);
                    SettingBtns[1, 1].Set_Ena(false);
                }
                return;
            }

            // 記録開始/停止
            if (sender.Equals(SettingBtns[1, 1].myBtn))
            {
                // Recording toggles on mySatus.Rec. The recording settings button stays disabled
                // while the log file is open and is re-enabled when it closes; the file name comes
                // from myInit.RecFile.
                if (mySatus.Rec)
                {
                    mySatus.Rec = false;
                    SettingBtns[1, 0].Set_Ena(true);
                    SettingBtns[1, 1].Set_Act(false);
                    myREC.Close_LoggFile();
                }
                else
                {
                    mySatus.Rec = true;
                    SettingBtns[1, 0].Set_Ena(false);
                    SettingBtns[1, 1].Set_Act(true);
                    myREC.Open_LoggFile(myInit.RecFile);
                }

            }

            // Informationボタン
            if (sender.Equals(myBtn[0]))
            {
                // 生成前または生成、dispose済みの場合
                if (myInfo == null || myInfo.IsDisposed)
                {
                    // The information window is created once and then reused; later clicks bring
                    // it back as TopMost.
                    myInfo = new Information_Form(Version, myHis_Form, myLanguage);
                    myInfo.Show();
                    myInfo.ActiveControl = null;
                }
                else
                {
                    myInfo.Show();
                    myInfo.TopMost = true;
                    myInfo.ActiveControl = null;
                }
                return;
            }

            // Exitボタン
            if (sender.Equals(myBtn[1]))
            {
                // メイン画面消滅
                Close();
                // Close raises FormClosing, so MainForm_FormClosing saves settings and closes the
                // port and files.
                return;
            }
        }

        /// <summary>
        /// シンクロプログラム設定画面記動作イベント 
        /// </summary>
        private void CyncBtn_Clic(object sender, EventArgs e)
        {
            // Port接続/切断
            if (sender.Equals(mySettingCync.BtnCtrl[0].myBtn))
            {
                // This is the sync settings window's own connect button, handled the same way as
                // the main port connect button.
                if (mySettingCync.BtnCtrl[0].Get_Ena())
                {
                    myUSB.Show();
                    myUSB.myPortName = myInit.Port;
                    myUSB.Start_Stop();
                }
                return;
            }

            // シンクロプログラム開始
            if (sender.Equals(mySettingCync.BtnCtrl[1].myBtn))
            {
                if (mySettingCync.BtnCtrl[1].Get_Ena() && !mySatus.Leak)
                {
                    // Close fires SubFormClosed for this window before the sync run starts. The
                    // run then follows the same path as starting from the main sync button.
                    mySettingCync.Set_View();
                    mySettingCync.Close();
                    myCyncForm.Init_View();
                    myCyncForm.Show();
                    if (myCync.Stop_Run(myCyncForm, myLanguage))
                    {
                        Recording_Text(myLanguage.Get_label(Language.Tag.CyncCtrlStart));
                        Refine_Button();
                    }
                }
                return;
            }
        }

        /// <summary>
        /// ボタン修正
        /// </summary>
        public void Refine_Button()
        {
            // USB通信中
            if (mySatus.Connect)
            {
                // コントロール中でない場合
                if (mySatus.myControl == StatusManeger.Controller.NONE)
                {
                    // If nothing is run by this program, starts depend on the device. If it
                    // reports temperature or vacuum control (ctrl true), all three start/stop
                    // buttons and the sync settings button get false.
                    bool ctrl = mySatus.TempCtrl | mySatus.VcumCtrl;

                    CtrlBtn[0, 0].Set_Stat(!ctrl, false);
                    CtrlBtn[1, 0].Set_Stat(!ctrl, false);
                    CtrlBtn[2, 0].Set_Stat(!ctrl, false);
                    CtrlBtn[2, 2].Set_Ena(!ctrl);

                }

                // シンクロ稼動中の場合
                else if (mySatus.myControl == StatusManeger.Controller.Cync)
                {
                    // During sync, the individual starts are disabled and the sync button is shown
                    // enabled and active.
                    CtrlBtn[0, 0].Set_Ena(false);
                    CtrlBtn[1, 0].Set_Ena(false);
                    CtrlBtn[2, 0].Set_Stat(true, true);
                }

                // 独自に稼動中の場合
                else
                {
                    // TempVacum counts as both. For example, Controller.Temp gives temp true and
                    // vcum false, so the temperature button is active and sync is blocked.
                    bool temp = (mySatus.myControl == StatusManeger.Controller.Temp || mySatus.myControl == StatusManeger.Controller.TempVacum);

                    bool vcum = (mySatus.myControl == StatusManeger.Controller.Vacum || mySatus.myControl == StatusManeger.Controller.TempVacum);

                    CtrlBtn[0, 0].Set_Stat(true, temp);
                    CtrlBtn[1, 0].Set_Stat(true, vcum);
                    CtrlBtn[2, 0].Set_Ena(!(temp | vcum));
                    CtrlBtn[2, 2].Set_Ena(!(temp | vcum));
                }


                // Port設定
                SettingBtns[0, 0].Set_Ena(false);
                // While connected, port settings are locked and the connect button is enabled and
                // shown as active.
                SettingBtns[0, 1].Set_Stat(true, true);

                // If the sync settings window exists, its connect and start buttons are kept in
                // step with the connection.
                if (mySettingCync != null && !mySettingCync.IsDisposed)
                {
                    mySettingCync.BtnCtrl[0].Set_Ena(false);
                    mySettingCync.BtnCtrl[1].Set_Ena(true);
                }

            }

            // USB通信オフ
            else
            {
                // When disconnected, every start is disabled, port settings reopen, and the four
                // PV/SV boxes are blanked; the PV and SV arrays are left as they are.
                CtrlBtn[0, 0].Set_Ena(false);
                CtrlBtn[1, 0].Set_Ena(false);
                CtrlBtn[2, 0].Set_Ena(false);
                SettingBtns[0, 0].Set_Ena(true);
                SettingBtns[0, 1].Set_Stat(true, false);

                // テキスト表示初期化
                myTexts[0, 0].Text = "";
                myTexts[0, 1].Text = "";
                myTexts[1, 0].Text = "";
                myTexts[1, 1].Text = "";

                if (mySettingCync != null && !mySettingCync.IsDisposed)
                {
                    mySettingCync.BtnCtrl[0].Set_Ena(true);
                    mySettingCync.BtnCtrl[1].Set_Ena(false);
                }

            }

        }

        /// <summary>
        /// 温度通常コントロール画面からボタン操作
        /// </summary>
        private void BtnClick_myTempNorForm(object sender, EventArgs e)
        {
            // 制御値更新
            if (sender.Equals(myTempNorForm.BtnUpdate))
            {
                // 値修正
                string val = Lib.Update_SV(myTempNorForm.myTbSV.Text, "F1");

                // 更新
                myTempNor.Update_SV(val, myTexts[0, 1].Text, myUSB);
                // 初期化更新
                myInit.TempSV = val;

                // Groupbox制御値更新
                myGroups[0].Text = Get_LabelTempCtrl();
                // Update returns here, so the stop check below is skipped for this sender.
                return;
            }

            // 制御stop
            if (sender.Equals(myTempNorForm.BtnStop))
            {
                // A stop is recorded, the window hidden and the buttons refreshed only when
                // Run_Stop reports success.
                if (myTempNor.Run_Stop(true, myUSB))
                {
                    string txt = myLanguage.Get_label(Language.Tag.CommandTempStop);
                    Recording_Text(txt);
                    myTempNorForm.Hide();
                    Refine_Button();
                }
                return;
            }

        } // END Btnclick_TempNorForm

        /// <summary>
        /// 温度プログラムコントロール画面からボタン操作
        /// </summary>
        private void BtnClick_myTempPrgForm(object sender, EventArgs e)
        {
            // 制御stop
            if (sender.Equals(myTempPrgForm.BtnStop.myBtn))
            {
                // The true argument marks this as a stop requested from the UI, as with the main
                // temperature button.
                if (myTempPrg.Event_Stop(true))
                {
                    myTempPrgForm.Hide();
                    string txt = myLanguage.Get_label(Language.Tag.TempCtrlStop);
                    Recording_Text(txt);
                    Refine_Button();
                }
                return;
            }

            // 制御Pause
            if (sender.Equals(myTempPrgForm.BtnPause.myBtn))
            {
                // 制御Pause の操作
                if (myTempPrg.Event_Pause())
                {
                    // Event_Pause's return value decides the Pause button's active flag, so the
                    // button shows the state the program reports.
                    myTempPrgForm.BtnPause.Set_Act(true);
                }
                else
                {
                    myTempPrgForm.BtnPause.Set_Act(false);
                }
                return;
            }

        } // END Btnclick_TempPrgForm

        /// <summary>
        /// 真空通常コントロール画面からボタン操作
        /// </summary>
        private void BtnClick_myVcumNorForm(object sender, EventArgs e)
        {
            // 制御値更新
            if (sender.Equals(myVcumNorForm.BtnUpdate))
            {
                // 値修正
                string val = Lib.Update_SV(myVcumNorForm.TbSV.Text);
                // 更新
                myVcumNor.Update_SV(val, myTexts[1, 1].Text, myUSB);
                // 初期化更新
                myInit.VcumSV = val;

                // Groupbox制御値更新
                myGroups[1].Text = Get_LabelVcumCtrl();

            }

            // 制御stop
            if (sender.Equals(myVcumNorForm.BtnStop))
            {
                // The update branch above does not return, but each branch checks a different
                // sender, so only one branch acts on a click.
                if (myVcumNor.Run_Stop(true, myUSB))
                {
                    string txt = myLanguage.Get_label(Language.Tag.CommandVcumStop);
                    Recording_Text(txt);
                    myVcumNorForm.Hide();
                    Refine_Button();
                }
            }

            // 制御hold 現在値を制御値とする
            if (sender.Equals(myVcumNorForm.BtnHold))
            {
                // 値確認OK
                if (Int32.TryParse(myTexts[1, 0].Text, out int val))
                {
                    // Hold uses the current vacuum PV as the new SV, multiplied by 10. For
                    // example, a PV box showing "85" sets mySV to 850 and queues "SSV2:850".
                    // Non-integer or empty text does nothing.
                    myVcumNor.mySV = val * 10;
                    myUSB.myFIFO.Set_Buff("SSV2" + ":" + myVcumNor.mySV.ToString());
                    return;
                }
            }
        }// END Btnclick_VcumNorForm

        /// <summary>
        /// 真空プログラムコントロール画面からボタン操作
        /// </summary>
        private void BtnClick_myVcumPrgForm(object sender, EventArgs e)
        {
            // 制御stop
            if (sender.Equals(myVcumPrgForm.BtnStop.myBtn))
            {
                if (myVcumPrg.Event_Stop(true))
                {
                    myVcumPrgForm.Hide();
                    string txt = myLanguage.Get_label(Language.Tag.VcumCtrlStop);
                    Recording_Text(txt);
                    Refine_Button();
                }
            }

            // 制御Pause
            if (sender.Equals(myVcumPrgForm.BtnPause.myBtn))
            {
                // PAUSE
                if (!myVcumPrgForm.BtnPause.Get_Act())
                {
                    // Pause or restart is chosen from the button's own active flag; each choice is
                    // recorded and then the flag is flipped.
                    myVcumPrg.Event_Pause(true);
                    string txt = myLanguage.Get_label(Language.Tag.CommandVcumPause);
                    Recording_Text(txt);
                    myVcumPrgForm.BtnPause.Set_Act(true);
                }

                // RESTART
                else
                {
                    myVcumPrg.Event_Pause(false);
                    string txt = myLanguage.Get_label(Language.Tag.CommandVcumRestart);
                    Recording_Text(txt);
                    myVcumPrgForm.BtnPause.Set_Act(false);                  
                }
                return;
            }

        } // END Btnclick_VcumPrgForm

        /// <summary>
        /// シンクロコントロール画面からボタン操作
        /// </summary>
        private void BtnClick_myCyncCtrlForn(object sender, EventArgs e)
        {
            // 制御stop
            if (sender.Equals(myCyncForm.BtnStop.myBtn))
            {
                // The sync window's Stop uses the same manual stop call as the main sync button.
                if (myCync.Event_Stop(true,0))
                {
                    myCyncForm.Hide();
                    string txt = myLanguage.Get_label(Language.Tag.CyncCtrlStop);
                    Recording_Text(txt);
                    Refine_Button();
                }
                return;
            }

            // 制御Pause
            if (sender.Equals(myCyncForm.BtnPause.myBtn))
            {
                // PAUSE
                if (!myCyncForm.BtnPause.Get_Act())
                {
                    // Same pause and restart toggle as the vacuum program window, using the sync
                    // labels.
                    myCync.Event_Pause(true);
                    string txt = myLanguage.Get_label(Language.Tag.CommandCyncPause);
                    Recording_Text(txt);
                    myCyncForm.BtnPause.Set_Act(true);
                }

                // RESTART
                else
                {
                    myCync.Event_Pause(false);
                    string txt = myLanguage.Get_label(Language.Tag.CommandCyncRestart);
                    Recording_Text(txt);
                    myCyncForm.BtnPause.Set_Act(false);
                }
                return;
            }

        } // END Btnclick_CyncCtrlForm

        /// <summary>
        /// SV/PV Textクリア
        /// </summary>
        private void Clear_Texts()
        {
            // Called on port close or failure. Resetting the arrays to "--" makes later log
            // entries hold placeholders instead of stale readings.
            myTexts[0, 0].Text = "";
            myTexts[0, 1].Text = "";
            myTexts[1, 0].Text = "";
            myTexts[1, 1].Text = "";
            PV[0] = "--";
            PV[1] = "--";
            SV[0] = "--";
            SV[1] = "--";
        }

        /// <summary>
        /// タイマーイベント
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            // 温度通常コントロールタイマー
            if (sender.Equals(myTempNor.myTimer))
            {
                // PassedTime counts timer ticks. Lib.Sec_to_hhmmss formats it for the window
                // title, and Run_Cyclic then handles the cycle with the SV box and the control
                // window's SV text.
                myTempNor.PassedTime += 1;
                int tt = myTempNor.PassedTime;

                string s = Lib.Sec_to_hhmmss(tt);

                myTempNorForm.Text = myLanguage.Get_label(Language.Tag.NormalTemp) + "  [ " + s + " ] ";
                myTempNor.Run_Cyclic(myTexts[0, 1], myTempNorForm.myTbSV, myUSB);
                return;
            }

            // 温度プログラムコントロールタイマー
            if (sender.Equals(myTempPrg.myTimer))
            {
                // 経過時間
                myTempPrg.myCnt += 1;

                // 制御
                if (myTempPrg.Event_Cyclic(myTempPrgForm, myLanguage, myTexts[0, 1].Text, myTexts[0, 0].Text))
                {
                    // ステータスFin
                    if (myTempPrg.myStatus == TempPrgCtrlMode.Stat.Stop)
                    {
                        // Event_Cyclic returning true with status Stop is treated as the program
                        // finishing: the window closes, a message box reports it and the stop is
                        // recorded.
                        myTempPrgForm.Hide();
                        MessageBox.Show(myLanguage.Get_label(Language.Tag.TempProgramFin), myLanguage.Get_label(Language.Tag.Information));
                        string txt = myLanguage.Get_label(Language.Tag.TempCtrlStop);
                        Recording_Text(txt);
                    }
                }

                return;
            }

            // 真空通常コントロールタイマー
            if (sender.Equals(myVcumNor.myTimer))
            {
                // Same elapsed-time and cycle handling as the temperature normal timer, using the
                // vacuum boxes.
                myVcumNor.PassedTime += 1;
                int tt = myVcumNor.PassedTime;

                string s = Lib.Sec_to_hhmmss(tt);

                myVcumNorForm.Text = myLanguage.Get_label(Language.Tag.ManualVcum) + "  [ " + s + " ] ";
                myVcumNor.Run_Cyclic(myTexts[1, 1], myVcumNorForm.TbSV, myUSB);
                return;
            }

            // 真空プログラムコントロールタイマー
            if (sender.Equals(myVcumPrg.myTimer))
            {
                // 経過時間
                myVcumPrg.myCnt += 1;

                // 制御
                if (myVcumPrg.Event_Cyclic(myVcumPrgForm, myLanguage, myTexts[1, 1].Text, myTexts[1, 0].Text, myTexts[0, 0].Text))
                {
                    // For the vacuum program, a true return from Event_Cyclic alone is treated as
                    // finished.
                    myVcumPrgForm.Hide();
                    MessageBox.Show(myLanguage.Get_label(Language.Tag.VcumProgramFin), myLanguage.Get_label(Language.Tag.Information));
                    string txt = myLanguage.Get_label(Language.Tag.VcumCtrlStop);
                    Recording_Text(txt);
                }

                return;
            }

            // シンクロコントロールタイマー
            if (sender.Equals(myCync.myTimer))
            {
                // 経過時間
                myCync.myCnt += 1;

                // 制御
                if (myCync.Event_Cyclic(myCyncForm, myLanguage,myTexts[0, 0].Text, myTexts[1, 0].Text, myTexts[0, 1].Text, myTexts[1, 1].Text))
                {
                    // Sync finishes the same way. Its Event_Cyclic receives both PV and both SV
                    // texts.
                    myCyncForm.Hide();
                    MessageBox.Show(myLanguage.Get_label(Language.Tag.CyncProgramFin), myLanguage.Get_label(Language.Tag.Information));
                    string txt = myLanguage.Get_label(Language.Tag.CyncCtrlStop);
                    Recording_Text(txt);
                }

                return;
            }

        }

        /// <summary>
        /// USB通信から呼ばれる
        /// </summary>
        private void Port_Message(object sender, USBcommForm.StatEventArgs e)
        {
            // port Open
            if (e.Message.Equals("Port Open"))
            {
                // Connect is set before Refine_Button so the buttons read the new state. Starting
                // the one-second timer here begins logging and graphing.
                mySatus.Connect = true;
                Refine_Button();
                Recording_Text(myLanguage.Get_label(Language.Tag.Connect));
                myOneSec.Start();
                return;
            }

            // Port Close
            if (e.Message.Equals("Port Closed"))
            {
                // "Port Closed" and "Port Fail" differ only in the recorded text. Both clear the
                // connection, refresh the buttons and blank the readings.
                mySatus.Connect = false;
                Refine_Button();
                Recording_Text(myLanguage.Get_label(Language.Tag.CommDisconnect));
                Clear_Texts();
                return;
            }

            // port 通信エラー
            if (e.Message.Equals("Port Fail"))
            {
                mySatus.Connect = false;
                Refine_Button();
                Recording_Text(myLanguage.Get_label(Language.Tag.CommFail));
                Clear_Texts();
                return;
            }


            // received
            if (e.Message.Equals("Recved"))
            {
                // "Recved" carries no data itself; the text is pulled from the USB receive buffer.
                Recved(myUSB.Get_RcvBuff());
                return;
            }
        }

        /// <summary>
        /// Portメッセージ分岐
        /// </summary>
        private void Recved(string msg)
        {
            // Replies shorter than four characters are ignored. The first four characters select
            // the handler, so "GPV1..." goes to Rcv_GPV1, and unknown tags are dropped.
            if (msg.Length < 4) return;

            string tag = msg.Substring(0, 4);

            if (tag.Equals("GSTA"))
            {
                Rcv_GSTA(msg);
                return;
            }

            if (tag.Equals("GERR"))
            {
                Rcv_GERR(msg);
                return;
            }

            if (tag.Equals("GOPT"))
            {
                Rcv_GOPT(msg);
                return;
            }
            if (tag.Equals("GPV1"))
            {
                Rcv_GPV1(msg);
                return;
            }
            if (tag.Equals("GSV1"))
            {
                Rcv_GSV1(msg);
                return;
            }
            if (tag.Equals("GPV2"))
            {
                Rcv_GPV2(msg);
                return;
            }
            if (tag.Equals("GSV2"))
            {
                Rcv_GSV2(msg);
                return;
            }
            if (tag.Equals("GVST"))
            {
                Rcv_GVST(msg);
                return;
            }
        }

        /// <summary>
        /// 応答 : GERR xxxx
        /// </summary>
        public void Rcv_GERR(string msg)
        {
            // Expects four hex digits at positions 5 to 8, so text under 9 characters or that
            // fails to parse is ignored; "0010" parses to 16. An unchanged code is skipped.
            if (msg.Length < 9) return;

            if(!Lib.HexString_to_Val(msg.Substring(5,4),out int err))
                return;

            // 更新要求
            if(mySatus.ErrCode != err)
            {
                mySatus.ErrCode = err;

                // エラーコード分析
                string errMsg = Lib.Update_ErrMessage(err, myLanguage);

                // Text表示
                ErrBox.Text = errMsg;

                // 記録
                myREC.Add_HisFile(errMsg);

                // Every new code is written to ErrBox and the history file, but only a non-empty
                // message reaches the history window.
                if(!errMsg.Equals(""))
                {
                    // 履歴
                    myHis_Form.Add_Msg(errMsg);
                }
            }
        }

        /// <summary>
        /// 応答 : GSTA 1111 
        /// </summary>
        public void Rcv_GSTA(string msg)
        {
            // Status is ignored while myUSB.myLoop is 1 or less, or while commands are still
            // queued in myUSB.myFIFO.
            if (myUSB.myLoop <= 1) return;
            if (myUSB.myFIFO.Cnt > 0) return;

            if (msg.Length < 6) return;

            // One hex digit at position 5. Bit 2 is temperature control, bit 1 vacuum control and
            // bit 8 leak; for example 'B' (11) sets all three. A negative result (invalid digit)
            // aborts.
            int ctrl = Lib.Get_HexVal(msg[5]);

            if (ctrl < 0) return;

            bool tmp = mySatus.TempCtrl;
            bool vcm = mySatus.VcumCtrl;
            mySatus.TempCtrl = ((ctrl & 2) == 2 ? true : false);
            mySatus.VcumCtrl = ((ctrl & 1) == 1 ? true : false);
            myUSB.Set_myCmdVal(ctrl & 3);

            // 温度および真空コントロールモードの変化（終了）
            if (tmp && !mySatus.TempCtrl)
            {
                // Only a change from on to off clears the SV box and its log value, so an SV box
                // left from an earlier run is not kept.
                myTexts[0, 1].Text = "";
                SV[0] = "--";
                Refine_Button();
            }
                
            if (vcm && !mySatus.VcumCtrl)
            {
                myTexts[1, 1].Text = "";
                SV[1] = "--";
                Refine_Button();
            }

            // リーク状態確認
            bool bf = mySatus.Leak;
            bool af = ((ctrl & 8) == 8 ? true : false);
            mySatus.Leak = af;
            string recordMsg;

            // Text表示
            if (bf != af)
            {
                // Only a change in the leak bit is acted on. A leak disables the vacuum and sync
                // starts; its end restores the buttons through Refine_Button.
                if (af)
                {
                    CtrlBtn[1, 0].Set_Ena(false);
                    CtrlBtn[2, 0].Set_Ena(false);
                    recordMsg = myLanguage.Get_label(Language.Tag.StartLeak);
                }
                else
                {
                    Refine_Button();
                    recordMsg = myLanguage.Get_label(Language.Tag.StopLeak);
                }
                Recording_Text(recordMsg);
            }


            // Leak
            if (af)
            {
                // While leaking, the method stops here, so no mode stop or monitor event is
                // processed.
                return;
            }

            // "--" is again the no-message sentinel. In monitor mode, Event_Driven sets recordMsg
            // through its out parameter.
            recordMsg = "--";

            // コントロール　OFF
            if (mySatus.myControl == StatusManeger.Controller.NONE)
            {
                // 操作による変化
                myMonitor.Event_Driven(ctrl, myLanguage, mySatus, out recordMsg);
            }

            // シンクロコントロール
            else if(mySatus.myControl == StatusManeger.Controller.Cync)
            {
                // シンクロコントロールStopイベント
                if(myCync.Event_Stop(false,ctrl))
                {
                    // The device ending sync is recorded as a forced stop, and the display and
                    // buttons are updated right away.
                    myCyncForm.Hide();
                    string txt = myLanguage.Get_label(Language.Tag.CyncCtrlForcedStop);
                    Recording_Text(txt);
                    Refine_Button();
                }
            }

            else
            {
                // 温度コントロールが停止
                if (tmp && ((ctrl & 2) == 0))
                {
                    // 温度通常コントロール
                    if (!myInit.TempProgram.Equals("true"))
                    {
                        // The false argument marks a stop detected from the device. If temperature
                        // and vacuum stop in the same status, the vacuum message overwrites
                        // recordMsg, so only one is recorded.
                        if(myTempNor.Run_Stop(false, myUSB))
                        {
                            recordMsg = myLanguage.Get_label(Language.Tag.ForcedTempStop);
                            myTempNorForm.Hide();
                        }
                    }

                    else
                    {
                        if(myTempPrg.Event_Stop(false))
                        {
                            recordMsg = myLanguage.Get_label(Language.Tag.ForcedTempStop);
                            myTempPrgForm.Hide();
                        }
                    }
                }

                // 真空コントロール停止
                if (vcm && ((ctrl & 1) == 0))
                {
                    // 真空通常コントロール
                    if (!myInit.VcumProgram.Equals("true"))
                    {
                        if(myVcumNor.Run_Stop(false, myUSB))
                        {
                            recordMsg = myLanguage.Get_label(Language.Tag.ForcedVcumStop);
                            myVcumNorForm.Hide();
                        }
                    }

                    else
                    {
                        if(myVcumPrg.Event_Stop(false))
                        {
                            recordMsg = myLanguage.Get_label(Language.Tag.ForcedVcumStop);
                            myVcumPrgForm.Hide();
                        }
                    }
                }
            }

            if(!recordMsg.Equals("--"))
            {
                Recording_Text(recordMsg);
                Refine_Button();
            }
        }

        /// <summary>
        /// 応答： GSV1 yyyyy
        /// </summary>
        public void Rcv_GSV1(string msg)
        {
            // Ignored unless connected and the command queue is empty. The SV is shown and logged
            // only while temperature control is on; otherwise the box is blank and the log gets
            // "--".
            if (msg.Length < 6) return;
            if (!mySatus.Connect) return;
            if (myUSB.myFIFO.Cnt > 0) return;

            // 応答有り
            string Val = Lib.Get_Temp(Lib.Get_Temp(msg),"F1");

            // 制御有り
            myTexts[0, 1].Text = (mySatus.TempCtrl) ? Val : "";
            SV[0] = (mySatus.TempCtrl) ? Val : "--";
        }

        /// <summary>
        /// 応答：GSV2 yyy0/yyyy
        /// </summary>
        public void Rcv_GSV2(string msg)
        {
            if (msg.Length < 6) return;
            if (!mySatus.Connect) return;
            if (myUSB.myFIFO.Cnt > 0) return;

            // 応答有り
            string val = Lib.Get_Vcum(Lib.Get_SV2(msg), "F0");
            // The reply carries two values. The SV2 value goes to the box and the log; the second
            // is passed with it to Get_NowSV for whichever program or sync window is visible.
            string vas = Lib.Get_Vcum(Lib.Get_SVs(msg), "F0");

            // 制御有り
            myTexts[1, 1].Text = (mySatus.VcumCtrl) ? val : "";
            SV[1] = (mySatus.VcumCtrl) ? val : "--";

            // 真空プログラムコントロールModeSVs表示
            if (myVcumPrgForm.Visible)myVcumPrgForm.TbSVs.Text = myVcumPrg.Get_NowSV(val, vas);
            // シンクロコントロールModeSVs表示
            if (myCyncForm.Visible) myCyncForm.SVsBox.Text = myCync.Get_NowSV(val, vas);
        }

        /// <summary>
        /// 応答： GPV1 yyy0
        /// </summary>
        public void Rcv_GPV1(string msg)
        {
            // PV has no queue check. The box shows one decimal (F1) while the log keeps two (F2).
            if (msg.Length < 6) return;
            if (!mySatus.Connect) return;

            // 応答有り
            float val = Lib.Get_Temp(msg);
            myTexts[0, 0].Text = Lib.Get_Temp(val, "F1");
            PV[0] = Lib.Get_Temp(val, "F2");
        }

        /// <summary>
        /// 応答： GPV2 yyyy
        /// </summary>
        public void Rcv_GPV2(string msg)
        {
            // Vacuum PV is shown with no decimals (F0) and logged with one (F1).
            // BtnClick_myVcumNorForm's hold parses that integer text.
            if (msg.Length < 6) return;
            if (!mySatus.Connect) return;

            // 応答有り
            float val = Lib.Get_Vcum(msg);
            myTexts[1, 0].Text = Lib.Get_Vcum(val, "F0");
            PV[1] = Lib.Get_Vcum(val, "F1");
        }

        /// <summary>
        /// 応答： GOPT 1111
        /// </summary>
        public void Rcv_GOPT(string msg)
        {
            if (msg.Length < 6) return;

            // A "1" at position 5 keeps the current setting. Any other character forces two-stage
            // off if it is on, repeating Sv2chk_Click's off branch, because setting Checked in
            // code does not raise Click.
            if (msg.Substring(5, 1).Equals("1"))
            {
                return;
            }

            if (mySV2Chk.Checked)
            {
                mySV2Chk.Checked = false;
                myInit.Option = "false";
                myPcts[1, 1].Hide(); // SV2ライン非表示
                CtrlBtn[1, 0].Hiden(); // 開始/停止ボタン非表示
                CtrlBtn[1, 2].Hiden(); // 設定ボタン非表示
                CtrlBtn[2, 0].Hiden(); // 開始/停止ボタン非表示
                CtrlBtn[2, 2].Hiden(); // 設定ボタン非表示
                CyncGroup.Enabled = false;
            }

        }

        /// <summary>
        /// 応答 GVST :1111
        /// </summary>
        public void Rcv_GVST(string msg)
        {
            if (msg.Length < 6) return;
        }
    }
}
