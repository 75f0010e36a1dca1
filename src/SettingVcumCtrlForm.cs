/*
 * Provides the vacuum control settings window, where a combo box chooses between a manual set
 * value and a program of steps edited in a grid. Every button routes to Btn_Clic, which picks the
 * action by comparing the sender with the stored button fields. Grid edits stay in myView until
 * Set_Param copies them into myParam, which happens on the grid Update button, on Save and on
 * Close; Init_View then rebuilds the grid from myParam. Mode, set value and file name go straight
 * into myInit, and the owner's vacuum group label is refreshed, so Owner must be a MainForm.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EPMonForVOSv201
{
    //真空制御設定画面のクラス
    class SettingVcumCtrlForm : Form
    {
        private VcumPrgCtrlParam myParam;
        private InitialFile myInit;     //初期化ファイル
        private Language myLang;        //言語リソース
        private ComboBox myComb;
        private static Color activeColor = Color.Pink;
        private GroupBox[] myGroupBoxes = new GroupBox[2];
        private TextBox myTbSV;
        private Label TbFile;
        private Button BtnSV;
        private Button BtnClose;
        /// <summary>
        /// Load and Save buttons of the program group, in that order.
        /// </summary>
        private Button[] BtnPrgram = new Button[2];
        /// <summary>
        /// Insert, Delete, Clear and Update buttons, in the order of the tags array in the
        /// constructor.
        /// </summary>
        private Button[] BtnView = new Button[4];

        public DataGridView myView;

        public SettingVcumCtrlForm(VcumPrgCtrlParam myParam, Language language, InitialFile myInit)
        {
            this.myParam = myParam;
            myLang = language;
            this.myInit = myInit;

            StartPosition = FormStartPosition.Manual;
            Location = new Point(250, 20);
            Size = new Size(600, 680);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Text = myLang.Get_label(Language.Tag.SettingVcum);

            Label myLab = new Label();
            myLab.Size = new Size(50, 20);
            myLab.Location = new Point(10, 12);
            myLab.Font = new Font("Arial", 11);
            myLab.Text = "Mode:";
            Controls.Add(myLab);

            myComb = new ComboBox();
            myComb.Location = new Point(60, 8);
            myComb.Font = new Font("Arial", 12, FontStyle.Bold);
            myComb.Items.Add("Manual");
            myComb.Items.Add("Program");
            // Only the exact string "true" selects Program; any other stored value, including
            // "True", starts in Manual.
            myComb.SelectedIndex = myInit.VcumProgram.Equals("true") ? 1 : 0;
            // The handler is attached after the initial selection so it does not run here, where
            // it would write back to myInit and cast an Owner that is not yet set.
            myComb.SelectedIndexChanged += new EventHandler(ComboBox_SelectedIndexChanged);
            Controls.Add(myComb);

            //手動SV
            myGroupBoxes[0] = new GroupBox();
            myGroupBoxes[0].Size = new Size(300, 60);
            myGroupBoxes[0].Location = new Point(10, 50);
            myGroupBoxes[0].Font = new Font("Arial", 12, FontStyle.Bold);
            myGroupBoxes[0].Text = "Manual";
            Controls.Add(myGroupBoxes[0]);

            Label myLabSV = new Label();
            myLabSV.Size = new Size(70, 20);
            myLabSV.Location = new Point(10, 24);
            myLabSV.Font = new Font("Arial", 11);
            myLabSV.Text = "SV(hPa):";
            myGroupBoxes[0].Controls.Add(myLabSV);

            myTbSV = new TextBox();
            myTbSV.Size = new Size(80, 40);
            myTbSV.Location = new Point(85, 20);
            myTbSV.TextAlign = HorizontalAlignment.Right;
            myTbSV.Text = myInit.VcumSV;
            myTbSV.KeyPress += new KeyPressEventHandler(TextBox_KeyPress);
            myGroupBoxes[0].Controls.Add(myTbSV);

            BtnSV = Add_Button(myGroupBoxes[0], Language.Tag.UpDate, new Point(190, 14));

            //プログラム
            myGroupBoxes[1] = new GroupBox();
            myGroupBoxes[1].Size = new Size(550, 450);
            myGroupBoxes[1].Location = new Point(10, 120);
            myGroupBoxes[1].Font = new Font("Arial", 12, FontStyle.Bold);
            myGroupBoxes[1].Text = "Program";
            Controls.Add(myGroupBoxes[1]);

            Label LabFile = new Label();
            LabFile.Size = new Size(70, 20);
            LabFile.Location = new Point(10, 24);
            LabFile.Font = new Font("Arial", 11);
            LabFile.Text = myLang.Get_label(Language.Tag.FileName);
            myGroupBoxes[1].Controls.Add(LabFile);

            TbFile = new Label();
            TbFile.Size = new Size(460, 40);
            TbFile.Location = new Point(80, 24);
            TbFile.Font = new Font("Arial", 12);
            // The stored file name is shown only when Lib.Is_FileExits accepts it, yet
            // myInit.VcumFile keeps the name and both dialogs still open on it.
            TbFile.Text = Lib.Is_FileExits(myInit.VcumFile) ? myInit.VcumFile : "";
            myGroupBoxes[1].Controls.Add(TbFile);

            BtnPrgram[0] = Add_Button(myGroupBoxes[1], Language.Tag.Load, new Point(100, 60));
            BtnPrgram[1] = Add_Button(myGroupBoxes[1], Language.Tag.Save, new Point(240, 60));

            myView = new DataGridView();
            myView.Size = new Size(500, 270);
            myView.Location = new Point(20, 110);
            myView.Font = new Font("Arial", 11);
            myView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            myGroupBoxes[1].Controls.Add(myView);
            Init_View();

            Language.Tag[] tags = { Language.Tag.Insert, Language.Tag.Delete, Language.Tag.Clear, Language.Tag.UpDate };
            for (int i = 0; i < 4; i++)
            {
                // Buttons sit 110 pixels apart from x = 70, giving 70, 180, 290 and 400.
                BtnView[i] = Add_Button(myGroupBoxes[1], tags[i], new Point(70 + i * 110, 395));
            }

            BtnClose = Add_Button(this, Language.Tag.Close, new Point(250, 585));

            // This call is needed because the change handler did not fire for the initial
            // selection.
            Set_Mode();
        }

        /// <summary>
        /// Callers must keep the returned button in a field, because Btn_Clic recognises buttons
        /// only by comparing them with those fields.
        /// </summary>
        private Button Add_Button(Control parent, Language.Tag tag, Point pos)
        {
            Button btn = new Button();
            btn.Size = new Size(80, 40);
            btn.Location = pos;
            btn.Font = new Font("Arial", 12, FontStyle.Bold);
            btn.Text = myLang.Get_label(tag);
            btn.Click += new EventHandler(Btn_Clic);
            parent.Controls.Add(btn);
            return btn;
        }

        //データグリッドビューの初期化
        public void Init_View()
        {
            // Rebuilding discards any cell edits not yet copied back by Set_Param; with LineCnt at
            // zero the grid has no data rows.
            myView.Columns.Clear();
            myView.Rows.Clear();
            myView.ColumnCount = 3;
            myView.Columns[0].HeaderText = myLang.Get_label(Language.Tag.EnabledTemp);
            myView.Columns[1].HeaderText = myLang.Get_label(Language.Tag.SV_Vcum);
            myView.Columns[2].HeaderText = myLang.Get_label(Language.Tag.Time_Min);
            for (int i = 0; i < myParam.LineCnt; i++)
            {
                myView.Rows.Add(myParam.Get_Temp(i), myParam.Get_SV(i), myParam.Get_Time(i));
            }
        }

        //モードによる表示の有効無効
        private void Set_Mode()
        {
            // Exactly one group box is enabled and shown in activeColor at a time; index 1 is
            // Program.
            bool prgFlag = myComb.SelectedIndex == 1;
            myGroupBoxes[0].Enabled = !prgFlag;
            myGroupBoxes[1].Enabled = prgFlag;
            myGroupBoxes[0].BackColor = prgFlag ? SystemColors.Control : activeColor;
            myGroupBoxes[1].BackColor = prgFlag ? activeColor : SystemColors.Control;
        }

        private void ComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The mode is stored as the text "true" or "false", the form the constructor reads
            // back.
            myInit.VcumProgram = (myComb.SelectedIndex == 1) ? "true" : "false";
            Set_Mode();
            ((MainForm)Owner).myGroups[1].Text = ((MainForm)Owner).Get_LabelVcumCtrl();
        }

        //数字のみ入力を許可するテキストボックス
        private void TextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // A handled key is dropped, so only digits and control keys such as Backspace pass; a
            // decimal point or minus sign is rejected.
            e.Handled = !char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar);
        }

        private void Btn_Clic(object sender, EventArgs e)
        {
            if (sender.Equals(BtnSV))
            {
                // The text returned by Lib.Update_SV replaces the typed text before it is stored,
                // so myInit matches the box.
                myTbSV.Text = Lib.Update_SV(myTbSV.Text);
                myInit.VcumSV = myTbSV.Text;
                ((MainForm)Owner).myGroups[1].Text = ((MainForm)Owner).Get_LabelVcumCtrl();
            }
            else if (sender.Equals(BtnPrgram[0]))
            {
                Load_Program();
            }
            else if (sender.Equals(BtnPrgram[1]))
            {
                Save_Program();
            }
            else if (sender.Equals(BtnView[0]))
            {
                // Inserts an empty row above the current one; with no current cell nothing
                // happens.
                if (myView.CurrentCell != null) myView.Rows.Insert(myView.CurrentCell.RowIndex, 1);
            }
            else if (sender.Equals(BtnView[1]))
            {
                foreach (DataGridViewRow row in myView.SelectedRows)
                {
                    // DataGridView cannot remove its new-row placeholder, so that row is skipped
                    // when selected.
                    if (!row.IsNewRow) myView.Rows.Remove(row);
                }
            }
            else if (sender.Equals(BtnView[2]))
            {
                // With LineCnt at zero Init_View adds no rows, which empties the grid.
                myParam.LineCnt = 0;
                Init_View();
            }
            else if (sender.Equals(BtnView[3]))
            {
                // The grid is copied in first and redrawn second, so it shows the values as
                // myParam holds them.
                myParam.Set_Param(myView);
                Init_View();
            }
            else if (sender.Equals(BtnClose))
            {
                // Only this button commits the grid before closing; closing the window another way
                // leaves myParam unchanged.
                myParam.Set_Param(myView);
                Close();
            }
        }

        //プログラムファイルのロード
        private void Load_Program()
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.FileName = myInit.VcumFile;
            fileDialog.Filter = "CSV File(*.csv)|*.csv|All File(*.*)|*.*";
            fileDialog.Title = myLang.Get_label(Language.Tag.SelectLoadFile);
            // Only an existing file can be confirmed; on cancel the label, settings and grid stay
            // unchanged.
            fileDialog.CheckFileExists = true;
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                TbFile.Text = fileDialog.FileName;
                myInit.VcumFile = fileDialog.FileName;
                // Reading into myParam and then rebuilding replaces any unsaved grid edits.
                myParam.Read_File(fileDialog.FileName);
                Init_View();
            }
            fileDialog.Dispose();
        }

        //プログラムファイルの保存
        private void Save_Program()
        {
            SaveFileDialog fileDialog = new SaveFileDialog();
            fileDialog.FileName = myInit.VcumFile;
            fileDialog.Filter = "CSV File(*.csv)|*.csv|All File(*.*)|*.*";
            fileDialog.Title = myLang.Get_label(Language.Tag.SelectSaveFile);
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                TbFile.Text = fileDialog.FileName;
                myInit.VcumFile = fileDialog.FileName;
                // The file is written from the grid as shown, then the grid is copied into myParam
                // and redrawn, so file, myParam and display agree.
                myParam.Save_File(fileDialog.FileName, myView);
                myParam.Set_Param(myView);
                Init_View();
            }
            fileDialog.Dispose();
        }
    }
}
