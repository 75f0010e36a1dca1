/*
 * Drives MainForm's temperature controls through TestEnv. Buttons are clicked in code, mode timers
 * are ticked by hand, and the asserts read the commands queued for the device, the stored settings
 * and the history text. Each test builds its own TestEnv, so the folder, ini file and forms start
 * fresh. The normal-mode test covers the setting window, start, SV update, a device reply and
 * stop. The program tests cover step timing, temperature settling, loop counting, pausing, empty
 * programs and the program file's read and save rules.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace EPMonForVOSv201
{
    // Temperature control, normal and program.
    public class TempCtrlTests
    {
        [Fact]
        public void Normal_setting_run_update_resend_and_stop_send_their_commands()
        {
            using (TestEnv env = new TestEnv())
            {
                MainForm main = env.Start();
                env.Connected();
                // Button (0,2) opens the temperature setting window; the typed 55.54 is kept as
                // 55.5, with one decimal, and shown in the group title.
                env.CtrlBtn(0, 2).myBtn.PerformClick();
                SettingTempCtrlForm setting = env.Get<SettingTempCtrlForm>("mySettingTemp");
                TestEnv.Get<TextBox>(setting, "myTbSV").Text = "55.54";
                TestEnv.Get<ButtonWrap>(setting, "BtnSV").myBtn.PerformClick();
                Assert.Equal("55.5", env.Init.TempSV);
                Assert.Contains("Normal ( 55.5 )", main.myGroups[0].Text);
                TestEnv.Get<Button>(setting, "BtnClose").PerformClick();
                // Pump lets the close handlers run, so the run button (0,0) is enabled before it
                // is checked.
                TestEnv.Pump(100);
                Assert.True(env.CtrlBtn(0, 0).Get_Ena());

                env.CtrlBtn(0, 0).myBtn.PerformClick();
                TempNorCtrlForm form = env.Get<TempNorCtrlForm>("myTempNorForm");
                Assert.True(form.Visible);
                // Start carries the SV times 100: 55.5 gives 5550.
                Assert.Equal(new[] { "ETMP:1:5550" }, env.Sent());

                form.myTbSV.Text = "60";
                form.BtnUpdate.PerformClick();
                // An update sends the new SV in the same scale, 60 → 6000, and also stores it as
                // 60.0 in the settings.
                Assert.Equal(new[] { "SSV1:6000" }, env.Sent());
                Assert.Equal("60.0", env.Init.TempSV);

                // A reported SV of 59.0 that differs from the 60.0 in use makes one tick queue
                // SSV1:6000 again.
                env.Reply("GSTA:2", "GSV1:5900");
                env.Tick(env.Get<TempNorCtrlMode>("myTempNor"));
                Assert.Equal(new[] { "SSV1:6000" }, env.Sent());

                form.BtnStop.PerformClick();
                Assert.Equal(new[] { "ETMP:0" }, env.Sent());
                Assert.False(form.Visible);
                Assert.Contains(",Temp Stop", env.History);
            }
        }

        [Fact]
        public void Program_steps_through_each_loop_waits_for_a_settled_temperature_and_finishes()
        {
            // Program lines are SV, time and priority, and the last line is the loop count, so
            // these two steps run twice.
            using (TestEnv env = TestEnv.Start_Program("myPtcParam", new[] { "50,1,Time", "60,1,Temp", "2" }, init => init.TempProgram = "true"))
            {
                TempPrgCtrlMode mode = env.Get<TempPrgCtrlMode>("myTempPrg");

                env.CtrlBtn(0, 0).myBtn.PerformClick();
                // Start sends step one's SV, 50.0 → 5000.
                Assert.Equal(new[] { "ETMP:1:5000" }, env.Sent());
                Set_Temp(env, "50.0", "50.0");
                // With PV equal to SV, a one-minute step takes 60 ticks: 59 send nothing and the
                // 60th moves to step two.
                env.Tick(mode, 59);
                Assert.Empty(env.Sent());
                env.Tick(mode);
                Assert.Equal(new[] { "SSV1:6000" }, env.Sent());

                // Temp優先: PVがSVに30秒落ち着くまで時間を数えない
                Set_Temp(env, "60.0", "20.0");
                // A PV far below SV for 100 ticks does not move the step on. A PV of 59.5 counts
                // as settled, and the step then ends on the 89th tick rather than the 60th,
                // because the settling time comes first.
                env.Tick(mode, 100);
                Set_Temp(env, "60.0", "59.5");
                env.Tick(mode, 88);
                Assert.Empty(env.Sent());
                env.Tick(mode);
                Assert.Equal(new[] { "SSV1:5000" }, env.Sent());
                // Going back to step one starts the second loop, shown as 2 / 2.
                Assert.Equal("2 / 2", env.Get<TempPrgCtrlForm>("myTempPrgForm").myLoopBox.Text);

                Set_Temp(env, "50.0", "50.0");
                env.Tick(mode, 60);
                Assert.Equal(new[] { "SSV1:6000" }, env.Sent());
                Set_Temp(env, "60.0", "60.0");
                env.Tick(mode, 88);
                // The closer must be armed before the tick that ends the program, because that
                // tick blocks in a modal box until the timer closes it; the list is filled at that
                // point.
                List<string> boxes = TestEnv.Close_MessageBoxes();
                env.Tick(mode);
                Assert.Equal(new[] { "ETMP:0" }, env.Sent());
                Assert.Equal(new[] { "Information" }, boxes);
                Assert.Equal(TempPrgCtrlMode.Stat.Stop, mode.myStatus);
                // Finishing also releases the controller in the status manager.
                Assert.Equal(StatusManeger.Controller.NONE, env.Status.myControl);
                Assert.Contains(",Temp program stop", env.History);
            }
        }

        /// <summary>
        /// SV goes to text (0,1) and PV to text (0,0) of the temperature group.
        /// </summary>
        private static void Set_Temp(TestEnv env, string sv, string pv)
        {
            env.Text(0, 1).Text = sv;
            env.Text(0, 0).Text = pv;
        }

        [Fact]
        public void Program_step_without_sv_only_waits_its_time_and_a_program_ending_on_one_finishes()
        {
            // A step with SV "--" queues nothing at all, neither on start nor on finish. With Temp
            // priority it still takes only 60 ticks, since there is no SV to settle on.
            using (TestEnv env = TestEnv.Start_Program("myPtcParam", new[] { "--,1,Temp", "1" }, init => init.TempProgram = "true"))
            {
                TempPrgCtrlMode mode = env.Get<TempPrgCtrlMode>("myTempPrg");
                env.CtrlBtn(0, 0).myBtn.PerformClick();
                env.Tick(mode, 59);
                List<string> boxes = TestEnv.Close_MessageBoxes();
                env.Tick(mode);
                Assert.Empty(env.Sent());
                Assert.Equal(new[] { "Information" }, boxes);
                Assert.Contains(",Temp program stop", env.History);
            }
        }

        [Fact]
        public void Program_without_steps_starts_and_does_not_run_and_a_real_program_loaded_after_it_runs()
        {
            using (TestEnv env = new TestEnv())
            {
                // The ini in the test folder turns the program on and points TempFile at a file
                // with no valid step lines, so the program loads empty.
                string file = Path.Combine(env.Dir, "text.csv");
                File.WriteAllLines(file, new[] { "plain", "text" });
                File.WriteAllLines(Path.Combine(env.Dir, "EPMon_VOS.ini"), new[] { "TempProgram=true", "TempFile=" + file });
                env.Start();
                env.Connected();
                env.CtrlBtn(0, 0).myBtn.PerformClick();
                // With no steps, the run button queues nothing and the mode stays inactive.
                Assert.Empty(env.Sent());
                Assert.False(env.Get<TempPrgCtrlMode>("myTempPrg").Active);

                File.WriteAllLines(file, new[] { "45.0,1,Temp", "60.0,1,Time", "2" });
                // Reading a real file afterwards is enough: the same button then starts it with
                // 45.0 → 4500.
                env.Get<TempPrgCtrlParam>("myPtcParam").Read_File(file);
                env.CtrlBtn(0, 0).myBtn.PerformClick();
                Assert.Equal(new[] { "ETMP:1:4500" }, env.Sent());
            }
        }

        [Fact]
        public void Program_pause_stops_the_clock_and_stop_sends_ETMP_0()
        {
            using (TestEnv env = new TestEnv())
            {
                env.Start();
                env.Init.TempProgram = "true";
                env.Connected();
                TempPrgCtrlMode mode = env.Get<TempPrgCtrlMode>("myTempPrg");
                TempPrgCtrlForm form = env.Get<TempPrgCtrlForm>("myTempPrgForm");
                env.CtrlBtn(0, 0).myBtn.PerformClick();
                // Drains the start commands so that only the stop's command is checked later.
                env.Sent();

                // Pause stops the mode timer and marks the button active; a second click restarts
                // the timer.
                form.BtnPause.myBtn.PerformClick();
                Assert.False(mode.myTimer.Enabled);
                Assert.True(form.BtnPause.Get_Act());
                form.BtnPause.myBtn.PerformClick();
                Assert.True(mode.myTimer.Enabled);

                form.BtnStop.myBtn.PerformClick();
                Assert.Equal(new[] { "ETMP:0" }, env.Sent());
                Assert.False(mode.Active);
            }
        }

        [Fact]
        public void Program_file_keeps_its_steps_and_loop_count_through_save_and_read()
        {
            using (TestEnv env = new TestEnv())
            {
                string file = Path.Combine(env.Dir, "temp.csv");
                // Invalid fields don't drop the line: "x" becomes "--" and "y" becomes 1, while
                // valid SVs are shown with one decimal.
                File.WriteAllLines(file, new[] { "50,1,Time", "x,y,Temp", "70" });
                env.Start();
                TempPrgCtrlParam param = env.Get<TempPrgCtrlParam>("myPtcParam");
                param.Read_File(file);
                Assert.Equal(2, param.LineCnt);
                Assert.Equal(new[] { "50.0", "1", "Time" }, new[] { param.Get_SV(0), param.Get_Time(0), param.Get_Pri(0) });
                Assert.Equal(new[] { "--", "1", "Temp" }, new[] { param.Get_SV(1), param.Get_Time(1), param.Get_Pri(1) });
                Assert.Equal(70, param.Get_LoopCnt());

                env.CtrlBtn(0, 2).myBtn.PerformClick();
                SettingTempCtrlForm setting = env.Get<SettingTempCtrlForm>("mySettingTemp");
                // Init_View fills the setting view from the loaded steps. Saving it with loop
                // count 3 rewrites the file in the same shape.
                setting.Init_View();
                param.Save_File(file, setting.myView, "3");
                Assert.Equal(new[] { "50.0,1,Time", "--,1,Temp", "3" }, File.ReadAllLines(file));

                // 他で開かれていて書けないファイルへの上書き
                List<string> boxes = TestEnv.Close_MessageBoxes();
                // A handle that shares only reading blocks the write. Save_File is expected to
                // show one message box, and no exception may escape.
                using (new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    param.Save_File(file, setting.myView, "4");
                }
                Assert.Single(boxes);

                // 行の選択が無いままの挿入
                env.Init.TempFile = file;
                // With combo index 1 and no row selected, pressing BtnView[2] and then [0] must
                // leave exactly one row.
                TestEnv.Get<ComboBox>(setting, "myComb").SelectedIndex = 1;
                TestEnv.Get<ButtonWrap[]>(setting, "BtnView")[2].myBtn.PerformClick();
                TestEnv.Get<ButtonWrap[]>(setting, "BtnView")[0].myBtn.PerformClick();
                Assert.Single(setting.myView.Rows);

                // A missing file leaves one line and clears TempFile; TempFile was set above so
                // that the clearing can be seen.
                param.Read_File(Path.Combine(env.Dir, "none.csv"));
                Assert.Equal(1, param.LineCnt);
                Assert.Equal("", env.Init.TempFile);
            }
        }
    }
}
