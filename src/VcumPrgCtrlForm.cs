/*
 * Builds a fixed-size window that shows the program lines from a VcumPrgCtrlParam in a read-only
 * grid, with three text boxes and three buttons below it. The constructor creates every control,
 * fills the grid through Init_View and puts the first line's time, converted to seconds, into the
 * counter box. All layout depends on myParam.LineCnt. The form height, the grid height and the
 * vertical positions of the boxes and buttons are all derived from it, and UpDate_Form repeats
 * that layout on every Paint. A custom cell painter numbers the rows, and the close button hides
 * the form rather than disposing it.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace EPMonForVOSv201
{
    class VcumPrgCtrlForm : Form
    {
        /// <summary>
        /// Supplies LineCnt and the per-line Get_Temp, Get_SV and Get_Time strings. It is read
        /// again on each repaint and each Init_View call.
        /// </summary>
        VcumPrgCtrlParam myParam;
        Language myLang;

        public DataGridView myView;
        public TextBox TbInfo;
        public TextBox TbSVs;
        public TextBox TbCounter;

        /// <summary>
        /// Seconds of the first line's set time, taken once in the constructor. It is zero when
        /// that time is not an integer.
        /// </summary>
        int myCounter;

        public ButtonWrap BtnStop, BtnPause;
        ButtonWrap BtnClosed;

        public VcumPrgCtrlForm(VcumPrgCtrlParam myParam, Language myLang)
        {
            this.myParam = myParam;
            this.myLang = myLang;

            int ln = myParam.LineCnt;

            this.Location = new System.Drawing.Point(150, 100);
            Set_Size(ln);

            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Text = myLang.Get_label(Language.Tag.ProgramVcum);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;

            // DataGridView1
            myView = new DataGridView();
            // pp is the grid height. The boxes sit 17 px and the buttons 50 px below that value.
            // For example, 3 lines give a height of 85, the boxes at y 102 and the buttons at y
            // 135.
            int pp = Set_Pos_DataGridView(ln);
            myView.Font = new System.Drawing.Font("Arial", 11.0f);
            myView.RowTemplate.Height = 20;
            myView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            myView.ReadOnly = true;
            myView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            myView.CellPainting += new DataGridViewCellPaintingEventHandler(this.DataGridView1_CellPainting);
            // Disabled, so the grid only displays rows and takes no clicks or selection.
            myView.Enabled = false;
            this.Controls.Add(myView);
            Init_View();

            TbInfo = new TextBox();
            Set_Pos_InfpBox(pp);
            TbInfo.Font = new System.Drawing.Font("Arial", 11.0f);
            TbInfo.BackColor = System.Drawing.Color.White;
            TbInfo.ReadOnly = true;
            TbInfo.TextAlign = HorizontalAlignment.Center;
            TbInfo.Text = "";
            this.Controls.Add(TbInfo);

            TbSVs = new TextBox();
            Set_Pos_SVsBox(pp);
            TbSVs.Font = new System.Drawing.Font("Arial", 11.0f);
            TbSVs.BackColor = System.Drawing.Color.White;
            TbSVs.ReadOnly = true;
            TbSVs.TextAlign = HorizontalAlignment.Center;
            TbSVs.Text = "";
            this.Controls.Add(TbSVs);

            TbCounter = new TextBox();
            Set_Pos_CounterBox(pp);
            TbCounter.Font = new System.Drawing.Font("Arial", 11.0f);
            TbCounter.BackColor = System.Drawing.Color.White;
            TbCounter.ReadOnly = true;
            TbCounter.TextAlign = HorizontalAlignment.Right;
            TbCounter.Text = "";
            this.Controls.Add(TbCounter);


            string text = myLang.Get_label(Language.Tag.Stop);
            string samp = "XXX";
            BtnStop = new ButtonWrap(new Button(), true, false, samp, text);
            BtnStop.myBtn.Size = new System.Drawing.Size(120, 30);
            BtnStop.myBtn.Location = new System.Drawing.Point(20, pp + 50);
            BtnStop.myBtn.Font = new System.Drawing.Font(myLang.Get_font(), 9.0f, System.Drawing.FontStyle.Bold);
            this.Controls.Add(BtnStop.myBtn);

            text = myLang.Get_label(Language.Tag.CountPause);
            samp = myLang.Get_label(Language.Tag.CountRestart);
            BtnPause = new ButtonWrap(new Button(), true, false, samp, text);
            BtnPause.myBtn.Size = new System.Drawing.Size(120, 30);
            BtnPause.myBtn.Location = new System.Drawing.Point(160, pp + 50);
            BtnPause.myBtn.Font = new System.Drawing.Font(myLang.Get_font(), 9.0f,System.Drawing.FontStyle.Bold);
            this.Controls.Add(BtnPause.myBtn);

            text = myLang.Get_label(Language.Tag.Closed);
            samp = "XXX";
            BtnClosed = new ButtonWrap(new Button(), true, false, samp, text);
            BtnClosed.myBtn.Size = new System.Drawing.Size(120, 30);
            BtnClosed.myBtn.Location = new System.Drawing.Point(300, pp + 50);
            BtnClosed.myBtn.Font = new System.Drawing.Font(myLang.Get_font(), 9.0f,System.Drawing.FontStyle.Bold);
            // Only the close button gets a Click handler in this class.
            BtnClosed.myBtn.Click += Btn_Clic;
            this.Controls.Add(BtnClosed.myBtn);

            myCounter = Get_SettingCounter(0);
            TbCounter.Text = Lib.Sec_to_hhmmss(myCounter);
            ActiveControl = TbCounter;

            // The layout is redone on every Paint, so sizes and positions follow the current
            // LineCnt rather than the value at construction.
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.UpDate_Form);
        }



        private void Btn_Clic(Object sender, EventArgs e)
        {
            // Hiding keeps the form and its controls alive, so the same instance can be shown
            // again with its grid and boxes unchanged.
            this.Hide();
        }





        /// <summary>
        /// Re-runs the constructor's layout steps in the same order. The grid must be sized first
        /// because its returned height positions everything below it.
        /// </summary>
        private void UpDate_Form(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            int ln = myParam.LineCnt;
            Set_Size(ln);
            int pp = Set_Pos_DataGridView(ln);
            Set_Pos_InfpBox(pp);
            Set_Pos_SVsBox(pp);
            Set_Pos_CounterBox(pp);
            BtnStop.myBtn.Location = new System.Drawing.Point(20, pp + 50);
            BtnPause.myBtn.Location = new System.Drawing.Point(160, pp + 50);
            BtnClosed.myBtn.Location = new System.Drawing.Point(300, pp + 50);
        }


        private void Set_Size(int ln)
        {
            // 160 px plus 20 px per line, capped at 500. For example, 3 lines give 220, and 17 or
            // more lines give 500.
            int v_hh = 160 + (20 * ln);
            if (v_hh >= 500)
                v_hh = 500;
            this.Size = new System.Drawing.Size(500, v_hh);
        }



        private int Set_Pos_DataGridView(int ln)
        {
            // 25 px plus 20 px per row, matching RowTemplate.Height, capped at 450. For example, 3
            // lines give 85, and 22 or more give 450.
            int v_hh = 25 + (20 * ln);
            if (v_hh >= 450)
                v_hh = 450;
            myView.Size = new System.Drawing.Size(450, v_hh);
            myView.Location = new System.Drawing.Point(10, 10);
            // The returned height is the base offset for every control placed below the grid.
            return v_hh;
        }

        private void Set_Pos_InfpBox(int v_hh)
        {
            TbInfo.Size = new System.Drawing.Size(106, 40);
            TbInfo.Location = new System.Drawing.Point(85, v_hh + 17);
        }

        private void Set_Pos_SVsBox(int v_hh)
        {
            TbSVs.Size = new System.Drawing.Size(146, 40);
            TbSVs.Location = new System.Drawing.Point(205, v_hh + 17);
        }

        private void Set_Pos_CounterBox(int v_hh)
        {
            TbCounter.Size = new System.Drawing.Size(106, 40);
            TbCounter.Location = new System.Drawing.Point(355, v_hh + 17);
        }

        private void DataGridView1_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Only the row-header cells of data rows are handled. The column-header row has
            // RowIndex -1 and the top-left corner has both indexes at -1, so both keep the default
            // painting.
            if (e.ColumnIndex < 0 && e.RowIndex >= 0)
            {
                try
                {
                    // The default background and border are painted first. Then the 1-based row
                    // number is drawn over them, inset 2 px and right-aligned. Handled stops the
                    // grid from painting over the number.
                    e.Paint(e.ClipBounds, DataGridViewPaintParts.All);
                    var rect = e.CellBounds;
                    rect.Inflate(-2, -2);
                    TextRenderer.DrawText(e.Graphics, (e.RowIndex + 1).ToString(),
                        e.CellStyle.Font, rect, e.CellStyle.ForeColor, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
                    e.Handled = true;
                }
                catch (System.Exception ex)
                {
                    // A painting error is shown in a message box instead of propagating out of the
                    // paint event.
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
            }
        }



        //----------------------
        // Init
        //----------------------
        public void Init_View()
        {
            // Init DataGridView
            myView.Columns.Clear();
            myView.Rows.Clear();
            // Setting ColumnCount creates four text columns, indexed 0 to 3 below.
            myView.ColumnCount = 4;

            myView.Columns[0].HeaderText = myLang.Get_label(Language.Tag.EnabledTemp);
            myView.Columns[1].HeaderText = myLang.Get_label(Language.Tag.SV_Vcum);
            myView.Columns[2].HeaderText = myLang.Get_label(Language.Tag.SettingTime);
            myView.Columns[3].HeaderText = myLang.Get_label(Language.Tag.Counter);


            for(int i=0;i<4;i++)
                this.myView.Columns[i].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            int cnt = myParam.LineCnt;
            for (int i = 0; i < cnt; i++)
            {
                string sec;
                // Get_Time is read as whole minutes, so "5" becomes 300 seconds before formatting.
                // A non-integer time shows "----" in the counter column, while column 2 still
                // shows the raw string.
                if (int.TryParse(myParam.Get_Time(i), out int tt))
                {
                    tt *= 60;
                    sec = Lib.Sec_to_hhmmss(tt);
                }
                else
                    sec = "----";
                myView.Rows.Add(new object[] { myParam.Get_Temp(i), myParam.Get_SV(i), myParam.Get_Time(i), sec });
            }
            // Removes the blank new-row line, so only the LineCnt program rows appear and the
            // painted numbers match them.
            myView.AllowUserToAddRows = false;
        }



        private int Get_SettingCounter(int id)
        {
            // A failed parse leaves tt at 0, so a blank or non-numeric time gives 0, while "5"
            // gives 300.
            int.TryParse(myParam.Get_Time(id), out int tt);
            return (tt * 60);
        }
    }
}
