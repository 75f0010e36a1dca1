/*
 * A Windows Forms dialog for temperature control settings, where a Mode combo box chooses between
 * one normal set value (SV) and a program of SV/time rows. The constructor builds two group boxes
 * and enables and tints pink only the one that matches the mode read from the init file's
 * TempProgram string. Edits go straight into the TempPrgCtrlParam and InitialFile objects passed
 * in, so the caller sees every change. The grid is built from the parameters by Init_View and
 * written back through Set_Param on Update, Save and Close. The handlers cast Owner to MainForm to
 * refresh its labels, so the form must be shown with a MainForm owner.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace EPMonForVOSv201
{
    //温度制御設定画面のクラス
    class SettingTempCtrlForm : Form
    {
        /// <summary>
        /// Program rows and loop count shared with the caller; the grid is built from it and
        /// written back into it.
        /// </summary>
        private TempPrgCtrlParam myParam;
        private InitialFile myInit;     //初期化ファイル
        private Language myLang;        //言語リソース
        private ComboBox myComb;
        /// <summary>
        /// Background colour of the group box for the mode in use; the inactive group uses
        /// SystemColors.Control.
        /// </summary>
        private static Color activeColor = System.Drawing.Color.Pink;
        /// <summary>
        /// Index 0 holds the Normal SV controls and index 1 the Program controls; the combo handler
        /// switches them as a pair.
        /// </summary>
        private GroupBox[] myGroupBoxes = new GroupBox[2];
        private Button BtnClose;
        private Label myLab1;
        private Label myLabSV;
        private TextBox myTbSV;
        private ButtonWrap BtnSV;
        private Label LabFile;
        private Label LabLoop;
        private Label TbFile;
        private TextBox TbLoop;
        /// <summary>
        /// True when the combo shows Program (index 1), false for Normal (index 0).
        /// </summary>
        private bool prgFlag;

        /// <summary>
        /// Index 0 is Load and index 1 is Save, following the label order in the constructor.
        /// </summary>
        private ButtonWrap[] BtnPrgram = new ButtonWrap[2];
        /// <summary>
        /// Indexes 0 to 3 are Insert, Delete, Clear and Update, following the label_2 order.
        /// </summary>
        private ButtonWrap[] BtnView = new ButtonWrap[4];

        public DataGridView myView;


        public SettingTempCtrlForm(TempPrgCtrlParam myParam, Language language, InitialFile myInit)
        {
            this.myParam = myParam;
            myLang = language;
            this.myInit = myInit;

            // Manual start position is needed for the Location below to take effect.
            StartPosition = FormStartPosition.Manual;
            Location = new Point(250, 20);
            Size = new Size(600, 710);
            FormBorderStyle = FormBorderStyle.FixedSingle;

            Text = myLang.Get_label(Language.Tag.SettingTemp);

            myLab1 = new Label(); myLab1.Size = new Size(50, 20);
            myLab1.Location = new Point(10, 12);
            myLab1.Font = new System.Drawing.Font("Arial", 11);
            myLab1.Text = "Mode:";
            Controls.Add(myLab1);

            myComb = new ComboBox(); myComb.Location = new Point(60, 8);
            myComb.Font = new System.Drawing.Font("Arial", 12, FontStyle.Bold);
            Controls.Add(myComb);
            myComb.Items.Clear();
            string[] text = { "Normal", "Program" };
            myComb.Items.Add(text[0]);
            myComb.Items.Add(text[1]);
            // Only the exact, case-sensitive string "true" selects Program mode; any other value,
            // such as "True" or an empty string, gives Normal.
            prgFlag = myInit.TempProgram.Equals("true");
            // The index is set before the handler is attached on the next line, so the handler
            // does not run during construction, when Owner, which it casts to MainForm, is not yet
            // assigned.
            myComb.SelectedIndex = (prgFlag ? 1 : 0);
            myComb.SelectedIndexChanged += new EventHandler(ComboBox_SelectedIndexChanged);
            // stat is the active state for the Normal group, the opposite of prgFlag.
            bool stat = !prgFlag;

            //通常SV
            myGroupBoxes[0] = new GroupBox(); myGroupBoxes[0].Size = new Size(300, 60);
            myGroupBoxes[0].Location = new Point(10, 50);
            myGroupBoxes[0].Font = new System.Drawing.Font("Arial", 12, FontStyle.Bold);
            myGroupBoxes[0].Text = "Normal";
            myGroupBoxes[0].BackColor = stat ? activeColor : SystemColors.Control;

            myLabSV = new Label(); myLabSV.Size = new Size(60, 20);
            myLabSV.Location = new Point(10, 24);
            myLabSV.Font = new System.Drawing.Font("Arial", 11);
            myLabSV.Text = "SV(℃):";
            myGroupBoxes[0].Controls.Add(myLabSV);

            myTbSV = new TextBox(); myTbSV.Size = new Size(80, 40);
            myTbSV.Location = new Point(70, 20);
            myTbSV.Font = new System.Drawing.Font("Arial", 12, FontStyle.Bold);
            myTbSV.TextAlign = HorizontalAlignment.Right;
            myTbSV.Text = myInit.TempSV.ToString();
            myTbSV.KeyPress += new KeyPressEventHandler(TextBox_KeyPress);
            myGroupBoxes[0].Controls.Add(myTbSV);

            string label_ = myLang.Get_label(Language.Tag.UpDate);
            // The mode flag is passed to the wrapper, and Btn_Clic checks the wrapper's Get_Ena
            // before acting, as well as relying on the group box's Enabled state.
            BtnSV = new ButtonWrap(new Button(), stat, false, label_, label_);
            BtnSV.myBtn.Size = new Size(80, 40);
            BtnSV.myBtn.Location = new Point(190, 14);
            BtnSV.myBtn.Font = new System.Drawing.Font("Arial", 12, FontStyle.Bold);
            BtnSV.myBtn.Text = myLang.Get_label(Language.Tag.UpDate);
            BtnSV.myBtn.Click += new System.EventHandler(this.Btn_Clic);
            myGroupBoxes[0].Controls.Add(BtnSV.myBtn);
            BtnSV.myBtn.Refresh();

            // Disabling the group box also disables every control inside it while Program mode is
            // selected.
            if (myComb.SelectedIndex != 0)
            {
                myGroupBoxes[0].Enabled = false;
            }

            Controls.Add(myGroupBoxes[0]);

            //プログラムグループボックス
            stat = prgFlag;
            myGroupBoxes[1] = new GroupBox(); myGroupBoxes[1].Size = new Size(550, 490);
            myGroupBoxes[1].Location = new Point(10, 120);
            myGroupBoxes[1].Font = new System.Drawing.Font("Arial", 12, FontStyle.Bold);
            myGroupBoxes[1].Text = "Program";
            myGroupBoxes[1].BackColor = stat ? activeColor : SystemColors.Control;

            LabFile = new Label(); LabFile.Size = new Size(70, 20);
            LabFile.Location = new Point(10, 24);
            LabFile.Font = new System.Drawing.Font("Arial", 11);
            LabFile.Text = myLang.Get_label(Language.Tag.FileName);
            myGroupBoxes[1].Controls.Add(LabFile);

            TbFile = new Label(); TbFile.Size = new Size(460, 40);
            TbFile.Location = new Point(80, 24);
            TbFile.Font = new System.Drawing.Font("Arial", 12);

            // The stored path is shown only if the file still exists; otherwise the label is
            // blank, but myInit.TempFile itself is left unchanged.
            string path = myInit.TempFile;

            if (Lib.Is_FileExits(path))
            {
                TbFile.Text = path;
            }
            else
            {
                TbFile.Text = "";
            }

            myGroupBoxes[1].Controls.Add(TbFile);

            string[] label = { myLang.Get_label(Language.Tag.Load), myLang.Get_label(Language.Tag.Save) };
            for (int i = 0; i < 2; i++)
            {
                BtnPrgram[i] = new ButtonWrap(new Button(), stat, false, label[i], label[i]);
                BtnPrgram[i].myBtn.Size = new Size(80, 40);
                // Places Load at x=100 and Save at x=240 inside the Program group.
                BtnPrgram[i].myBtn.Location = new Point(100 + i * 140, 60);
                BtnPrgram[i].myBtn.Font = new System.Drawing.Font("Arial", 12, FontStyle.Bold);
                BtnPrgram[i].myBtn.Click += new System.EventHandler(this.Btn_Clic);
                myGroupBoxes[1].Controls.Add(BtnPrgram[i].myBtn);
            }

            myView = new DataGridView(); myView.Size = new Size(400, 270);
            myView.Location = new Point(20, 120);
            myView.Font = new System.Drawing.Font("Arial", 11);
            // White cells mark the grid as editable in Program mode; in Normal mode they are grey.
            myView.DefaultCellStyle.BackColor = stat ? Color.White : SystemColors.Control;
            myView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            // The grid is filled here, after myParam and myLang are set at the top of the
            // constructor, since Init_View reads both.
            Init_View();
            myView.CellPainting += new DataGridViewCellPaintingEventHandler(DataGridView1_CellPainting);
            myGroupBoxes[1].Controls.Add(myView);

            LabLoop = new Label(); LabLoop.Size = new Size(60, 20);
            LabLoop.Location = new Point(35, 404);
            LabLoop.Font = new System.Drawing.Font("Arial", 11);
            LabLoop.Text = myLang.Get_label(Language.Tag.Loop);
            myGroupBoxes[1].Controls.Add(LabLoop);

            TbLoop = new TextBox();
            TbLoop.Size = new Size(80, 40);
            TbLoop.Location = new Point(105, 404);
            TbLoop.Font = new System.Drawing.Font("Arial", 11);
            // Shows the loop count held in the parameters; it is read back as text by Set_Param
            // and Save_File.
            TbLoop.Text = myParam.Get_LoopCnt().ToString();
            myGroupBoxes[1].Controls.Add(TbLoop);

            string[] label_2 = { myLang.Get_label(Language.Tag.Insert), myLang.Get_label(Language.Tag.Delete),
                myLang.Get_label(Language.Tag.Clear), myLang.Get_label(Language.Tag.UpDate)};
            for (int i = 0; i < 4; i++)
            {
                BtnView[i] = new ButtonWrap(new Button(), stat, false, label_2[i], label_2[i]);
                BtnView[i].myBtn.Size = new Size(80, 40);
                // Spaces the four grid buttons at x=70, 180, 290 and 400.
                BtnView[i].myBtn.Location = new Point(70 + i * 110, 440);
                BtnView[i].myBtn.Font = new System.Drawing.Font("Arial", 12, FontStyle.Bold);
                BtnView[i].myBtn.Click += new System.EventHandler(this.Btn_Clic);
                myGroupBoxes[1].Controls.Add(BtnView[i].myBtn);
            }

            if (myComb.SelectedIndex != 1)
            {
                myGroupBoxes[1].Enabled = false;
            }

            Controls.Add(myGroupBoxes[1]);

            BtnClose = new Button(); BtnClose.Size = new Size(80, 40);
            BtnClose.Location = new Point(200, 620);
            BtnClose.Font = new System.Drawing.Font("Arial", 12, FontStyle.Bold);
            BtnClose.Text = myLang.Get_label(Language.Tag.Close);
            BtnClose.Click += new EventHandler(this.Btn_Clic);
            Controls.Add(BtnClose);

            // Gives initial focus to the Mode label rather than to the combo box or the SV text
            // box.
            ActiveControl = myLab1;

        }

        //データグリッドビューの初期化
        public void Init_View()
        {
            // Clearing both columns and rows first lets this run again after Load or Clear without
            // leaving stale columns.
            myView.Columns.Clear();
            myView.Rows.Clear();
            myView.ColumnCount = 2;
            myView.Columns[0].HeaderText = myLang.Get_label(Language.Tag.SV_Temp);
            myView.Columns[1].HeaderText = myLang.Get_label(Language.Tag.Time_Min);
            // Each parameter line becomes one row of SV and time; for example, LineCnt 3 gives
            // three rows, then the priority column is added and filled in a second loop.
            int COUNT = myParam.LineCnt;
            for (int i = 0; i < COUNT; i++)
            {
                //パラメータから新規行の追加
                myView.Rows.Add(myParam.Get_SV(i), myParam.Get_Time(i));
            }

            // The priority column is added after the rows exist, so Cells[2] is available in the
            // loop below; its choices are "Temp" and "Time".
            var comboBoxColumn = new DataGridViewComboBoxColumn();
            comboBoxColumn.Items.Add("Temp");
            comboBoxColumn.Items.Add("Time");
            comboBoxColumn.Name = myLang.Get_label(Language.Tag.Pri);
            comboBoxColumn.FlatStyle = FlatStyle.Flat;
            myView.Columns.Add(comboBoxColumn);
            for (int i = 0; i < COUNT; i++)
            {
                myView.Rows[i].Cells[2].Value = myParam.Get_Pri(i);
            }
        }

        /// <summary>
        /// Overwrites cell values in place without adding or removing rows, so it relies on the
        /// grid already having at least LineCnt rows, as it does right after Set_Param has read
        /// from this grid.
        /// </summary>
        private void Update_View()
        {
            for (int i = 0; i < myParam.LineCnt; i++)
            {
                myView.Rows[i].Cells[0].Value = myParam.Get_SV(i);
                myView.Rows[i].Cells[1].Value = myParam.Get_Time(i);
                myView.Rows[i].Cells[2].Value = myParam.Get_Pri(i);
            }
            TbLoop.Text = myParam.Get_LoopCnt().ToString();
        }

        //コンボボックス制御の表示有効無効の制御
        private void ComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ((MainForm)Owner).myGroups[0].Text = myLang.Get_label(Language.Tag.TempCtrl);

            // Index 0 means Normal; any other index means Program.
            prgFlag = (myComb.SelectedIndex == 0 ? false : true);
            //初期化ファイルのモードを変更するため文字列に変換
            string tempProg = prgFlag ? "true" : "false";
            // The mode is written to the init object right away, so it is kept even if the dialog
            // is closed without pressing Update.
            myInit.TempProgram = tempProg;

            // stat drives the Normal group's colour and button, while prgFlag drives the Program
            // group's, so exactly one group is shown as active.
            bool stat;
            if (prgFlag == true)
            {
                ((MainForm)Owner).myGroups[0].Text += " :Program";
                stat = false;
                myGroupBoxes[0].Enabled = false;
                myGroupBoxes[1].Enabled = true;
                myInit.TempProgram = "true";
            }
            else
            {
                ((MainForm)Owner).myGroups[0].Text += " :Normal ( " + myInit.TempSV + " )";
                if (float.TryParse(myTbSV.Text, out float result))
                {
                    Console.WriteLine(result); // 数値に変換された結果を表示
                }
                else
                {
                    Console.WriteLine("数値に変換できません");
                }
                stat = true;
                myGroupBoxes[0].Enabled = true;
                myGroupBoxes[1].Enabled = false;
                myInit.TempProgram = "false";
            }

            // Recolours and re-enables the Normal SV button to match the new mode.
            myGroupBoxes[0].BackColor = stat ? activeColor : SystemColors.Control;
            BtnSV.Set_Stat(stat, false);

            myGroupBoxes[1].BackColor = prgFlag ? activeColor : SystemColors.Control;
            for (int i = 0; i < 2; i++)
            {
                BtnPrgram[i].Set_Stat(prgFlag, false);
            }

            // Switches the grid colour and all four grid buttons together with the Program group.
            myView.DefaultCellStyle.BackColor = prgFlag ? Color.White : SystemColors.Control;
            for (int i = 0; i < 4; i++)
            {
                BtnView[i].Set_Stat(prgFlag, false);
            }
            // In Program mode, Clear is active only when the stored program file exists, which
            // overrides the value set in the loop above.
            if (prgFlag)
            {
                BtnView[2].Set_Stat(Lib.Is_FileExits(myInit.TempFile), false);
            }

            // Focus goes back to the Mode label, as at construction.
            ActiveControl = myLab1;
        }


        //数字と小数点のみ入力を許可するテキストボックス
        private void TextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // 制御キー（Backspaceキーなど）の場合は処理を終了
            if (char.IsControl(e.KeyChar))
            {
                // Handled=false lets the key reach the text box; control keys such as Backspace
                // must pass through so the user can still edit.
                e.Handled = false;
                return;
            }

            // 数字の場合は処理を終了
            if (char.IsDigit(e.KeyChar))
            {
                // Digits 0 to 9 are always accepted.
                e.Handled = false;
                return;
            }

            // 小数点の場合は処理を終了（テキストボックス内に小数点が1つ以下の場合のみ許可）
            if (e.KeyChar == '.' && ((TextBox)sender).Text.IndexOf('.') < 0)
            {
                // A '.' is accepted only when the box has none yet; for example, typing '.' into
                // "12.5" is rejected.
                e.Handled = false;
                return;
            }

            // 上記の条件に当てはまらない場合は入力を無視
            e.Handled = true;
        }

        //DataGridViewにインデックスを追加する
        private void DataGridView1_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // A negative ColumnIndex is the row header, and RowIndex >= 0 skips the column header
            // row, so only row headers get numbers.
            if (e.ColumnIndex < 0 && e.RowIndex >= 0)
            {
                try
                {
                    // Paints the default header background first, so the number is drawn on top of
                    // it.
                    e.Paint(e.ClipBounds, DataGridViewPaintParts.All);

                    // The text area is shrunk by 2 pixels on each side so the number does not
                    // touch the border.
                    var indexRect = e.CellBounds;
                    indexRect.Inflate(-2, -2);

                    // Row numbers start at 1, so row index 0 shows "1", right-aligned and
                    // vertically centred.
                    TextRenderer.DrawText(
                                    e.Graphics,
                                    (e.RowIndex + 1).ToString(),
                                    e.CellStyle.Font,
                                    indexRect,
                                    e.CellStyle.ForeColor,
                                    TextFormatFlags.Right | TextFormatFlags.VerticalCenter);

                    // Marks the cell as painted so the grid does not draw the default header over
                    // the number.
                    e.Handled = true;

                }
                catch (Exception e1)
                {
                    MessageBox.Show(e1.Message);
                }
            }
        }

        /// <summary>
        /// Shared click handler that matches sender against each known button by reference; each
        /// action runs only if that button's wrapper reports Get_Ena.
        /// </summary>
        private void Btn_Clic(System.Object sender, System.EventArgs e)
        {

            if (sender.Equals(BtnSV.myBtn))
            {
                if (BtnSV.Get_Ena())
                {
                    Update_NomalSV();
                }
                return;
            }

            if (sender.Equals(BtnPrgram[0].myBtn))
            {
                if (BtnPrgram[0].Get_Ena())
                {
                    Load_Program();
                }
                return;
            }
            if (sender.Equals(BtnPrgram[1].myBtn))
            {
                if (BtnPrgram[1].Get_Ena())
                {
                    Save_Program();
                }
                return;
            }

            if (sender.Equals(BtnView[0].myBtn))
            {
                if (BtnView[0].Get_Ena() && myView.CurrentCell != null)
                {
                    // Inserts one empty row above the row of the current cell; the parameters
                    // change only later, through Update, Save or Close.
                    myView.Rows.Insert(myView.CurrentCell.RowIndex, 1);
                }
                return;
            }
            if (sender.Equals(BtnView[1].myBtn))
            {
                if (BtnView[1].Get_Ena())
                {
                    try
                    {
                        // Removes every selected row; any exception from the grid is shown in a
                        // message box instead of being raised.
                        foreach (DataGridViewRow row in myView.SelectedRows)
                        {
                            myView.Rows.Remove(row);
                        }
                    }
                    catch (Exception e1)
                    {
                        MessageBox.Show(e1.Message);
                    }
                }
                return;
            }
            if (sender.Equals(BtnView[2].myBtn))
            {
                if (BtnView[2].Get_Ena())
                {
                    // Clear sets the line count to zero and rebuilds the grid, leaving only the
                    // column headers and no data rows.
                    myParam.LineCnt = 0;
                    Init_View();
                }
            }
            if (sender.Equals(BtnView[3].myBtn))
            {
                if (BtnView[3].Get_Ena())
                {
                    // Update copies the grid and loop text into the parameters, then refreshes the
                    // grid from them so it shows the values as stored.
                    myParam.Set_Param(myView, TbLoop.Text);
                    Update_View();
                }
                return;
            }

            if (sender.Equals(BtnClose))
            {
                // Close always writes the grid into the parameters, whatever the mode or button
                // state, before closing.
                myParam.Set_Param(myView, TbLoop.Text);
                Close();
            }
        }

        private void Update_NomalSV()
        {
            // The result, either new text built with the "F1" format argument or the "--" marker,
            // becomes both the text box value and the init file's TempSV.
            string tempNext = Lib.Update_SV(myTbSV.Text, "F1");
            if (!tempNext.Equals("--"))
            {
                myTbSV.Text = tempNext;
                myInit.TempSV = tempNext;
            }
            else
            {
                myTbSV.Text = "--";
                myInit.TempSV = "--";
            }
            ((MainForm)Owner).myGroups[0].Text = ((MainForm)Owner).Get_LabelTempCtrl();

        }

        //プログラムファイルのロード
        //初期化ファイルを書き換える
        private void Load_Program()
        {
            //インスタンスを生成する
            OpenFileDialog fileDialog = new OpenFileDialog();
            //はじめのファイル名を指定する
            //はじめに「ファイル名」で表示される文字列を指定する
            fileDialog.FileName = myInit.TempFile;
            //はじめに表示されるフォルダを指定する
            //指定しない（空の文字列）の時は、現在のディレクトリが表示される
            fileDialog.InitialDirectory = @"C:\";
            //[ファイルの種類]に表示される選択肢を指定する
            //指定しないとすべてのファイルが表示される
            fileDialog.Filter = "CSV File(*.csv)|*.csv|All File(*.*)|*.*";
            //[ファイルの種類]ではじめに
            //選択されるものを指定する
            fileDialog.FilterIndex = 0;

            //タイトルを設定する
            fileDialog.Title = myLang.Get_label(Language.Tag.SelectLoadFile);

            //ダイアログボックスを閉じる前に現在のディレクトリを復元するようにする
            fileDialog.RestoreDirectory = true;

            //存在しないファイルの名前が指定されたとき警告を表示する
            fileDialog.CheckFileExists = true;

            //存在しないパスが指定されたとき警告を表示する
            fileDialog.CheckPathExists = true;

            //ダイアログを表示する
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                // Runs only when the user confirms; on Cancel the path, parameters and grid stay
                // as they were.
                Console.WriteLine(fileDialog.FileName);
                TbFile.Text = fileDialog.FileName;
                // Stores the chosen path in the init object, so it is shown again the next time
                // this form opens.
                myInit.TempFile = fileDialog.FileName;   //初期化ファイル変更
                // The file is read into the parameters before the loop count and grid are
                // refreshed, because both are rebuilt from what it loads.
                myParam.Read_File(fileDialog.FileName);
                TbLoop.Text = myParam.Get_LoopCnt().ToString();
                // Init_View rebuilds all rows, since the loaded file can have a different line
                // count.
                Init_View();
                ((MainForm)Owner).CtrlBtn[0, 2].myBtn.Text = myLang.Get_label(Language.Tag.Setting) + ":" + myParam.Get_SV(0);
            }
            // Releases the dialog whether or not a file was chosen.
            fileDialog.Dispose();

        }

        /// <summary>
        /// Writes the current grid and loop count to a CSV file chosen by the user, and remembers
        /// its path in the init object.
        /// </summary>
        private void Save_Program()
        {
            //インスタンスを生成する
            SaveFileDialog fileDialog = new SaveFileDialog();
            //はじめのファイル名を指定する
            //はじめに「ファイル名」で表示される文字列を指定す
            fileDialog.FileName = myInit.TempFile;
            //はじめに表示されるフォルダを指定する
            //指定しない場合（空の文字列の時）は現在のディレクトリが表示される
            fileDialog.InitialDirectory = @"C:\";
            //[ファイルの種類]に表示される選択肢を指定する
            //指定しないとすべてのファイルが表示される
            fileDialog.Filter = "CSV File(*.csv)|*.csv|All File(*.*)|*.*";
            //[ファイルの種類]ではじめに選択されるものを指定する
            fileDialog.FilterIndex = 0;

            //タイトルを設定します
            fileDialog.Title = myLang.Get_label(Language.Tag.SelectSaveFile);

            //ダイアログを表示する
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                Console.WriteLine(fileDialog.FileName);
                TbFile.Text = fileDialog.FileName;
                myInit.TempFile = fileDialog.FileName;   //初期化ファイル変更
                // The grid is saved as currently edited, then also applied to the parameters and
                // redisplayed, so saving has the same effect as pressing Update.
                myParam.Save_File(fileDialog.FileName, myView, TbLoop.Text);
                myParam.Set_Param(myView, TbLoop.Text);
                Update_View();
            }
            // Releases the dialog whether or not a file was saved.
            fileDialog.Dispose();

        }

    }
}
