/*
 * Builds a small fixed-size window for typing a temperature set value in ℃. Update and Stop are
 * public buttons with no click handlers here, so the code that owns the form wires their actions
 * and reads myTbSV. Close only hides the window. The text box starts from the stored TempSV and
 * accepts only digits, one decimal point and control keys.
 */
namespace EPMonForVOSv201
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    class TempNorCtrlForm : Form
    {
        /// <summary>
        /// These controls are public so the owning code can read the typed value and attach click
        /// handlers; this form adds none to them.
        /// </summary>
        public TextBox myTbSV;
        public Button BtnUpdate;
        public Button BtnStop;
        private Button BtnClose;

        public TempNorCtrlForm( InitialFile myInit, Language myLang)
        {
            // Manual placement is what makes the Location below take effect. Without it, Windows
            // would choose the position itself.
            this.StartPosition = FormStartPosition.Manual;
            this.Size = new Size(270, 130);
            this.Location = new Point(50, 50);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Text = myLang.Get_label(Language.Tag.NormalTemp);


            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;

             Label myLab = new Label();
            myLab.Size = new Size(80,20);
            myLab.Location = new Point(10,10);
            myLab.Font = new Font("Arial", 14);
            myLab.Text = "SV(℃):";
            this.Controls.Add(myLab);

            // テキストボックス
            myTbSV = new TextBox();
            myTbSV.Size = new Size(80, 40);
            myTbSV.Location = new Point(90, 7);
            myTbSV.Font = new Font("Arial", 14);
            // Shows the saved set value exactly as it is stored. The key filter applies only to
            // typing that comes later.
            myTbSV.Text = myInit.TempSV;
            myTbSV.TextAlign = HorizontalAlignment.Right;
            myTbSV.KeyPress += new KeyPressEventHandler(textBox_KeyPress);
            this.Controls.Add(myTbSV);

            BtnUpdate = new Button();
            BtnUpdate.Size = new Size(60, 30);
            BtnUpdate.Location = new Point(185, 6);
            BtnUpdate.Font = new Font("Arial", 12);
            BtnUpdate.Text = myLang.Get_label(Language.Tag.UpDate);
            this.Controls.Add(BtnUpdate);

            BtnStop = new Button();
            BtnStop.Size = new Size(80, 30);
            BtnStop.Location = new Point(20, 50);
            BtnStop.Font = new Font("Arial", 12);
            BtnStop.Text = myLang.Get_label(Language.Tag.Stop);
            BtnStop.ForeColor = Color.White;
            BtnStop.BackColor = Color.Red;
            this.Controls.Add(BtnStop);

            BtnClose = new Button();
            BtnClose.Size = new Size(80, 30);
            BtnClose.Location = new Point(130, 50);
            BtnClose.Font = new Font("Arial", 12);
            BtnClose.Text = myLang.Get_label(Language.Tag.Closed);
            BtnClose.ForeColor = Color.White;
            BtnClose.BackColor = Color.Blue;
            BtnClose.Click += new EventHandler(this.Btn_Clic);
            this.Controls.Add(BtnClose);
        }
        /// <summary>
        /// Hides the form instead of closing it. The instance, its controls and the typed text stay
        /// in place, ready to be shown again.
        /// </summary>
        private void Btn_Clic(object sender, EventArgs e)
        {
            this.Hide();
        }

        /// <summary>
        /// Filters keys one at a time. Backspace and other control keys pass, and so do digits. A
        /// '.' passes only if the text has none yet, so after typing "12.5" another '.' is dropped.
        /// Because '-' is rejected, a negative value cannot be typed.
        /// </summary>
        private void textBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (char.IsControl(e.KeyChar))
            {
                // コントロールキーはデフォルトの処理を呼び出す
                e.Handled = false;
            }
            else if (char.IsDigit(e.KeyChar))
            {
                // 数字はデフォルトの処理を呼び出す
                e.Handled = false;
            }
            else if (e.KeyChar == '.' && ((TextBox)sender).Text.IndexOf('.') < 0)
            {
                // .が押されたときは、e.Handled=falseとして
                // 押された.をテキストボックスに表示する
                // ただし、すでに.が入っている時は表示しない
                e.Handled = false;
            }
            else
            {
                // その他の文字は表示させない（処理済とする）
                e.Handled = true;
            }
        }
    }
}
