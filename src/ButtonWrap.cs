/*
 * Wraps a WinForms Button so it acts as a two-position switch with an enabled flag and an on/off
 * flag. Every setter stores its flag and then calls Repaint, which maps the pair onto background
 * color, text color and one of two caption strings. The enabled flag only changes colors;
 * Button.Enabled is never touched, so clicks still reach any handler the caller attaches.
 */
using System.Windows.Forms;
using System.Drawing;

namespace EPMonForVOSv201
{
    /// <summary>
    /// ２状態に成るメカニカルスイッチを模擬するクラス
    /// </summary>
    class ButtonWrap
    {
        /// <summary>
        /// Public so owners can size it, place it, add it to a form and attach Click handlers
        /// directly.
        /// </summary>
        public Button myBtn;
        private bool myEna;
        private bool myAct;
        /// <summary>
        /// Caption shown while the switch is on; strNeg is shown while it is off, in both the
        /// enabled and the disabled look.
        /// </summary>
        private string strAct;
        private string strNeg;
        /// <summary>
        /// Shared by every instance: red means on, blue means off, and a Gainsboro background with
        /// Silver text means disabled whatever the on/off state.
        /// </summary>
        private static Color colorAct = Color.Red;
        private static Color colorNonAct = Color.Blue;
        private static Color colorDis = Color.Gainsboro;
        private static Color colorTextEna = Color.White;
        private static Color colorTextDis = Color.Silver;

        /// <summary>
        /// コンストラクタ
        /// 操作は状態は、有効／無効
        /// 表示状態は、ＯＮ／ＯＦＦ
        /// メカ的スイッチの動作を模倣して表示を模倣する
        /// </summary>
        public ButtonWrap(Button btn, bool ena, bool act, string actStr, string negStr)
        {
            myBtn = btn;
            myEna = ena;
            myAct = act;
            strAct = actStr;
            strNeg = negStr;
            // Set_Stat stores the same flags again and repaints, so the button shows its state as
            // soon as it is constructed.
            Set_Stat(ena, act);
            Repaint();
        }

        /// <summary>
        /// 表示状態を更新する
        /// </summary>
        private void Repaint()
        {
            // Truth table: enabled and on gives red with white text and strAct; enabled and off
            // gives blue with white text and strNeg; disabled gives gray with silver text, with
            // the caption still picked by the on/off flag.
            bool my_Ena = myEna;
            bool my_Act = myAct;

            if (my_Ena)
            {
                myBtn.ForeColor = colorTextEna;
                if (my_Act)
                {
                    myBtn.BackColor = colorAct;
                    myBtn.Text = strAct;
                }
                else
                {
                    myBtn.BackColor = colorNonAct;
                    myBtn.Text = strNeg;
                }
            }
            else
            {
                myBtn.ForeColor = colorTextDis;
                myBtn.BackColor = colorDis;
                if (my_Act)
                {
                    myBtn.Text = strAct;
                }
                else
                {
                    myBtn.Text = strNeg;
                }
            }
            // Refresh forces an immediate redraw instead of waiting for the next paint message.
            myBtn.Refresh();
        }
        
        /// <summary>
        /// ボタンの状態を指定する
        /// </summary>
        public void Set_Stat(bool ena, bool act)
        {
            // Both flags change before a single Repaint, so no half-updated look is drawn.
            myEna = ena;
            myAct = act;
            Repaint();
        }

        /// <summary>
        /// 操作有効／無効状態を書き込む
        /// </summary>
        public void Set_Ena(bool flag)
        {
            myEna = flag;
            Repaint();
        }

        /// <summary>
        /// ＯＮ／ＯＦＦ状態を書き込む
        /// </summary>
        public void Set_Act(bool flag)
        {
            myAct = flag;
            Repaint();
        }

        /// <summary>
        /// 操作有効／無効状態を読み込む
        /// 操作が有効か無効かを自分で判断してからsetStatしないとコンフリクトする
        /// </summary>
        public bool Get_Ena()
        {
            return myEna;
        }

        /// <summary>
        /// ＯＮ／ＯＦＦ状態を読み込む
        /// </summary>
        public bool Get_Act()
        {
            return myAct;
        }

        /// <summary>
        /// 表示する
        /// </summary>
        public void Show()
        {
            // Visibility is separate from the enabled and on/off flags, which keep their values
            // while the button is hidden.
            myBtn.Visible = true;
        }

        /// <summary>
        /// 表示をやめる
        /// </summary>
        public void Hiden()
        {
            myBtn.Visible = false;
        }
    }
}
