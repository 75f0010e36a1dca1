/*
 * Edits two recording settings in iniFile: the interval, limited to 1 to 60 by a NumericUpDown,
 * and the output file path, picked through a save dialog into a read-only text box. The path is
 * written to iniFile.RecFile as soon as the dialog returns OK. The interval is stored only when
 * Update is pressed, so closing without Update discards an interval change.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace EPMonForVOSv201
{
    class SettingRecordingForm : Form
    {
        private InitialFile iniFile;
        private Language myLang;

        private NumericUpDown numeric;
        private TextBox textBox;
        private Button cmdBtn;
        private Button[] buttons;

        public SettingRecordingForm(InitialFile iniFile, Language myLang)
        {
            this.iniFile = iniFile;
            this.myLang = myLang;

            this.StartPosition = FormStartPosition.Manual;
            this.Location = new Point(300, 300);
            this.Size = new Size(560, 200);
            this.Text = "Setting REC";
            this.FormBorderStyle = FormBorderStyle.FixedSingle;

            //Label
            Label[] LocLabel = new Label[2];
            for (int i = 0; i < 2; i++)
            {
                LocLabel[i] = new Label();
                LocLabel[i].Location = new Point(20, 20 + 35 * i);
                Font ft = new Font("Arial", (float)11.0);
                LocLabel[i].Font = ft;
                this.Controls.Add(LocLabel[i]);
            }
            LocLabel[0].Text = myLang.Get_label(Language.Tag.REC_Interval);
            LocLabel[1].Text = myLang.Get_label(Language.Tag.REC_File);

            numeric = new NumericUpDown();
            numeric.Location = new Point(120, 20);
            numeric.Size = new Size(50, 20);
            // The stored interval text is turned into a number; anything below 1 becomes 1, so "0"
            // shows as 1.
            int jj = Lib.Get_Val(iniFile.RecIntervol);
            if (jj < 1)
            {
                jj = 1;
            }
            // Value is set while the control still has its default 0 to 100 range; setting Maximum
            // to 60 afterwards pulls a larger value, such as 75, down to 60.
            numeric.Value = jj;
            numeric.Minimum = 1;
            numeric.Maximum = 60;

            this.Controls.Add(numeric);

            textBox = new TextBox();
            textBox.Location = new Point(120, 54);
            textBox.Size = new Size(300, 25);
            textBox.Text = iniFile.RecFile;
            // Read-only, so the path changes only through the file dialog.
            textBox.ReadOnly=true;
            this.Controls.Add(textBox);

            cmdBtn = new Button();
            cmdBtn.Location = new Point(430, 50);
            cmdBtn.Size = new Size(80, 30);
            cmdBtn.Text = myLang.Get_label(Language.Tag.Select_File);

            cmdBtn.Click += new EventHandler(Btn_Click);
            this.Controls.Add(cmdBtn);

            buttons = new Button[2];
            for (int j = 0; j < 2; j++)
            {
                buttons[j] = new Button();
                buttons[j].Location = new Point(80 + j * 140, 100);
                buttons[j].Size = new Size(100, 30);
                buttons[j].Font = new Font(myLang.Get_font(), (float)11.0,
                    FontStyle.Bold);
                buttons[j].Click += new EventHandler(Btn_Click);

                this.Controls.Add(buttons[j]);
            }
            string ss = myLang.Get_label(Language.Tag.UpDate);
            buttons[0].Text = ss;
            buttons[1].Text = myLang.Get_label(Language.Tag.Close);

        }

        private void Btn_Click(object sender, EventArgs e)
        {
            if (sender.Equals(cmdBtn))
            {
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.FileName = textBox.Text;

                // The loop leaves ix just after the last backslash. For C:\rec\log.csv the last
                // backslash is at index 6, so ix is 7 and the dialog opens in C:\rec\.
                int ix = 0;
                int ix1 =0;
                while (true)
                {
                    ix1 = dlg.FileName.IndexOf("\\", ix);
                    if (ix1 < 0)
                    {
                        break;
                    }
                    ix = ix1 + 1;
                }
                if (ix == 0)
                {
                    // A path with no backslash, such as a bare file name or empty text, opens the
                    // dialog in the current working directory.
                    dlg.InitialDirectory = Directory.GetCurrentDirectory();
                }
                else
                {
                    dlg.InitialDirectory = dlg.FileName.Substring(0, ix);
                }

                dlg.Filter = "CSV File(*.csv)|*.csv|All File(*.*)|*.*";
                dlg.FilterIndex = 0;
                dlg.Title = myLang.Get_label(Language.Tag.SelectSaveFile);

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    //ファイルを保存
                    Console.WriteLine(dlg.FileName);
                    textBox.Text = dlg.FileName;
                    // The path is stored immediately, without waiting for Update.
                    iniFile.RecFile = dlg.FileName;
                }
                dlg.Dispose();
            }
            else if (sender.Equals(buttons[0]))
            {
                // The decimal value is stored as text, for example "15".
                iniFile.RecIntervol = numeric.Value.ToString();
            }
            else if (sender.Equals(buttons[1]))
            {
                this.Close();
            }
        }
    }
}
