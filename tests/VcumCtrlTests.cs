using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace EPMonForVOSv201
{
    // Vacuum control, manual and program.
    public class VcumCtrlTests
    {
        [Fact]
        public void Manual_setting_run_update_hold_and_stop_send_their_commands()
        {
            using (TestEnv env = new TestEnv())
            {
                MainForm main = env.Start();
                env.Connected();
                // Button (1,2) opens the vacuum setting window; the SV is kept as typed and shown
                // in the group title.
                env.CtrlBtn(1, 2).myBtn.PerformClick();
                SettingVcumCtrlForm setting = env.Get<SettingVcumCtrlForm>("mySettingVcum");
                TestEnv.Get<TextBox>(setting, "myTbSV").Text = "300";
                TestEnv.Get<Button>(setting, "BtnSV").PerformClick();
                Assert.Equal("300", env.Init.VcumSV);
                Assert.Contains("Manual ( 300 )", main.myGroups[1].Text);
                TestEnv.Get<Button>(setting, "BtnClose").PerformClick();
                TestEnv.Pump(100);
                Assert.True(env.CtrlBtn(1, 0).Get_Ena());

                env.CtrlBtn(1, 0).myBtn.PerformClick();
                VcumNorCtrlForm form = env.Get<VcumNorCtrlForm>("myVcumNorForm");
                Assert.True(form.Visible);
                // Start sends the SV times 10: 300 → 3000.
                Assert.Equal(new[] { "EVCM:1:3000" }, env.Sent());

                form.TbSV.Text = "250";
                form.BtnUpdate.PerformClick();
                // Update sends the new SV in the same scale, 250 → 2500.
                Assert.Equal(new[] { "SSV2:2500" }, env.Sent());

                // After the device reports a vacuum PV of 7004, Hold is expected to send 7000 as
                // the new SV.
                env.Reply("GPV2:7004");
                form.BtnHold.PerformClick();
                Assert.Equal(new[] { "SSV2:7000" }, env.Sent());

                form.BtnStop.PerformClick();
                Assert.Equal(new[] { "EVCM:0" }, env.Sent());
                Assert.Contains(",Vcum Stop", env.History);

                // 設定ファイルの小数のSV
                env.Init.VcumSV = "250.4";
                env.CtrlBtn(1, 0).myBtn.PerformClick();
                Assert.Equal(new[] { "EVCM:1:2500" }, env.Sent());
            }
        }

        [Fact]
        public void Manual_stop_clears_the_device_sv_and_a_stop_on_the_device_closes_the_manual_window()
        {
            using (TestEnv env = new TestEnv())
            {
                string port = env.Start_Oven();
                env.Start();
                env.Init.Port = port;
                env.Setting(0, 1).myBtn.PerformClick();
                VcumNorCtrlForm form = env.Get<VcumNorCtrlForm>("myVcumNorForm");

                // 装置のSVの応答の直後に停止
                bool stop = true;
                // While stop is true, stop is clicked as soon as a status message arrives with the
                // receive buffer starting with GSV2:5000 and the manual window shown.
                env.USB.StatMsg += (s, e) =>
                {
                    if (stop && form.Visible && env.USB.Get_RcvBuff().StartsWith("GSV2:5000")) form.BtnStop.PerformClick();
                };
                env.CtrlBtn(1, 0).myBtn.PerformClick();
                // The stop must still be logged, and the vacuum SV text must go empty with SV[1]
                // back to "--", even though the SV reply arrived just before it.
                Assert.True(TestEnv.Pump(() => env.History.Contains(",Vcum Stop"), 5000));
                Assert.True(TestEnv.Pump(() => env.Text(1, 1).Text == "" && env.Get<string[]>("SV")[1] == "--", 3000));

                stop = false;
                env.CtrlBtn(1, 0).myBtn.PerformClick();
                // The second run is left alone, so the SV text shows the device's GSV2:5000 as
                // 500.
                Assert.True(TestEnv.Pump(() => env.Text(1, 1).Text == "500", 5000));
                env.Panel("vcum off");
                Assert.True(TestEnv.Pump(() => env.History.Contains(",ForcedVcumStop"), 5000));
                Assert.False(form.Visible);
                Assert.True(env.CtrlBtn(1, 2).Get_Ena());
            }
        }

        [Fact]
        public void Program_waits_for_temperature_sends_sv_with_time_and_steps_when_reached_and_timed_out()
        {
            // Program lines are temperature, vacuum SV and time, and "--" leaves a field unused;
            // no loop count line is given.
            using (TestEnv env = TestEnv.Start_Program("myPvcParam", new[] { "40,300,1", "--,200,--" }, init => init.VcumProgram = "true"))
            {
                VcumPrgCtrlMode mode = env.Get<VcumPrgCtrlMode>("myVcumPrg");
                VcumPrgCtrlForm form = env.Get<VcumPrgCtrlForm>("myVcumPrgForm");

                env.CtrlBtn(1, 0).myBtn.PerformClick();
                // Step one waits for the temperature: at 30.0 five ticks send nothing, and at 40.0
                // one tick starts it with SV 300 → 3000 and time 1 → 60.
                Set_PV(env, "30.0", "1013", "");
                env.Tick(mode, 5);
                Assert.Empty(env.Sent());
                Set_PV(env, "40.0", "1013", "");
                env.Tick(mode);
                Assert.Equal(new[] { "EVCM:1:3000:60" }, env.Sent());

                // A status reply and an SV reply with two values fill the slope SV text, where
                // 5000 shows as 500 hPa.
                env.Reply("GSTA:1", "GSV2:3000/5000");
                Assert.Equal("SlopeSV: 500hPa", form.TbSVs.Text);
                // Seventy ticks, longer than the step's time, keep the program running while the
                // vacuum PV is 1013. Once PV and SV read 300, the next tick moves to step 1.
                env.Tick(mode, 70);
                Assert.Equal(VcumPrgCtrlMode.Stat.Run, mode.myStatus);
                Set_PV(env, "40.0", "300", "300");
                env.Tick(mode);
                Assert.Equal(1, mode.myStep);

                env.Tick(mode);
                // Step two has no temperature, so the next tick sends its SV at once as SSV2:2000,
                // with no time.
                Assert.Equal(new[] { "SSV2:2000" }, env.Sent());
                Set_PV(env, "40.0", "200", "200");
                // Armed before the tick that reaches 200 and ends the program behind a modal box.
                List<string> boxes = TestEnv.Close_MessageBoxes();
                env.Tick(mode);
                Assert.Equal(new[] { "EVCM:0" }, env.Sent());
                Assert.Equal(new[] { "Information" }, boxes);
                Assert.False(form.Visible);
                Assert.Contains(",Vcum program stop", env.History);
            }
        }

        /// <summary>
        /// The temperature PV is text (0,0); the vacuum PV and SV are texts (1,0) and (1,1).
        /// </summary>
        private static void Set_PV(TestEnv env, string temp, string vcum, string sv)
        {
            env.Text(0, 0).Text = temp;
            env.Text(1, 0).Text = vcum;
            env.Text(1, 1).Text = sv;
        }

        [Fact]
        public void Program_without_steps_does_not_run_and_a_real_program_loaded_after_it_runs()
        {
            using (TestEnv env = new TestEnv())
            {
                string file = Path.Combine(env.Dir, "text.csv");
                File.WriteAllLines(file, new[] { "plain", "text" });
                // The ini in the test folder turns the vacuum program on and points VcumFile at a
                // file with no step lines.
                File.WriteAllLines(Path.Combine(env.Dir, "EPMon_VOS.ini"), new[] { "VcumProgram=true", "VcumFile=" + file });
                env.Start();
                env.Connected();
                VcumPrgCtrlMode mode = env.Get<VcumPrgCtrlMode>("myVcumPrg");
                env.CtrlBtn(1, 0).myBtn.PerformClick();
                // With no steps, the run button leaves the mode inactive.
                Assert.False(mode.Active);

                File.WriteAllLines(file, new[] { "50,300,1", "40,200,1" });
                env.Get<VcumPrgCtrlParam>("myPvcParam").Read_File(file);
                env.CtrlBtn(1, 0).myBtn.PerformClick();
                Set_PV(env, "50.0", "1013", "");
                // After a real file is read, a temperature of 50.0 meets step one's 50 on the
                // first tick.
                env.Tick(mode);
                Assert.Equal(new[] { "EVCM:1:3000:60" }, env.Sent());
            }
        }

        [Fact]
        public void Program_pause_restart_and_stop()
        {
            // Step one has no temperature, so the first tick starts it.
            using (TestEnv env = TestEnv.Start_Program("myPvcParam", new[] { "--,300,1" }, init => init.VcumProgram = "true"))
            {
                VcumPrgCtrlMode mode = env.Get<VcumPrgCtrlMode>("myVcumPrg");
                VcumPrgCtrlForm form = env.Get<VcumPrgCtrlForm>("myVcumPrgForm");
                env.CtrlBtn(1, 0).myBtn.PerformClick();
                env.Tick(mode);
                Assert.Equal(new[] { "EVCM:1:3000:60" }, env.Sent());

                // Pause stops the timer and a second click restarts it; both are logged.
                form.BtnPause.myBtn.PerformClick();
                Assert.False(mode.myTimer.Enabled);
                form.BtnPause.myBtn.PerformClick();
                Assert.True(mode.myTimer.Enabled);
                Assert.Contains(",Vcum Pause", env.History);
                Assert.Contains(",Vcum Restart", env.History);

                form.BtnStop.myBtn.PerformClick();
                Assert.Equal(new[] { "EVCM:0" }, env.Sent());
                // Stop also releases the controller in the status manager.
                Assert.Equal(StatusManeger.Controller.NONE, env.Status.myControl);
            }
        }

        [Fact]
        public void Setting_saves_and_reads_back_the_program_file()
        {
            using (TestEnv env = new TestEnv())
            {
                string file = Path.Combine(env.Dir, "vcum.csv");
                // The bad line keeps its place with every field "--", and the lone "50" is not
                // taken as a step.
                File.WriteAllLines(file, new[] { "40,300,1", "--,abc,--", "50" });
                env.Start();
                VcumPrgCtrlParam param = env.Get<VcumPrgCtrlParam>("myPvcParam");
                param.Read_File(file);
                Assert.Equal(2, param.LineCnt);
                Assert.Equal(new[] { "--", "--", "--" }, new[] { param.Get_Temp(1), param.Get_SV(1), param.Get_Time(1) });

                env.CtrlBtn(1, 2).myBtn.PerformClick();
                SettingVcumCtrlForm setting = env.Get<SettingVcumCtrlForm>("mySettingVcum");
                // Editing the view's SV cell and saving writes temperatures with one decimal and
                // an unused time as 0.
                setting.myView.Rows[1].Cells[1].Value = "150";
                param.Save_File(file, setting.myView);
                param.Read_File(file);
                Assert.Equal(new[] { "40.0,300,1", "--,150,0" }, File.ReadAllLines(file));
                // Read_File picks up the saved SV of 150.
                Assert.Equal("150", param.Get_SV(1));

                // 他で開かれていて書けないファイルへの上書き
                List<string> boxes = TestEnv.Close_MessageBoxes();
                // A handle that shares only reading blocks the save, which is expected to show one
                // message box.
                using (new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    param.Save_File(file, setting.myView);
                }
                Assert.Single(boxes);

                // 行の選択が無いままの挿入
                TestEnv.Get<ComboBox>(setting, "myComb").SelectedIndex = 1;
                TestEnv.Get<Button[]>(setting, "BtnView")[2].PerformClick();
                TestEnv.Get<Button[]>(setting, "BtnView")[0].PerformClick();
                Assert.Single(setting.myView.Rows);
            }
        }
    }
}
