/*
 * Read-only window listing history lines, filled once from a text block and extended by Add_Msg;
 * when the user closes it, it is only hidden, so the same instance can be reopened.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EPMonForVOSv201
{
    /// <summary>
    /// 履歴画面
    /// </summary>
    class History_Form : Form
    {
        public TextBox myText;

        public History_Form(string history)
        {
            Text = "History";
            StartPosition = FormStartPosition.Manual;
            Location = new Point(100, 100);
            Size = new Size(500, 400);

            myText = new TextBox();
            myText.Multiline = true;
            myText.ReadOnly = true;
            myText.ScrollBars = ScrollBars.Vertical;
            myText.Dock = DockStyle.Fill;
            myText.TabStop = false;     // 表示時に全選択しない
            // Line endings are normalized first so that lone '\n' breaks also show as line breaks
            // in the TextBox.
            myText.Text = history.Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
            Controls.Add(myText);

            // 閉じても破棄せずに隠す
            FormClosing += (sender, e) =>
            {
                // Only a user close is turned into a hide; other close reasons, such as
                // application shutdown, let the form close.
                if (e.CloseReason != CloseReason.UserClosing) return;
                e.Cancel = true;
                Hide();
            };
        }

        /// <summary>
        /// 履歴の追加（履歴ファイルと同じ書式）
        /// </summary>
        public void Add_Msg(string msg)
        {
            myText.AppendText(DateTime.Now.ToString() + "," + msg + Environment.NewLine);
        }
    }
}
