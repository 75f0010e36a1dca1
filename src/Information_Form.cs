/*
 * Small fixed-size dialog showing the product name and version, with two localized buttons: one
 * shows the shared History_Form and the other closes this dialog. Both buttons use Btn_Click and
 * are told apart by sender.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EPMonForVOSv201
{
    /// <summary>
    /// 情報画面（バージョンと履歴画面の表示）
    /// </summary>
    class Information_Form : Form
    {
        private History_Form myHistory;
        private Button BtnHistory;
        private Button BtnClose;

        public Information_Form(string version, History_Form myHistory, Language myLang)
        {
            this.myHistory = myHistory;

            Text = myLang.Get_label(Language.Tag.Information);
            StartPosition = FormStartPosition.Manual;
            Location = new Point(150, 150);
            Size = new Size(300, 170);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;

            Label myLab = new Label();
            myLab.Location = new Point(20, 15);
            myLab.Size = new Size(260, 50);
            myLab.Font = new Font("Arial", 12, FontStyle.Bold);
            myLab.Text = "EPMon for VOS" + Environment.NewLine + version;
            Controls.Add(myLab);

            BtnHistory = Add_Button(myLang, Language.Tag.History, 20);
            BtnClose = Add_Button(myLang, Language.Tag.Close, 150);
        }

        /// <summary>
        /// Creates a localized button at the given x on the shared row at y 80, wires it to
        /// Btn_Click and adds it to the form.
        /// </summary>
        private Button Add_Button(Language myLang, Language.Tag tag, int xpos)
        {
            Button btn = new Button();
            btn.Location = new Point(xpos, 80);
            btn.Size = new Size(110, 30);
            btn.Font = new Font(myLang.Get_font(), 10, FontStyle.Bold);
            btn.Text = myLang.Get_label(tag);
            btn.Click += new EventHandler(Btn_Click);
            Controls.Add(btn);
            return btn;
        }

        private void Btn_Click(object sender, EventArgs e)
        {
            // Any sender other than the history button closes the dialog.
            if (sender.Equals(BtnHistory))
            {
                // Shown modeless and brought forward; the history form hides rather than closes,
                // so repeated clicks reuse it.
                myHistory.Show();
                myHistory.BringToFront();
                return;
            }
            Close();
        }
    }
}
