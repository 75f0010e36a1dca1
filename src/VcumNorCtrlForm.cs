/*
 * Builds a fixed-size window for typing a Vcum set value in hPa. It has public Update, Stop and
 * Hold buttons for the owning code to wire, and a Close button that only hides the window. The
 * text box starts from the stored VcumSV and accepts only digits, one decimal point and control
 * keys. A note at the bottom tells the user that pressing Update releases the hold state, so
 * Update is expected to cover both changing the value and leaving hold.
 */
namespace EPMonForVOSv201
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    class VcumNorCtrlForm : Form
    {
        InitialFile myInit;
        Language myLang;

        /// <summary>
        /// Public so the owning code can read the set value and attach handlers. None of these four
        /// controls gets a Click handler here.
        /// </summary>
        public TextBox TbSV;
        public Button BtnUpdate;
        public Button BtnStop;
        public Button BtnHold;
        private Button BtnClose;

        public VcumNorCtrlForm( InitialFile myInit, Language myLang)
        {
            this.myLang = myLang;
            this.myInit = myInit;
            // Manual start position makes the window open at (50, 150) instead of a position
            // Windows picks.
            this.StartPosition = FormStartPosition.Manual;
            this.Size = new Size(340, 160);
            this.Location = new Point(50, 150);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Text = myLang.Get_label(Language.Tag.ManualVcum);


            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;

            // ラベル
            Label myLab = new Label();
            myLab.Size = new Size(90,20);
            myLab.Location = new Point(10,10);
            myLab.Font = new Font("Arial", 14); 
            myLab.Text = "SV(hPa):";
            this.Controls.Add(myLab);

            Label myLabH = new Label();
            myLabH.Size = new Size(300,20);
            myLabH.Location = new Point(10,100);
            myLabH.Font = new Font("Arial", 11); 
            // This note matches how the owning code is expected to handle BtnUpdate. If the hold
            // release moves to another button, change the note too.
            myLabH.Text = "**[更新]でホールド状態を解除します。**";
            this.Controls.Add(myLabH);

            // テキストボックス
            TbSV = new TextBox();
            TbSV.Size = new Size(80, 40);
            TbSV.Location = new Point(100, 7);
            TbSV.Font = new Font("Arial", 14);
            // Fills in the saved Vcum set value unchanged. Only later typing goes through the key
            // filter.
            TbSV.Text = myInit.VcumSV;
            TbSV.TextAlign = HorizontalAlignment.Right;
            TbSV.KeyPress += new KeyPressEventHandler(textBox_KeyPress);
            this.Controls.Add(TbSV);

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

            // Hold is laid out between Stop and Close and shares Stop's red colors. Like Stop and
            // Update, it does nothing until the owning code attaches a handler.
            BtnHold = new Button();
            BtnHold.Size = new Size(80, 30);
            BtnHold.Location = new Point(120, 50);
            BtnHold.Font = new Font("Arial", 12);
            BtnHold.Text = myLang.Get_label(Language.Tag.Hold);
            BtnHold.ForeColor = Color.White;
            BtnHold.BackColor = Color.Red;
            this.Controls.Add(BtnHold);

            BtnClose = new Button();
            BtnClose.Size = new Size(80, 30);
            BtnClose.Location = new Point(220, 50);
            BtnClose.Font = new Font("Arial", 12);
            BtnClose.Text = myLang.Get_label(Language.Tag.Closed);
            BtnClose.ForeColor = Color.White;
            BtnClose.BackColor = Color.Blue;
            BtnClose.Click += new EventHandler(this.Btn_Clic);
            this.Controls.Add(BtnClose);


            this.ActiveControl = myLab;
        }
        /// <summary>
        /// Hiding rather than closing keeps this instance usable, so the owning code can show it
        /// again with the last typed value still there.
        /// </summary>
        private void Btn_Clic(object sender, EventArgs e)
        {
            this.Hide();
        }
        /// <summary>
        /// Uses the same filter as the temperature form. Control keys and digits pass, and a '.'
        /// passes only while the text has none. Every other character, including '-', is marked
        /// handled and never appears.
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
