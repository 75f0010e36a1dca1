/*
 * Runs the sync program end to end through TestEnv: each test writes program lines to a file,
 * starts the application and checks the commands sent to the device, the controller state, the
 * buttons and the history. env.Reply feeds device replies, and env.Tick(mode, n) runs the program
 * timer n times, with one minute counted as sixty ticks.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace EPMonForVOSv201
{
    // The sync program.
    public class CyncCtrlTests
    {
        /// <summary>
        /// Fills the main window's boxes, where the first index picks temperature (0) or vacuum (1)
        /// and the second picks PV (0) or SV (1).
        /// </summary>
        private static void Set_Val(TestEnv env, string sv1, string pv1, string sv2, string pv2)
        {
            env.Text(0, 1).Text = sv1;
            env.Text(0, 0).Text = pv1;
            env.Text(1, 1).Text = sv2;
            env.Text(1, 0).Text = pv2;
        }

        [Fact]
        public void Program_run_from_its_setting_window_steps_through_temperature_vacuum_both_and_time_steps()
        {
            // Four steps: temperature only, vacuum for one minute, both together, then a
            // one-minute wait.
            using (TestEnv env = TestEnv.Start_Program("myCyncParam", new[] { "40,--,--,Temp", "--,300,1,Vcum", "50,200,--,Temp&Vcum", "--,--,1,Temp" }, init => { }))
            {
                CyncCtrlMode mode = env.Get<CyncCtrlMode>("myCync");
                env.CtrlBtn(2, 2).myBtn.PerformClick();
                SettingCyncCtrlForm setting = env.Get<SettingCyncCtrlForm>("mySettingCync");
                Assert.False(setting.BtnCtrl[0].Get_Ena());
                setting.BtnCtrl[1].myBtn.PerformClick();
                Assert.True(env.Get<CyncCtrlForm>("myCyncForm").Visible);
                // Step 0 has no vacuum value, so only the temperature command is sent, with 40
                // going out as 4000.
                Assert.Equal(new[] { "ETMP:1:4000" }, env.Sent());
                Assert.Equal(StatusManeger.Controller.Cync, env.Status.myControl);
                Assert.False(env.CtrlBtn(0, 0).Get_Ena());

                Set_Val(env, "40.0", "39.5", "", "1013");
                // With PV still 0.5 below SV, the eleventh tick moves on to the vacuum step, sent
                // as 3000 and 60 seconds.
                env.Tick(mode, 10);
                Assert.Empty(env.Sent());
                env.Tick(mode);
                Assert.Equal(new[] { "EVCM:1:3000:60" }, env.Sent());

                Set_Val(env, "40.0", "40.0", "300", "300");
                // Once vacuum PV equals SV the step's minute runs, and the 60th tick starts step
                // 2.
                env.Tick(mode, 59);
                Assert.Empty(env.Sent());
                env.Tick(mode);
                // Both controls are already on, so step 2 only changes set values, and its missing
                // time goes out as 0.
                Assert.Equal(new[] { "SSV1:5000", "SSV2:2000:0" }, env.Sent());

                Set_Val(env, "50.0", "50.0", "200", "250");
                env.Tick(mode, 20);
                Set_Val(env, "50.0", "50.0", "200", "200");
                env.Tick(mode);
                Assert.Equal(3, mode.myStep);

                env.Tick(mode, 59);
                // This collects boxes opened after the call, so it comes before the tick that ends
                // the program.
                List<string> boxes = TestEnv.Close_MessageBoxes();
                env.Tick(mode);
                // At the end vacuum is stopped before temperature.
                Assert.Equal(new[] { "EVCM:0", "ETMP:0" }, env.Sent());
                Assert.Equal(new[] { "Information" }, boxes);
                Assert.Contains(",Cync Stop", env.History);

                env.Reply("GSTA:3", "GSTA:0");
                Assert.True(env.CtrlBtn(2, 0).Get_Ena());
                Assert.False(env.CtrlBtn(2, 0).Get_Act());
                Assert.True(env.CtrlBtn(0, 0).Get_Ena());

                // 終了後の再実行も開始指令から
                env.CtrlBtn(2, 0).myBtn.PerformClick();
                Assert.Equal(new[] { "ETMP:1:4000" }, env.Sent());
            }
        }

        [Fact]
        public void Run_from_the_main_window_pauses_restarts_and_stops_both_controls()
        {
            using (TestEnv env = TestEnv.Start_Program("myCyncParam", new[] { "50,200,5,Temp&Vcum" }, init => { }))
            {
                CyncCtrlMode mode = env.Get<CyncCtrlMode>("myCync");
                CyncCtrlForm form = env.Get<CyncCtrlForm>("myCyncForm");
                env.CtrlBtn(2, 0).myBtn.PerformClick();
                // Step 0 sets both values, so both start commands go out, with the five minutes
                // sent as 300.
                Assert.Equal(new[] { "ETMP:1:5000", "EVCM:1:2000:300" }, env.Sent());
                Assert.Contains(",Cync Start", env.History);

                form.BtnPause.myBtn.PerformClick();
                // Pause stops the program timer, and a second press restarts it.
                Assert.False(mode.myTimer.Enabled);
                form.BtnPause.myBtn.PerformClick();
                Assert.True(mode.myTimer.Enabled);

                // Pressing the start button again during a run stops both controls, vacuum first.
                env.CtrlBtn(2, 0).myBtn.PerformClick();
                Assert.Equal(new[] { "EVCM:0", "ETMP:0" }, env.Sent());
                Assert.Equal(StatusManeger.Controller.NONE, env.Status.myControl);
            }
        }

        [Fact]
        public void A_stop_on_the_device_ends_the_program()
        {
            using (TestEnv env = TestEnv.Start_Program("myCyncParam", new[] { "50,200,5,Temp&Vcum" }, init => { }))
            {
                // 指令した温度、真空のどちらが装置で止まっても終了
                foreach (string stop in new[] { "GSTA:1", "GSTA:2" })
                {
                    env.CtrlBtn(2, 0).myBtn.PerformClick();
                    env.Sent();
                    env.Reply("GSTA:3", "GSTA:3");
                    Assert.True(env.Get<CyncCtrlMode>("myCync").Active);
                    env.Reply(stop);
                    Assert.False(env.Get<CyncCtrlMode>("myCync").Active);
                    // The device has already stopped, so ending the program sends no stop command.
                    Assert.Empty(env.Sent());
                    env.Reply("GSTA:0");
                }
                Assert.Equal(2, env.History.Split('\n').Count(l => l.Contains(",CyncCtrlForcedStop")));
            }
        }

        [Fact]
        public void Program_file_reading_fills_missing_fields_and_saving_writes_the_grid()
        {
            using (TestEnv env = TestEnv.Start_Program("myCyncParam", new[] { "40,300,2,Vcum", "50,100,3,Fast", "60" }, init => { }))
            {
                CyncCtrlParam param = env.Get<CyncCtrlParam>("myCyncParam");
                // The one-field line is not counted, and the unknown priority Fast is read as
                // Temp.
                Assert.Equal(2, param.LineCnt);
                Assert.Equal("Vcum", param.Get_Pri(0));
                Assert.Equal("Temp", param.Get_Pri(1));

                string file = Path.Combine(env.Dir, "short.csv");
                File.WriteAllLines(file, new[] { "40,300" });
                param.Read_File(file);
                Assert.Equal(0, param.LineCnt);
                Assert.Equal(new[] { "40.0", "--", "--" }, new[] { param.Get_SV1(0), param.Get_SV2(0), param.Get_Time(0) });

                param.Read_File(Path.Combine(env.Dir, "program.csv"));
                env.CtrlBtn(2, 2).myBtn.PerformClick();
                SettingCyncCtrlForm setting = env.Get<SettingCyncCtrlForm>("mySettingCync");
                param.Save_File(file, TestEnv.Get<DataGridView>(setting, "myView"));
                // Saving writes the grid with temperature to one decimal and Fast already replaced
                // by Temp.
                Assert.Equal(new[] { "40.0,300,2,Vcum", "50.0,100,3,Temp" }, File.ReadAllLines(file));

                // 他で開かれていて書けないファイルへの上書き
                List<string> boxes = TestEnv.Close_MessageBoxes();
                env.Init.CyncFile = file;
                // Opening the file with read-only sharing makes the save fail, which shows exactly
                // one message box.
                using (new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    param.Save_File(file, TestEnv.Get<DataGridView>(setting, "myView"));
                }
                Assert.Single(boxes);

                // 行の選択が無いままの挿入
                TestEnv.Get<ButtonWrap[]>(setting, "BtnView")[2].myBtn.PerformClick();
                TestEnv.Get<ButtonWrap[]>(setting, "BtnView")[0].myBtn.PerformClick();
                // After Clear, Insert with no current cell adds nothing, leaving only the new-row
                // placeholder.
                Assert.Single(TestEnv.Get<DataGridView>(setting, "myView").Rows);
            }
        }
    }
}
