/*
 * Builds a fixed-size window for editing a table of synchronized-control steps held in a
 * CyncCtrlParam. The grid has three text columns filled from Get_SV1, Get_SV2 and Get_Time, plus a
 * combo-box column filled from Get_Pri. Load and Save open file dialogs, record the chosen path in
 * myParam.myInit.CyncFile, and call Read_File or Save_File before refreshing the grid. Grid edits
 * reach myParam only when Set_Param is called: on Update, after Save, on Close, or through the
 * public Set_View. Every button except Connect and Run goes to one click handler, which compares
 * the sender with the stored buttons.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace EPMonForVOSv201
{
    class SettingCyncCtrlForm : Form
    {
        /// <summary>
        /// Step data the grid is built from; Set_Param copies grid edits back into it.
        /// </summary>
        private CyncCtrlParam myParam;
        private Language myLang;
        private InitialFile myInit;

        /// <summary>
        /// Index 0 is Load and index 1 is Save, in the order of the label array built in the
        /// constructor.
        /// </summary>
        private ButtonWrap[] BtnPrg = new ButtonWrap[2];
        /// <summary>
        /// Shows the current program file path; it is filled at construction and changes after each
        /// Load or Save dialog that returns OK.
        /// </summary>
        private Label myTbFile;
        private DataGridView myView;
        /// <summary>
        /// Indices 0 to 3 are Insert, Delete, Clear and Update, matching the order of the label
        /// array used to build them.
        /// </summary>
        private ButtonWrap[] BtnView = new ButtonWrap[4];
        /// <summary>
        /// Index 0 is Connect and index 1 is Run; no Click handler is attached to them here.
        /// </summary>
        public ButtonWrap[] BtnCtrl = new ButtonWrap[2];
        private Button BtnClose;

        public SettingCyncCtrlForm(CyncCtrlParam myParam, Language myLanguage,
            InitialFile myInit, StatusManeger myStat)
        {
            this.myParam = myParam;
            this.myLang = myLanguage;
            this.myInit = myInit;

            this.StartPosition = FormStartPosition.Manual;
            this.Location = new Point(250, 20);
            this.Size = new Size(600, 610);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;

            //Label
            this.Text = myLang.Get_label(Language.Tag.SettingCyncControl);

            Label LocLabel = new Label();
            LocLabel.Size = new Size(70, 20);
            LocLabel.Location = new Point(10, 24);

            Font ft = new Font("Arial", (float)11.0);
            LocLabel.Font = ft;
            LocLabel.Text = myLang.Get_label(Language.Tag.FileName);
            this.Controls.Add(LocLabel);

            myTbFile = new Label();
            myTbFile.Size = new Size(460, 40);
            myTbFile.Location = new Point(85, 24);

            ft = new Font("Arial", (float)12.0);
            myTbFile.Font = ft;
            string ss = myInit.CyncFile;
            // A path that does not point to an existing file leaves the label blank, so only a
            // file that can be opened is shown.
            if (Lib.Is_FileExits(ss))
            {
                myTbFile.Text = ss;
            }
            else
            {
                myTbFile.Text = "";
            }
            this.Controls.Add(myTbFile);

            //Button Load and Save
            string[] sBtn = new string[2] {
                myLang.Get_label(Language.Tag.Load), 
                myLang.Get_label(Language.Tag.Save) 
            };

            for (int i = 0; i < 2; i++)
            {
                BtnPrg[i] = new ButtonWrap(
                    new Button(),
                    true,
                    false,
                    sBtn[i],
                    sBtn[i]
                    );

                BtnPrg[i].myBtn.Size = new Size(80, 40);
                // Gives x = 100 for Load and x = 240 for Save, both at y = 60.
                BtnPrg[i].myBtn.Location = new Point(100 + i * 140, 60);

                Font ft1 = new Font("Arial",
                    (float)12.0, FontStyle.Bold);
                BtnPrg[i].myBtn.Font = ft1;

                BtnPrg[i].myBtn.Click += new System.EventHandler(Btn_Clic);

                this.Controls.Add(BtnPrg[i].myBtn);
            }

            //DataGridView
            myView = new DataGridView();
            myView.Size = new Size(500, 270);
            myView.Location = new Point(20, 120);

            ft = new Font("Arial", (float)11.0);
            myView.Font = ft;

            myView.DefaultCellStyle.BackColor = Color.White;
            // Fill divides the 500-pixel width among all columns, including the combo column that
            // Init_View appends.
            myView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            // Init_View works on myView, so the grid must be created before this call.
            Init_View();

            // Row headers are drawn by DataGridView1_CellPainting, which puts 1-based row numbers
            // in them.
            myView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(DataGridView1_CellPainting);

            this.Controls.Add(myView);

            //Button Ins/Del
            string[] gBtn = new string[4] {
    myLang.Get_label(Language.Tag.Insert), 
    myLang.Get_label(Language.Tag.Delete),
    myLang.Get_label(Language.Tag.Clear),
    myLang.Get_label(Language.Tag.UpDate)
            };

            for (int i = 0; i < 4; i++)
            {
                BtnView[i] = new ButtonWrap(
                    new Button(),
                    true,
                    false,
                    gBtn[i],
                    gBtn[i]
                    );

                BtnView[i].myBtn.Size = new Size(80, 40);
                // Gives x = 70, 180, 290 and 400 for the four buttons, all at y = 400.
                BtnView[i].myBtn.Location = new Point(70 + i * 110, 400);

                Font ft1 = new Font("Arial",
                    (float)12.0, FontStyle.Bold);
                BtnView[i].myBtn.Font = ft1;

                BtnView[i].myBtn.Click += new System.EventHandler(Btn_Clic);

                this.Controls.Add(BtnView[i].myBtn);
            }

            //Connect or Run
            string[] iBtn = new string[2] {
                myLang.Get_label(Language.Tag.Connect), 
                myLang.Get_label(Language.Tag.Run) 
            };

            // Connect gets true only while not connected and Run only while connected, so exactly
            // one of the two entries is true.
            bool[] my_Ena = new bool[2] { (!myStat.Connect), myStat.Connect };

            for (int i = 0; i < 2; i++)
            {
                BtnCtrl[i] = new ButtonWrap(
                    new Button(),
                    my_Ena[i],
                    false,
                    iBtn[i],
                    iBtn[i]
                    );

                BtnCtrl[i].myBtn.Size = new Size(100, 40);
                // Gives x = 150 for Connect and x = 300 for Run.
                BtnCtrl[i].myBtn.Location = new Point(150 + i * 150, 470);

                Font ft1 = new Font("Arial",
                    (float)11.0, FontStyle.Bold);
                BtnCtrl[i].myBtn.Font = ft1;

                this.Controls.Add(BtnCtrl[i].myBtn);
            }

            BtnClose = new Button();
            BtnClose.Size = new Size(80, 40);
            BtnClose.Location = new Point(240, 520);

            Font ft2 = new Font("Arial", (float)12.0, FontStyle.Bold);
            BtnClose.Font = ft2;
            BtnClose.Text = myLang.Get_label(Language.Tag.Close);
            BtnClose.Click += new System.EventHandler(Btn_Clic);
            this.Controls.Add(BtnClose);

            this.ActiveControl = LocLabel;
        }

        /// <summary>
        /// Rebuilds the grid from scratch: it clears all columns and rows, creates the three text
        /// columns, and adds one row per myParam.LineCnt step. It then appends the priority combo
        /// column and fills those cells in a second loop, because Rows.Add with three values only
        /// sets the first three cells. After Clear sets LineCnt to zero, the grid shows only its
        /// empty new-row line.
        /// </summary>
        public void Init_View()
        {
            myView.Columns.Clear();
            myView.Rows.Clear();

            myView.ColumnCount = 3;
            myView.Columns[0].HeaderText = myLang.Get_label(Language.Tag.SV_Temp);
            myView.Columns[1].HeaderText = myLang.Get_label(Language.Tag.SV_Vcum);
            myView.Columns[2].HeaderText = myLang.Get_label(Language.Tag.Time_Min);

            for (int i = 0; i < myParam.LineCnt; i++)
            {
                myView.Rows.Add(
                    new string[] { 
                        myParam.Get_SV1(i), 
                        myParam.Get_SV2(i), 
                        myParam.Get_Time(i) 
                    });
            }
            // Each combo cell value must equal one of these three items; any other Get_Pri result
            // makes the grid report a data error when the cell is shown.
            DataGridViewComboBoxColumn c1 = new DataGridViewComboBoxColumn();
            c1.Items.Add("Temp");
            c1.Items.Add("Vcum");
            c1.Items.Add("Temp&Vcum");
            c1.Name = myLang.Get_label(Language.Tag.Pri);
            c1.FlatStyle = FlatStyle.Flat;
            myView.Columns.Add(c1);

            for (int i = 0; i < myParam.LineCnt; i++)
            {
                myView.Rows[i].Cells[3].Value = myParam.Get_Pri(i);
            }
        }

        /// <summary>
        /// Overwrites all four cells of the first LineCnt rows with values from myParam without
        /// adding or removing rows. The grid must therefore already have at least LineCnt rows.
        /// </summary>
        private void Update_View()
        {
            for (int i = 0; i < myParam.LineCnt; i++)
            {
                myView.Rows[i].Cells[0].Value = myParam.Get_SV1(i);
                myView.Rows[i].Cells[1].Value = myParam.Get_SV2(i);
                myView.Rows[i].Cells[2].Value = myParam.Get_Time(i);
                myView.Rows[i].Cells[3].Value = myParam.Get_Pri(i);
            }
        }

        /// <summary>
        /// Opens a file dialog preset to the current CyncFile. On OK it shows the path, stores it
        /// in myParam.myInit.CyncFile, and reads the file into myParam. It then rebuilds the grid
        /// with Init_View, since the number of steps can change. Cancel leaves the label, the
        /// stored path and the grid unchanged.
        /// </summary>
        private void Load_Program()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.FileName = myParam.myInit.CyncFile;
            dlg.InitialDirectory = @"C:\";		// おおもとを設定するフォルダ(任意)
            dlg.Filter = "CSV File(*.csv)|*.csv|All File(*.*)|*.*";
            dlg.FilterIndex = 0;
            dlg.Title = myLang.Get_label(Language.Tag.SelectLoadFile);
            dlg.RestoreDirectory = true;
            // With these checks the dialog will only accept an existing file in an existing
            // folder.
            dlg.CheckFileExists = true;
            dlg.CheckPathExists = true;

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                //ファイルを開く
                Console.WriteLine(dlg.FileName);
                myTbFile.Text = dlg.FileName;
                myParam.myInit.CyncFile = dlg.FileName;

                myParam.Read_File(dlg.FileName);

                Init_View();
            }
            // The dialog is disposed whether or not a file was chosen.
            dlg.Dispose();
        }

        /// <summary>
        /// Writes the current grid rows to the chosen file, then copies the grid into myParam and
        /// redraws the cells from it. The file therefore holds what was on screen, not what myParam
        /// held before. Cancel writes nothing.
        /// </summary>
        private void Save_Program()
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.FileName = myParam.myInit.CyncFile;
            dlg.InitialDirectory = @"C:\";		// おおもとを設定するフォルダ(任意)
            dlg.Filter = "CSV File(*.csv)|*.csv|All File(*.*)|*.*";
            dlg.FilterIndex = 0;
            dlg.Title = myLang.Get_label(Language.Tag.SelectSaveFile);

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                //ファイルを保存
                Console.WriteLine(dlg.FileName);

                myTbFile.Text = dlg.FileName;
                myParam.myInit.CyncFile = dlg.FileName;

                // Save_File reads straight from the grid, so unsaved edits go to disk even before
                // Set_Param runs on the next line.
                myParam.Save_File(dlg.FileName, myView);
                myParam.Set_Param(myView);
                Update_View();
            }
            dlg.Dispose();
        }

        /// <summary>
        /// Finds which button was pressed by comparing the sender with each stored button. For the
        /// wrapped buttons, it acts only when that wrapper's Get_Ena returns true. The Clear branch
        /// has no return, so the Update and Close comparisons still run afterwards, but they cannot
        /// match the same sender.
        /// </summary>
        private void Btn_Clic(object sender, EventArgs e)
        {
            if (sender.Equals(BtnPrg[0].myBtn))
            {
                if (BtnPrg[0].Get_Ena())
                {
                    Load_Program();
                }
                return;
            }

            if (sender.Equals(BtnPrg[1].myBtn))
            {
                if (BtnPrg[1].Get_Ena())
                {
                    Save_Program();
                }
                return;
            }

            if (sender.Equals(BtnView[0].myBtn))
            {
                // A current cell is required; a blank row is inserted at the current row's index.
                // For example, with row 2 current, the new row becomes row 2 and the old one moves
                // to row 3.
                if (BtnView[0].Get_Ena() && myView.CurrentCell != null)
                {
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
                        // Only rows selected as whole rows appear in SelectedRows. Removing the
                        // grid's uncommitted new-row line throws, and the catch shows that
                        // message.
                        foreach (DataGridViewRow dr in myView.SelectedRows)
                        {
                            myView.Rows.Remove(dr);
                        }
                    }
                    catch (Exception ee)
                    {
                        MessageBox.Show(ee.Message);
                    }
                }
                return;
            }

            if (sender.Equals(BtnView[2].myBtn))
            {
                if (BtnView[2].Get_Ena())
                {
                    // Setting LineCnt to zero before Init_View makes the grid rebuild with no data
                    // rows; the stored step values are not touched here.
                    myParam.LineCnt = 0;
                    Init_View();
                }
            }

            if (sender.Equals(BtnView[3].myBtn))
            {
                if (BtnView[3].Get_Ena())
                {
                    // Copies the grid into myParam and then rewrites every cell from myParam, so
                    // the grid shows the values as the Get_ methods return them.
                    myParam.Set_Param(myView);
                    Update_View();
                }
                return;
            }

            if (sender.Equals(BtnClose))
            {
                // Close always copies the grid into myParam before closing, with no Get_Ena check.
                myParam.Set_Param(myView);
                Close();
            }
        }

        /// <summary>
        /// Lets code outside the form push the current grid edits into myParam without closing the
        /// window.
        /// </summary>
        public void Set_View()
        {
            myParam.Set_Param(myView);
        }

        /// <summary>
        /// Column index -1 is the row header, and RowIndex &gt;= 0 leaves out the top-left corner
        /// header. The cell is painted normally first, then the 1-based row number is drawn
        /// right-aligned over it; for example, row index 0 shows "1".
        /// </summary>
        private void DataGridView1_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.ColumnIndex < 0 && e.RowIndex >= 0)
            {
                try
                {
                    // Paints the DataGridViewHeaderCell in the normal manner.
                    e.Paint(e.ClipBounds, DataGridViewPaintParts.All);

                    // RowIndex using the current DataGridViewAdvancedBorderStyle.
                    Rectangle bounds = e.CellBounds;
                    // Shrinking the rectangle by 2 pixels on each side keeps the number off the
                    // header border.
                    bounds.Inflate(-2, -2);
                    TextRenderer.DrawText(
                        e.Graphics,
                        (e.RowIndex + 1).ToString(),
                        e.CellStyle.Font,
                        bounds,
                        e.CellStyle.ForeColor,
                        TextFormatFlags.Right | TextFormatFlags.VerticalCenter);

                    // Suppresses the default painting behavior.
                    e.Handled = true;
                }
                catch (Exception ee)
                {
                    // Any painting error is shown to the user instead of being raised from the
                    // paint event.
                    MessageBox.Show(ee.Message);
                }
            }
        }
    }
}
