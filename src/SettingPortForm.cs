/*
 * Lets the user pick a serial port name from portList and store it in iniFile.Port. The combo
 * starts on the entry equal to the saved port, or on the first entry if none matches. Update
 * writes the selection and retitles the owner window; Close only closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EPMonForVOSv201
{
    class SettingPortForm : Form
    {
        private InitialFile iniFile;
        private Language myLang;
        /// <summary>
        /// Combo items are added in this array's order, so a combo index maps straight back to
        /// portList.
        /// </summary>
        private string[] portList;

        private Button[] buttons = new Button[2];
        private ComboBox myComb;

        public SettingPortForm(InitialFile iniFile, Language myLang, string[] portList)
        {
            this.iniFile = iniFile;
            this.myLang = myLang;
            this.portList = portList;

            this.StartPosition = FormStartPosition.Manual;
            this.Location = new Point(300, 450);
            this.Size = new Size(300, 200);
            this.Text = "Comm Port";
            this.FormBorderStyle = FormBorderStyle.FixedSingle;

            //Label
            Label LocLabel = new Label();
            Font ft = new Font("Arial", 13);
            LocLabel.Text = "Port:";
            LocLabel.Font = ft;
            LocLabel.Location = new Point(20, 20);
            LocLabel.Size = new Size(60, 20);
            this.Controls.Add(LocLabel);

            myComb = new ComboBox();
            myComb.Location = new Point(80, 20);
            myComb.Size = new Size(100, 20);
            this.Controls.Add(myComb);

            myComb.Items.Clear();
            // -1 marks that no list entry equals the saved port.
            int i=-1;
            string ss = iniFile.Port;
            if (portList.Length != 0)
            {
                for (int j = 0; j < portList.Length; j++)
                {
                    myComb.Items.Add(portList[j]);
                    // The loop does not stop at a match, so if a name appears twice the later
                    // index is the one selected.
                    if (portList[j].Equals(ss))
                    {
                        i = j; 
                    }
                }
                // An empty portList leaves the combo with no items and no selection.
                if (i != -1)
                {
                    myComb.SelectedIndex = i;
                }
                else if (myComb.Items.Count > 0)
                {
                    myComb.SelectedIndex = 0;
                }
            }

            for (int j = 0; j < 2; j++)
            {
                buttons[j] = new Button();
                buttons[j].Location = new Point(20 + j * 140, 100);
                buttons[j].Size = new Size(100, 30);
                // The font family comes from Language, so the button text uses the font for the
                // current language.
                buttons[j].Font = new Font(myLang.Get_font(), (float)11.0,
                    FontStyle.Bold);
                buttons[j].Click += new EventHandler(Btn_Click);

                this.Controls.Add(buttons[j]);
            }
            ss = myLang.Get_label(Language.Tag.UpDate);
            buttons[0].Text = ss;
            buttons[1].Text = myLang.Get_label(Language.Tag.Close);
            this.ActiveControl = LocLabel;
        }

        private void Btn_Click(object sender, EventArgs e)
        {
            if (sender.Equals(buttons[0]))
            {
                // Guards against an empty list and against SelectedIndex -1 when nothing is
                // chosen.
                if (portList.Length != 0 && myComb.SelectedIndex >= 0)
                {
                    iniFile.Port = portList[myComb.SelectedIndex];
                    // Owner is used directly, so this form must be shown with an owner window.
                    Owner.Text = "EPMon for VOS [ " + iniFile.Port + " ]";
                }

            }
            else if (sender.Equals(buttons[1]))
            {
                this.Close();
            }
        }
    }
}
