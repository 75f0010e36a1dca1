/*
 * Draws a trend window: temperature PV and SV against a left scale and vacuum PV and SV against a
 * right scale, over a bottom time scale, in the colours of LineColor. The constructor places the
 * form from InitialFile values, builds the fill panel and three Axis strips, then shows the form.
 * Draw_Graph only swaps in the logger and invalidates. Graph_Paint reads the logger's sample list
 * and each Axis's myScl at paint time, so a scale changed through Change_Scal shows on the next
 * paint.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace EPMonForVOSv201
{
    /// <summary>
    /// トレンドグラフ画面
    /// </summary>
    class GraphicForm : Form
    {
        // 温度PV, 温度SV, 真空PV, 真空SV
        public static Color[] LineColor = { Color.Red, Color.Orange, Color.Blue, Color.LimeGreen };

        /// <summary>
        /// Temperature full scale from Lib.Get_TempScl; the stored default index "3" gives 200.
        /// </summary>
        public Axis myTemp;    // 温度軸（℃）
        /// <summary>
        /// Vacuum full scale in 1/100 hPa; the paint code and the labels divide by 100, so 500
        /// plots and reads as 5.
        /// </summary>
        public Axis myVcum;    // 真空軸（1/100 hPa）
        public Axis myTime;    // 時間軸（分）

        private Panel myGraph;
        private Logger myLogger;

        public GraphicForm(InitialFile myInit, Logger myLogger)
        {
            this.myLogger = myLogger;

            Text = "EPMon Graph";
            StartPosition = FormStartPosition.Manual;
            Location = new Point(Lib.Get_Val(myInit.GraphForm_Xpos, 350), Lib.Get_Val(myInit.GraphForm_Ypos, 10));
            Size = new Size(Lib.Get_Val(myInit.GraphForm_WW, 700), Lib.Get_Val(myInit.GraphForm_HH, 500));
            ControlBox = false;
            BackColor = Color.White;

            // Added before the axis panels: WinForms docks the last-added control first, so the
            // axes claim their edges and this Fill panel takes what remains.
            myGraph = new Panel();
            myGraph.Dock = DockStyle.Fill;
            myGraph.Paint += new PaintEventHandler(Graph_Paint);
            Controls.Add(myGraph);

            // The fallback 10 lies past every table's last index, so Get_Scl clamps it to the
            // largest scale.
            myTemp = new Axis(this, DockStyle.Left, Lib.Get_TempScl(Lib.Get_Val(myInit.TempScale, 10)), 1, "℃");
            myVcum = new Axis(this, DockStyle.Right, Lib.Get_VcumScl(Lib.Get_Val(myInit.VcumScale, 10)), 100, "hPa");
            myTime = new Axis(this, DockStyle.Bottom, Lib.Get_TimeScl(Lib.Get_Val(myInit.TimeScale, 10)), 1, "min");

            Show();
        }

        /// <summary>
        /// 再描画（一秒毎）
        /// </summary>
        public void Draw_Graph(Logger myLogger, StatusManeger myStatus)
        {
            this.myLogger = myLogger;
            myGraph.Invalidate();
        }

        private void Graph_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            int ww = myGraph.Width - 1;
            int hh = myGraph.Height - 1;

            // 目盛線
            for (int i = 0; i <= 5; i++)
            {
                g.DrawLine(Pens.LightGray, 0, hh * i / 5, ww, hh * i / 5);
                g.DrawLine(Pens.LightGray, ww * i / 5, 0, ww * i / 5, hh);
            }

            // 表示範囲のデータ
            List<float[]> data = myLogger.myData;
            // Number of samples across the full width; a 10-minute scale gives 600, so each sample
            // steps ww/600 pixels.
            int cnt = myTime.myScl * 60;
            // Only the newest cnt samples are plotted; with fewer samples, start is 0 and the
            // trace stops short of the right edge.
            int start = Math.Max(0, data.Count - cnt);
            float[] full = { myTemp.myScl, myTemp.myScl, myVcum.myScl / 100f, myVcum.myScl / 100f };

            for (int k = 0; k < 4; k++)
            {
                using (Pen pen = new Pen(LineColor[k], 2))
                {
                    for (int i = start + 1; i < data.Count; i++)
                    {
                        float v0 = data[i - 1][k], v1 = data[i][k];
                        if (float.IsNaN(v0) || float.IsNaN(v1)) continue;
                        // Worked case: with a temperature full scale of 200, a value of 50 gives y
                        // = hh - 0.25*hh, a quarter of the height up from the bottom; values above
                        // full scale go past the top.
                        g.DrawLine(pen, (float)(i - 1 - start) * ww / cnt, hh - v0 / full[k] * hh,
                            (float)(i - start) * ww / cnt, hh - v1 / full[k] * hh);
                    }
                }
            }
        }

        /// <summary>
        /// 軸（目盛パネル）
        /// </summary>
        public class Axis
        {
            public Panel myPanel;
            public int myScl;
            private int myDiv;
            private string myUnit;
            private GraphicForm myForm;

            public Axis(GraphicForm myForm, DockStyle dock, int scl, int div, string unit)
            {
                this.myForm = myForm;
                myScl = scl;
                myDiv = div;
                myUnit = unit;
                myPanel = new Panel();
                myPanel.Dock = dock;
                // Side docking uses only the width and bottom docking only the height, giving
                // 60-pixel side strips and a 30-pixel bottom strip.
                myPanel.Size = new Size(60, 30);
                myPanel.Paint += new PaintEventHandler(Scale_Paint);
                myForm.Controls.Add(myPanel);
            }

            /// <summary>
            /// フルスケール変更
            /// </summary>
            public void Change_Scal(int scl)
            {
                myScl = scl;
                myForm.myGraph.Invalidate();
            }

            private void Scale_Paint(object sender, PaintEventArgs e)
            {
                Graphics g = e.Graphics;
                bool vertical = myPanel.Dock != DockStyle.Bottom;
                // The time axis takes the graph panel's width and left offset so its labels sit
                // under the vertical gridlines.
                int len = vertical ? myPanel.Height - 1 : myForm.myGraph.Width - 1;
                int org = vertical ? 0 : myForm.myGraph.Left;
                int color = myPanel.Dock == DockStyle.Left ? 0 : 2;
                using (Brush brush = new SolidBrush(vertical ? LineColor[color] : Color.Black))
                using (Font font = new Font("Arial", 8))
                {
                    for (int i = 0; i <= 5; i++)
                    {
                        // Label for gridline i: a vacuum scale of 500 with div 100 gives 0 to 5; a
                        // time scale of 10 gives 0, 2, 4, 6, 8, 10.
                        string txt = ((float)myScl * i / 5 / myDiv).ToString("0.##");
                        // Positions are clamped so the end labels stay inside the strip instead of
                        // being cut off.
                        if (vertical)
                            g.DrawString(txt, font, brush, 2, Math.Min(len - len * i / 5, len - 12));
                        else
                            g.DrawString(txt, font, brush, Math.Min(org + len * i / 5, org + len - 24), 2);
                    }
                    g.DrawString(myUnit, font, brush, vertical ? 2 : org + len / 2 - 10, vertical ? 12 : 14);
                }
            }
        }
    }
}
