/*
 * Checks what is kept across starts, namely window position, scales, port and set values saved to
 * EPMon_VOS.ini on close. It also checks which language labels and history entries use under a
 * given culture.
 */
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace EPMonForVOSv201
{
    // Start and exit, language, sleep prevention (Windows only; every Start() calls it).
    public class StartTests
    {
        [Fact]
        public void Start_opens_three_windows_and_exit_keeps_the_settings_for_the_next_start()
        {
            using (TestEnv env = new TestEnv())
            {
                MainForm main = env.Start();
                Assert.True(main.Visible);
                Assert.True(env.USB.Visible);
                Assert.True(env.Get<GraphicForm>("myGrahp").Visible);

                main.Location = new Point(40, 30);
                env.Get<TrackBar[]>("myTracks")[0].Value = 1;
                env.Get<TrackBar>("TimeTrack").Value = 4;
                env.Init.TempSV = "123.0";
                env.Init.Port = "/dev/ttyACM7";
                env.Init.VcumProgram = "true";
                main.Close();
                // Closing the main window writes the settings file in the test directory.
                Assert.True(File.Exists(Path.Combine(env.Dir, "EPMon_VOS.ini")));

                main = env.Start();
                Assert.Equal(new Point(40, 30), main.Location);
                Assert.Equal(1, env.Get<TrackBar[]>("myTracks")[0].Value);
                // TimeTrack value 4 gives a time scale of 60.
                Assert.Equal(60, env.Get<GraphicForm>("myGrahp").myTime.myScl);
                Assert.Equal("EPMon for VOS [ /dev/ttyACM7 ]", main.Text);
                Assert.Contains("123.0", main.myGroups[0].Text);
                // Both group labels are rebuilt from the saved settings.
                Assert.Contains("Program", main.myGroups[1].Text);
            }
        }

        [Fact]
        public void Labels_are_Japanese_under_a_Japanese_culture_and_English_otherwise()
        {
            // The culture is restored in finally so later tests run under the culture they started
            // with.
            CultureInfo before = Thread.CurrentThread.CurrentCulture;
            try
            {
                foreach (string culture in new[] { "ja-JP", "en-US" })
                {
                    Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
                    using (TestEnv env = new TestEnv())
                    {
                        env.Start();
                        // myBtn[1] is the exit button, labelled according to the culture.
                        Assert.Equal(culture == "ja-JP" ? "終了" : "Exit", env.Get<Button[]>("myBtn")[1].Text);
                        env.Connected();
                        // Restarting after close lets the history, written in the current
                        // language, be read back.
                        env.Main.Close();
                        env.Start();
                        Assert.Contains(culture == "ja-JP" ? ",接続" : ",Connect", env.History);
                    }
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = before;
            }
        }
    }
}
