/*
 * Checks recording to a CSV file, the temperature graph, and the information and history windows.
 * env.Call runs the main window's one-second handler OneSec_Cyclic directly, so recording and
 * drawing advance without waiting. Has_Line reads the graph's pixels to find where the temperature
 * line sits.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace EPMonForVOSv201
{
    // Recording, graph, history and information.
    public class RecordTests
    {
        [Fact]
        public void Recording_writes_the_header_and_a_row_every_interval_until_stopped()
        {
            using (TestEnv env = new TestEnv())
            {
                env.Start();
                env.Setting(1, 0).myBtn.PerformClick();
                SettingRecordingForm setting = env.Get<SettingRecordingForm>("mySettingRecording");
                TestEnv.Get<NumericUpDown>(setting, "numeric").Value = 2;
                TestEnv.Get<Button[]>(setting, "buttons")[0].PerformClick();
                // The interval is stored as text after the first button.
                Assert.Equal("2", env.Init.RecIntervol);
                TestEnv.Get<Button[]>(setting, "buttons")[1].PerformClick();
                env.Init.RecFile = Path.Combine(env.Dir, "rec.csv");

                env.Connected();
                env.Reply("GSTA:2", "GPV1:4550", "GSV1:5000", "GPV2:10130");
                env.Setting(1, 1).myBtn.PerformClick();
                Assert.True(env.Status.Rec);
                for (int i = 0; i < 4; i++) env.Call("OneSec_Cyclic", null, EventArgs.Empty);
                env.Setting(1, 1).myBtn.PerformClick();
                Assert.False(env.Status.Rec);

                string[] lines = File.ReadAllLines(env.Init.RecFile);
                // With interval 2, four one-second calls write two rows under the header.
                Assert.Equal(3, lines.Length);
                Assert.Equal("Data:Time,TempPV('c),TempSV('c),VcumPV(hPa),VcumSV(hPa)", lines[0]);
                // GPV1:4550 is written as 45.50 with two decimals and GPV2:10130 as 1013.0, while
                // the vacuum SV column holds -- here.
                Assert.Matches(@"^\d{4}/\d\d/\d\d \d\d:\d\d:\d\d,45\.50,50\.0,1013\.0,--$", lines[1]);
            }
        }

        [Fact]
        public void Graph_draws_the_temperature_each_second_and_the_scale_bar_changes_it()
        {
            using (TestEnv env = new TestEnv())
            {
                env.Start();
                env.Get<TrackBar[]>("myTracks")[0].Value = 3;
                env.Connected();
                env.Reply("GPV1:10000");
                for (int i = 0; i < 3; i++) env.Call("OneSec_Cyclic", null, EventArgs.Empty);
                GraphicForm graph = env.Get<GraphicForm>("myGrahp");
                // PV 10000 shows as 100.0, which at scale setting 3 lies at half height.
                Assert.True(Has_Line(graph, 0.5));

                env.Get<TrackBar[]>("myTracks")[0].Value = 1;
                Assert.Equal(100, graph.myTemp.myScl);
                Assert.Equal("1", env.Init.TempScale);
                Assert.False(Has_Line(graph, 0.5));
                // At setting 1 the scale is 100, so 100.0 lies on the top edge.
                Assert.True(Has_Line(graph, 0.0));
            }
        }

        // 温度PVの色が、グラフ左端の高さ（上からの割合）にあるか
        private static bool Has_Line(GraphicForm graph, double part)
        {
            Panel panel = TestEnv.Get<Panel>(graph, "myGraph");
            using (Bitmap bmp = new Bitmap(panel.Width, panel.Height))
            {
                panel.DrawToBitmap(bmp, new Rectangle(0, 0, panel.Width, panel.Height));
                // For example, a panel 201 pixels high with part 0.5 gives y = 100, and rows 98 to
                // 102 of column 1 are checked, clamped to the panel.
                int y = (int)((panel.Height - 1) * part);
                for (int dy = -2; dy <= 2; dy++)
                {
                    int yy = Math.Min(Math.Max(y + dy, 0), panel.Height - 1);
                    // Only the first series colour counts, the colour of the temperature PV line.
                    if (bmp.GetPixel(1, yy).ToArgb() == GraphicForm.LineColor[0].ToArgb()) return true;
                }
                return false;
            }
        }

        [Fact]
        public void Information_shows_the_version_and_opens_the_history_of_this_and_earlier_runs()
        {
            using (TestEnv env = new TestEnv())
            {
                string file = Path.Combine(env.Dir, "EPMon_VOS.TXT");
                // A history line from an earlier run, so the test can see that it is kept.
                File.WriteAllText(file, "2026/01/01 10:00:00,Connect\r\n");
                MainForm main = env.Start();
                env.Connected();
                env.Get<Button[]>("myBtn")[0].PerformClick();
                Information_Form info = env.Get<Information_Form>("myInfo");
                Assert.True(info.Visible);
                Assert.Contains(info.Controls.Cast<Control>(), c => c.Text.Contains("Ver.2.03.W11"));
                TestEnv.Get<Button>(info, "BtnHistory").PerformClick();
                History_Form history = env.Get<History_Form>("myHis_Form");
                Assert.True(history.Visible);
                Assert.StartsWith("2026/01/01 10:00:00,Connect", history.myText.Text);
                // The history window shows the earlier line first and this run's connect last.
                Assert.EndsWith(",Connect", history.myText.Text.Trim());
                main.Close();

                env.Start();
                Assert.StartsWith("2026/01/01 10:00:00,Connect", env.History);
                // Closing while connected adds a Disconnected line, making three lines with the
                // earlier one and Connect.
                Assert.EndsWith(",Disconnected", env.History.Trim());
                Assert.Equal(3, File.ReadAllLines(file).Length);
            }
        }
    }
}
