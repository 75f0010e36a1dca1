/*
 * Holds a step sequence and shows it in a dialog. CyncCtrlParam reads a Shift_JIS text file whose
 * lines are "SV1,SV2,Time,Pri" into four parallel string arrays and serves them by step index,
 * with "--" fallbacks. It can also rebuild the arrays from a DataGridView or write that grid back
 * to a file. CyncCtrlForm fills its read-only grid from a CyncCtrlParam and lays out three status
 * boxes and three buttons below the grid; that layout depends on LineCnt and is recomputed on
 * every Paint.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace EPMonForVOSv201
{
    /// <summary>
    /// 統合モニタ用
    /// シーケンス制御パラメータ設定
    ///    2021/10/01  Rev.2.03
    /// </summary>
    class CyncCtrlParam
    {
        /// <summary>
        /// Kept so Read_File can clear CyncFile when the file is missing, and so Save_File can
        /// choose an encoding by whether that file exists.
        /// </summary>
        public InitialFile myInit;
        /// <summary>
        /// Parallel arrays indexed by step: temperature setpoint, flow setpoint, time and priority
        /// token.
        /// </summary>
        private string[] SV1;
        private string[] SV2;
        private string[] Time;
        private string[] Pri;

        /// <summary>
        /// Number of complete lines read, or rows taken from the grid; the dialog and the step
        /// logic loop up to this count.
        /// </summary>
        public int LineCnt;
        public int StepCnt;

        public int myStep;

        public CyncCtrlParam(InitialFile iniFile)
        {
            myInit = iniFile;
            // Loading happens in the constructor, so the arrays are filled before any Get_ call.
            Read_File(myInit.CyncFile);
            myStep = 0;
        }

        public void Read_File(string file_name)
        {
            StepCnt = 0;
            string buff = string.Empty;
            List<string> l_SV1 = new List<string>();
            List<string> l_SV2 = new List<string>();
            List<string> l_T = new List<string>();
            List<string> l_P = new List<string>();

            if (Lib.Is_FileExits(file_name))
            {

                // Each line is cut at its first three commas, and the fourth field is everything
                // after the third comma. Example "25.0,500,30,Temp": p0=4, p1=8 and p2=11 give
                // "25.0", "500" (length 8-4-1=3), "30" and "Temp".
                StreamReader sr = new StreamReader(file_name, Encoding.GetEncoding("shift_jis"));
                LineCnt = 0;
                while (sr.EndOfStream == false)
                {
                    buff = sr.ReadLine();
                    string sub;
                    int p0 = buff.IndexOf(",");   // 第１ 項
                    // A line without any comma, such as a blank line, ends reading, and the lines
                    // after it are ignored.
                    if (p0 == -1) break;
                    sub = Lib.Update_SV(buff.Substring(0, p0), "F1");
                    l_SV1.Add(sub);

                    int p1 = buff.IndexOf(",", p0 + 1);
                    // A line with too few fields gets "--" for each missing field and ends
                    // reading. LineCnt is not incremented for that line, so the arrays then hold
                    // one more entry than LineCnt.
                    if (p1 == -1)
                    {	// 第２項
                        l_SV2.Add("--");
                        l_T.Add("--");
                        l_P.Add("--");
                        break;
                    }
                    int len = p1 - p0 - 1;
                    sub = Lib.Convert_ValString(buff.Substring(p0 + 1, len));
                    l_SV2.Add(sub);

                    int p2 = buff.IndexOf(",", p1 + 1);
                    if (p2 == -1)
                    {	// 第３項
                        l_T.Add("--");
                        l_P.Add("--");
                        break;
                    }
                    len = p2 - p1 - 1;
                    sub = Lib.Convert_ValString(buff.Substring(p1 + 1, len));
                    l_T.Add(sub);

                    sub = buff.Substring(p2 + 1);	// 第４項
                    l_P.Add(sub);
                    // Counted only after all four fields have been stored.
                    LineCnt++;
                }

                SV1 = l_SV1.ToArray();
                SV2 = l_SV2.ToArray();
                Time = l_T.ToArray();
                Pri = l_P.ToArray();

                sr.Close();
            }
            else
            {
                // With no file there is one placeholder step of "--" values, and the configured
                // file name is cleared so later existence checks on it fail.
                LineCnt = 1;
                SV1 = new string[] { "--" }; SV2 = new string[] { "--" }; Time = new string[] { "--" }; Pri = new string[] { "--" };
                myInit.CyncFile = "";
            }
            // StepCnt starts out equal to the number of steps loaded.
            StepCnt = LineCnt;
        }

        public void Save_File(string file_name, DataGridView view)
        {
            Encoding sjisEnc = Encoding.GetEncoding("shift_jis");
            StreamWriter sw;
            // The existence check is on myInit.CyncFile, not on file_name. If the configured file
            // exists, the output is written as Shift_JIS; otherwise File.CreateText writes UTF-8.
            if (Lib.Is_FileExits(myInit.CyncFile))
            {
                try
                {
                    sw = new StreamWriter(file_name, false, sjisEnc);
                }
                catch (Exception e)
                {
                    // An open failure is reported in a message box and nothing is written.
                    MessageBox.Show(e.Message);
                    return;
                }
            }
            else
            {
                try
                {
                    sw = File.CreateText(file_name);
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                    return;
                }
            }

            int rowCount = view.Rows.Count;
            // The grid's last row is left out, which suits a grid whose final row is the empty
            // new-row entry.
            int lineCnt = rowCount - 1;
            for (int i = 0; i < lineCnt; i++)
            {
                // Each row is written as four comma-separated fields in the order Read_File
                // parses, with the fallbacks "--", "--", "0" and "Temp".
                string buff = Lib.Value_to_String(view.Rows[i].Cells[0].Value, "F1", "--") + ",";
                buff += Lib.Value_to_String(view.Rows[i].Cells[1].Value, "F0", "--") + ",";
                buff += Lib.Value_to_String(view.Rows[i].Cells[2].Value, "F0", "0") + ",";
                buff += Lib.Value_to_String(view.Rows[i].Cells[3].Value, "Temp");
                sw.WriteLine(buff);
            }

            sw.Close();
        }

        public string Get_SV1(int index)
        {
            int cnt = SV1.Length;
            // Only indexes at or past the end are caught; they return "--", the same marker a
            // missing field gets when the file is read.
            if (index >= cnt)
            {
                return "--";	// error
            }
            else
            {
                return SV1[index];
            }
        }

        public string Get_SV2(int index)
        {
            int cnt = SV2.Length;
            if (index >= cnt)
            {
                return "--";    // error
            }
            else
            {
                return SV2[index];
            }
        }

        public string Get_Time(int index)
        {
            int cnt = Time.Length;
            if (index >= cnt)
            {
                return "--";	// error
            }
            else
            {
                return Time[index];
            }
        }

        public string Get_Pri(int index)
        {
            string buff;
            int cnt = Pri.Length;
            if (index >= cnt)
            {
                buff = "Temp";   // error
            }
            else
            {
                buff = Pri[index];
                // The comparison is case-sensitive, so anything other than exactly "Temp", "Vcum"
                // or "Temp&Vcum", including "temp", becomes "Temp". An out-of-range index also
                // gives "Temp".
                if (buff.Equals("Temp") == false &&
                    buff.Equals("Vcum") == false &&
                    buff.Equals("Temp&Vcum") == false)
                {
                    buff = "Temp";
                }
            }
            return buff;
        }

        public void Set_Param(DataGridView view)
        {
            int rowCount = view.Rows.Count;
            int lineCnt = rowCount - 1;

            // Replaces all four arrays with new ones sized to the grid rows minus the last, so the
            // previous sequence is dropped entirely.
            SV1 = new string[lineCnt];
            SV2 = new string[lineCnt];
            Time = new string[lineCnt];
            Pri = new string[lineCnt];

            LineCnt = 0;
            for (int i = 0; i < lineCnt; i++)
            {
                // Each cell is passed with its allowed range and format: SV1 from 10 to 240 with
                // one decimal, SV2 from 0 to 1000 and Time from 0 to 999 as integers.
                SV1[i] = Lib.Value_to_String(view.Rows[i].Cells[0].Value,
                    10.0f, 240.0f, "F1", "--");
                SV2[i] = Lib.Value_to_String(view.Rows[i].Cells[1].Value,
                    0.0f, 1000.0f, "F0", "--");
                Time[i] = Lib.Value_to_String(view.Rows[i].Cells[2].Value,
                    0.0f, 999.0f, "F0", "0");
                Pri[i] = Lib.Value_to_String(view.Rows[i].Cells[3].Value,
                    "Temp");
                // LineCnt ends equal to the number of rows copied; StepCnt is left as it was.
                LineCnt++;
            }
        }
    }


    /// <summary>
    /// 統合モニタ用
    /// シーケンス制御実行ダイアログ
    ///    2021/10/01  Rev.2.03
    /// </summary>
    class CyncCtrlForm : Form
    {
        /// <summary>
        /// Public so the sequence logic can move the selected row and the current cell as steps
        /// advance.
        /// </summary>
        public DataGridView myView;
        /// <summary>
        /// InfoBox shows the step number, SVsBox a setpoint text and CounterBox the remaining or
        /// counted time.
        /// </summary>
        public TextBox InfoBox;
        public TextBox SVsBox;
        public TextBox CounterBox;
        public ButtonWrap BtnStop;
        public ButtonWrap BtnPause;
        private ButtonWrap BtnClosed;

        private CyncCtrlParam myCync;
        private Language myLang;

        public CyncCtrlForm(CyncCtrlParam myCync, Language myLang)
        {
            this.myCync = myCync;
            this.myLang = myLang;

            Location = new System.Drawing.Point(150, 100);
            // The height grows by 20 px per step; the grid and the controls below it are then
            // placed from the grid height v_hh.
            Set_Size(myCync.LineCnt);

            FormBorderStyle = FormBorderStyle.FixedSingle;
            Text = myLang.Get_label(Language.Tag.CyncControl);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;

            // コントロールを追加。
            myView = new DataGridView();
            // Must run before InfoBox and the buttons are created, because their positions are
            // offsets from the returned grid height.
            int v_hh = Set_Pos_DataGridView(myCync, myLang);
            myView.Font = new System.Drawing.Font("Arial", 11f);
            myView.RowTemplate.Height = 20;
            myView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            myView.ReadOnly = true;
            // Draws 1-based step numbers in the row headers.
            myView.CellPainting += new DataGridViewCellPaintingEventHandler(DataGridView1_CellPainting);
            this.Controls.Add(myView);
            // Columns and rows are filled from myCync right after the grid is added.
            Init_View();

            InfoBox = new TextBox();
            SetPos_InfoBox(v_hh);
            InfoBox.Font = new System.Drawing.Font("Arial", 11f);
            InfoBox.BackColor = System.Drawing.Color.White;
            InfoBox.ReadOnly = true;
            InfoBox.TextAlign = HorizontalAlignment.Center;
            InfoBox.Text = "";
            this.Controls.Add(InfoBox);

            SVsBox = new TextBox();
            SetPos_SVsBox(v_hh);
            SVsBox.Font = new System.Drawing.Font("Arial", 11f);
            SVsBox.BackColor = System.Drawing.Color.White;
            SVsBox.ReadOnly = true;
            SVsBox.TextAlign = HorizontalAlignment.Center;
            SVsBox.Text = "";
            this.Controls.Add(SVsBox);

            CounterBox = new TextBox();
            SetPos_CounterBox(v_hh);
            CounterBox.Font = new System.Drawing.Font("Arial", 11f);
            CounterBox.BackColor = System.Drawing.Color.White;
            CounterBox.ReadOnly = true;
            CounterBox.TextAlign = HorizontalAlignment.Right;
            CounterBox.Text = "";
            this.Controls.Add(CounterBox);

            // Rev.2.01
            BtnStop = new ButtonWrap(new Button(), true, false, "XXX", myLang.Get_label(Language.Tag.Stop));
            // Stop and Pause get no Click handler in this class. Pause shows its restart caption
            // when switched on and its pause caption when off.
            BtnStop.myBtn.Size = new System.Drawing.Size(120, 30);
            BtnStop.myBtn.Location = new System.Drawing.Point(20, v_hh + 50);
            BtnStop.myBtn.Font = new System.Drawing.Font(myLang.Get_font(), 9F, System.Drawing.FontStyle.Bold);
            this.Controls.Add(BtnStop.myBtn);

            BtnPause = new ButtonWrap(new Button(), true, false, myLang.Get_label(Language.Tag.CountRestart), myLang.Get_label(Language.Tag.CountPause));
            BtnPause.myBtn.Size = new System.Drawing.Size(120, 30);
            BtnPause.myBtn.Location = new System.Drawing.Point(160, v_hh + 50);
            BtnPause.myBtn.Font = new System.Drawing.Font(myLang.Get_font(), 9F, System.Drawing.FontStyle.Bold);
            this.Controls.Add(BtnPause.myBtn);

            BtnClosed = new ButtonWrap(new Button(), true, false, "XXX", myLang.Get_label(Language.Tag.Closed));
            BtnClosed.myBtn.Size = new System.Drawing.Size(120, 30);
            BtnClosed.myBtn.Location = new System.Drawing.Point(300, v_hh + 50);
            BtnClosed.myBtn.Font = new System.Drawing.Font(myLang.Get_font(), 9F, System.Drawing.FontStyle.Bold);
            // Closing only hides the dialog, so the same instance and its grid can be shown again.
            BtnClosed.myBtn.Click += new EventHandler(this.Btn_Click);
            this.Controls.Add(BtnClosed.myBtn);

            // The initial counter text is the first step's time converted by Lib.Get_MinToSec and
            // formatted as hh:mm:ss.
            int mySec = Lib.Get_MinToSec(myCync.Get_Time(myCync.myStep));
            CounterBox.Text = Lib.Sec_to_hhmmss(mySec);

            // Layout is recomputed on each Paint, so a changed LineCnt resizes the dialog and
            // moves the controls.
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.UpDate_Form);
        }

        private void Btn_Click(object sender, EventArgs e)
        {
            Hide();
        }

        private void UpDate_Form(object sender, PaintEventArgs e)
        {
            Set_Size(myCync.LineCnt);
            int v_hh = Set_Pos_DataGridView(myCync, myLang);
            SetPos_InfoBox(v_hh);
            SetPos_SVsBox(v_hh);
            SetPos_CounterBox(v_hh);
            BtnStop.myBtn.Location = new System.Drawing.Point(20, v_hh + 50);
            BtnPause.myBtn.Location = new System.Drawing.Point(160, v_hh + 50);
            BtnClosed.myBtn.Location = new System.Drawing.Point(300, v_hh + 50);
        }

        private void Set_Size(int ln)
        {
            // Example: 5 steps give 160 + 100 = 260 px; from 17 steps on, the height stays at 500.
            int hh = 160 + 20 * ln;
            if (hh >= 500) hh = 500;
            Size = new System.Drawing.Size(600, hh);
        }

        private int Set_Pos_DataGridView(CyncCtrlParam myCync, Language myLang)
        {
            int ln = myCync.LineCnt;
            // The grid is 25 px for the header plus 20 px per row, capped at 450, so 5 steps give
            // 125. The returned value is the vertical base for everything below the grid.
            int h = 25 + 20 * ln;
            if (h >= 450) h = 450;
            myView.Size = new System.Drawing.Size(550, h);
            myView.Location = new System.Drawing.Point(10, 10);
            return h;
        }

        private void SetPos_InfoBox(int v_hh)
        {
            InfoBox.Size = new System.Drawing.Size(120, 40);
            // The boxes sit 17 px below the grid; the buttons sit 50 px below it at x positions
            // 20, 160 and 300.
            InfoBox.Location = new System.Drawing.Point(10, v_hh + 17);
        }

        private void SetPos_SVsBox(int v_hh)
        {
            SVsBox.Size = new System.Drawing.Size(130, 40);
            SVsBox.Location = new System.Drawing.Point(180, v_hh + 17);
        }

        private void SetPos_CounterBox(int v_hh)
        {
            CounterBox.Size = new System.Drawing.Size(110, 40);
            CounterBox.Location = new System.Drawing.Point(345, v_hh + 17);
        }

        public void Init_View()
        {
            // Rebuilds the grid from scratch on each call, so repeated calls do not stack rows.
            myView.Columns.Clear();
            myView.Rows.Clear();

            // Five columns: the four stored fields plus a derived counter column placed between
            // Time and Pri.
            myView.ColumnCount = 5;
            myView.Columns[0].HeaderText = myLang.Get_label(Language.Tag.SV_Temp);
            myView.Columns[1].HeaderText = myLang.Get_label(Language.Tag.SV_Vcum);
            myView.Columns[2].HeaderText = myLang.Get_label(Language.Tag.SettingTime);
            myView.Columns[3].HeaderText = myLang.Get_label(Language.Tag.Counter);
            myView.Columns[4].HeaderText = myLang.Get_label(Language.Tag.Pri);

            for (int l = 0; l < myView.ColumnCount; l++)
            {
                myView.Columns[l].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            }

            for (int i = 0; i < myCync.LineCnt; i++)
            {
                string buff;
                int min;

                // The counter column is Time read as whole minutes times 60. "30" shows the
                // hh:mm:ss of 1800 s, while "--" or a decimal shows "----".
                if (int.TryParse(myCync.Get_Time(i), out min))
                {
                    buff = Lib.Sec_to_hhmmss(60 * min);
                }
                else
                {
                    buff = "----";
                }
                myView.Rows.Add(new object[] {
                    myCync.Get_SV1(i),
                    myCync.Get_SV2(i),
                    myCync.Get_Time(i),
                    buff,
                    myCync.Get_Pri(i)
                });
            }

            // Turned off after filling, so no empty entry row appears below the steps.
            myView.AllowUserToAddRows = false;
        }

        // 行ヘッダ番号描画
        private void DataGridView1_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Handles only the row header cells of real rows; column headers and the top-left
            // corner (RowIndex -1) keep default painting.
            if (e.ColumnIndex < 0 && e.RowIndex >= 0)
            {
                try
                {
                    // Background and border are painted first, and the number is then drawn on
                    // top.
                    e.Paint(e.ClipBounds, DataGridViewPaintParts.All);

                    //行ヘッダセルに行番号を描画する
                    //Graphicsオブジェクトの取得
                    System.Drawing.Graphics g = e.Graphics;

                    //行番号を行ヘッダセルに描画する長方形を作成
                    System.Drawing.Rectangle rect = e.CellBounds;
                    // The 2 px inset keeps the number off the cell border.
                    rect.Inflate(-2, -2);

                    //行番号を行ヘッダセルの右寄せで描画する
                    TextRenderer.DrawText(g, (e.RowIndex + 1).ToString(),
                        e.CellStyle.Font, rect, e.CellStyle.ForeColor,
                        TextFormatFlags.Right | TextFormatFlags.VerticalCenter);

                    // Handled stops the grid from painting the cell again over the number.
                    e.Handled = true;
                }
                catch (Exception ed)
                {
                    // A drawing error is shown in a message box instead of leaving the paint
                    // event.
                    MessageBox.Show(ed.Message);
                }
            }
        }
    }
}
