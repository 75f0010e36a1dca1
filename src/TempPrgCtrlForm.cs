/*
 * Fixed-size window that shows a temperature program as a read-only grid of steps. Each row holds
 * the setpoint, setting time, the Pri value and a counter. Below the grid are a loop indicator, a
 * countdown box and Stop, Pause and Close buttons. Every size and position comes from the row
 * count myParam.LineCnt, so the grid and the window grow with the program up to fixed caps. The
 * Paint handler repeats the whole layout, which picks up a changed LineCnt. Construction also
 * resets the program position in myParam to the first step and the first loop.
 */
namespace EPMonForVOSv201
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    class TempPrgCtrlForm : Form
    {
        private TempPrgCtrlParam myParam;
        private Language myLang;

        private Label myLab;
        public DataGridView myView;
        public TextBox myLoopBox;
        public TextBox myCounterBox;

        public ButtonWrap BtnStop;
        public ButtonWrap BtnPause;
        ButtonWrap BtnClosed;

        public TempPrgCtrlForm(TempPrgCtrlParam myParam, Language myLang)
        {
            this.myParam = myParam;
            this.myLang = myLang;

            this.Location = new Point(50, 50);
            // Sizes the form before the grid exists; the grid, label, boxes and buttons are then
            // placed from the grid height v_hh.
            Set_Size(myParam.LineCnt);

            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Text = myLang.Get_label(Language.Tag.ProgramTemp);

            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;

            // DataGridViewオブジェクトの作成
            myView = new DataGridView();
            // 表の位置とサイズを指定する
            int v_hh = Set_Pos_DataGridView( myParam.LineCnt);
            // フォントをArial　11ポイントにする
            myView.Font = new Font("Arial" , 11);
            // 行のサイズを20にする
            myView.RowTemplate.Height = 20;
            // 幅のサイズを調整する
            myView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            // The grid only displays; with full-row selection, CurrentCell marks the active step
            // as a whole row.
            myView.ReadOnly = true;
            myView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            //行ヘッダーの描画処理を追加
            myView.CellPainting += new DataGridViewCellPaintingEventHandler(this.DataGridView1_CellPainting);

            // 作成したオブジェクトをFormのコントロールに追加する
            this.Controls.Add(myView);

            // Fills the grid from myParam before the controls below it are placed.
            Init_View();

            // Loopラベル
            myLab = new Label();
            Set_Pos_Label(v_hh);
            myLab.Font = new Font("Arial", 11);
            myLab.Text = myLang.Get_label(Language.Tag.Loop);
            this.Controls.Add(myLab);

            myLoopBox = new TextBox();
            Set_Pos_TextBox(v_hh);
            myLoopBox.Font = new Font("Arial", 11);
            myLoopBox.BackColor = Color.White;
            // Resets the step and loop position in myParam; the loop box shows loop 1 of
            // myParam.Loop, for example "1 / 3".
            myParam.myStep = 0;
            myParam.LoopCnt = 0;
            // Selecting cell [0,0] needs at least one row; with LineCnt 0 it would go out of
            // range.
            if (myParam.LineCnt > 0) myView.CurrentCell = myView[0, 0];
            myLoopBox.Text = (1).ToString() + " / " + myParam.Loop;
            myLoopBox.ReadOnly = true;
            this.Controls.Add(myLoopBox);


            myCounterBox = new TextBox();
            Set_Pos_CounterBox( v_hh);
            myCounterBox.Font = new Font("Arial", 11);
            myCounterBox.BackColor = Color.White;
            myCounterBox.ReadOnly = true;  
            myCounterBox.TextAlign = HorizontalAlignment.Right;
            myCounterBox.Text = "";
            this.Controls.Add(myCounterBox);


            string s1 = myLang.Get_label(Language.Tag.Stop);
            // This button has one real label; the second text given to ButtonWrap is the fixed
            // "XXX".
            string s2 = "XXX";
            BtnStop = new ButtonWrap(new Button(), true, false, s2,s1 );
            BtnStop.myBtn.Size = new Size(120, 30);
            BtnStop.myBtn.Location = new Point(20, v_hh + 50);
            BtnStop.myBtn.Font = new Font(myLang.Get_font(), 9, FontStyle.Bold);
            this.Controls.Add(BtnStop.myBtn);


            s1 = myLang.Get_label(Language.Tag.CountPause);
            s2 = myLang.Get_label(Language.Tag.CountRestart);
            // Pause and Restart labels share one ButtonWrap.
            BtnPause = new ButtonWrap(new Button(), true, false, s2, s1);
            BtnPause.myBtn.Size = new Size(120, 30);
            BtnPause.myBtn.Location = new Point(160, v_hh + 50);
            BtnPause.myBtn.Font = new Font(myLang.Get_font(), 9, FontStyle.Bold);
            this.Controls.Add(BtnPause.myBtn);


            s1 = myLang.Get_label(Language.Tag.Closed);
            s2 = "XXX";
            BtnClosed = new ButtonWrap(new Button(), true, false, s2, s1);
            BtnClosed.myBtn.Size = new Size(120, 30);
            BtnClosed.myBtn.Location = new Point(300, v_hh + 50);
            BtnClosed.myBtn.Font = new Font(myLang.Get_font(),9, FontStyle.Bold);
            // Only the close button gets a handler here, and it hides the form rather than closing
            // it, so the instance and its controls stay alive.
            BtnClosed.myBtn.Click += new EventHandler(this.Btn_Clic);
            this.Controls.Add(BtnClosed.myBtn);

            // The counter box starts with step 0's setting time in seconds, formatted by
            // Lib.Sec_to_hhmmss.
            myCounterBox.Text = Lib.Sec_to_hhmmss(Get_SettingCounter(0) );

            this.ActiveControl = myLab;

            this.Paint += new PaintEventHandler(UpDate_Form);
        }
        private void Btn_Clic(object sender, EventArgs e)
        {
            this.Hide();
        }
        private void UpDate_Form(object sender, PaintEventArgs e)
        {
            // Runs on every paint and repeats the constructor's layout from the current LineCnt.
            Set_Size(myParam.LineCnt);
            int v_hh = Set_Pos_DataGridView(myParam.LineCnt);
            Set_Pos_Label(v_hh);
            Set_Pos_TextBox(v_hh);
            Set_Pos_CounterBox(v_hh);
            BtnStop.myBtn.Location = new Point(20, v_hh + 50);
            BtnPause.myBtn.Location = new Point(160, v_hh + 50);
            BtnClosed.myBtn.Location = new Point(300, v_hh + 50);

        }
        private void Set_Size( int ln)
        {
            // Window height is 160 px plus 20 px per row, capped at 500; 5 rows give 260 and 17 or
            // more rows give 500.
            int v_hh = 160 + 20 * ln;
            if (v_hh >= 500) v_hh = 500;
            this.Size = new Size(500, v_hh );
        }
        private int Set_Pos_DataGridView( int ln)
        {
            // Grid height is 25 px plus 20 px per row, capped at 450; 5 rows give 125, and the
            // label then sits at y 145 and the buttons at y 175.
            int v_hh = 25 + 20 * ln;
            if ( v_hh >= 450) v_hh = 450;
            myView.Size = new Size(450, v_hh);
            myView.Location = new Point(10, 10);
            return v_hh;
        }
        private void Set_Pos_Label( int v_hh)
        {
            myLab.Size = new Size(60, 20);
            myLab.Location = new Point(50, v_hh + 20);
        }
        private void Set_Pos_TextBox( int v_hh)
        {
            myLoopBox.Size = new Size(80, 40);
            myLoopBox.Location = new Point(115, v_hh + 17);
        }
        private void Set_Pos_CounterBox(int v_hh)
        {
            myCounterBox.Size = new Size(106, 40);
            myCounterBox.Location = new Point(355, v_hh + 17);
        }
        public int Get_SettingCounter(int id)
        {
            // The step time is read as whole minutes and returned in seconds; "15" gives 900, and
            // a non-numeric value gives 0 because TryParse leaves tim at 0.
            string val = myParam.Get_Time(id);
            int tim = 0; 
            Int32.TryParse(val, out tim);
            return tim * 60;
        }

        public void Init_View()
        {
            // Clears both rows and columns, so calling this again rebuilds the grid from myParam.
            myView.Columns.Clear();
            myView.Rows.Clear();

            // 列の数
            myView.ColumnCount = 4;

            // 列の見出しの文字
            myView.Columns[0].HeaderText = myLang.Get_label(Language.Tag.SV_Temp);
            myView.Columns[1].HeaderText = myLang.Get_label(Language.Tag.SettingTime);
            myView.Columns[2].HeaderText = myLang.Get_label(Language.Tag.Pri);
            myView.Columns[3].HeaderText = myLang.Get_label(Language.Tag.Counter);

            // カラムの設定
            // 数値全般を右寄せで表示
            for (int i = 0; i < 4; i++)
            {
                myView.Columns[i].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            }
           
            int l_max = myParam.LineCnt ; 
            for (int l = 0; l < l_max; l++)
            {
                string val;
                int ival;

                // The counter column converts the minute count to seconds; "90" becomes 5400 s
                // before formatting.
                if (Int32.TryParse(myParam.Get_Time(l), out ival))
                {
                    val = Lib.Sec_to_hhmmss(60 * ival );
                }
                else
                {
                    // A time that is not a whole number shows "----" instead of a counter.
                    val = "----";
                }

                myView.Rows.Add(new object[]
                {
                    myParam.Get_SV(l),
                    myParam.Get_Time(l),
                    myParam.Get_Pri(l),
                    val
                });
            }
            // Removes the empty new-row line at the bottom of the grid.
            myView.AllowUserToAddRows = false;
        }

        private void DataGridView1_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Handles only row-header cells (column -1) of real rows; column headers have RowIndex
            // -1 and keep default painting.
            if (e.ColumnIndex < 0 && e.RowIndex >= 0)
            {
                try
                {
                    // Paints the default background and borders first, then draws the 1-based row
                    // number right-aligned inside bounds shrunk by 2 px.
                    e.Paint(e.ClipBounds, DataGridViewPaintParts.All);
                    Rectangle rectangle = e.CellBounds;
                    rectangle.Inflate(-2, -2);
                    TextRenderer.DrawText(e.Graphics, (e.RowIndex + 1).ToString(),
                        e.CellStyle.Font, rectangle, e.CellStyle.ForeColor,
                        TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
                    // Handled stops the grid from painting over the custom number.
                    e.Handled = true;
                }
                catch (Exception ex)
                {
                    // Any drawing error is shown in a message box instead of being thrown out of
                    // the paint event.
                    MessageBox.Show(ex.Message);
                }
            }
        }
    }
}
