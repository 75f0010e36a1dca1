/*
 * Checks the serial link to the device through TestEnv, either against a device started with
 * env.Start_Oven and polled over a real port, or by feeding replies directly with env.Reply after
 * env.Connected. Each test covers one part: port setting, connecting and losing the link,
 * front-panel changes, readings, errors, leak, device-side runs and stops, and the two-stage
 * option.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace EPMonForVOSv201
{
    // Port setting, connect/disconnect, live monitoring, errors, leak, front panel, option.
    public class DeviceLinkTests
    {
        [Fact]
        public void Comm_setting_lists_the_stand_ins_port_and_update_sets_port_and_title()
        {
            using (TestEnv env = new TestEnv())
            {
                // The device is started on the given port name, so the setting window's list
                // contains it.
                env.Start_Oven("", "/dev/ttyACM9");
                MainForm main = env.Start();
                env.Setting(0, 0).myBtn.PerformClick();
                SettingPortForm form = env.Get<SettingPortForm>("mySettingComm");
                ComboBox comb = TestEnv.Get<ComboBox>(form, "myComb");
                // While the port setting window is open, the connect button is disabled.
                Assert.False(env.Setting(0, 1).Get_Ena());

                comb.SelectedIndex = comb.Items.IndexOf("/dev/ttyACM9");
                TestEnv.Get<Button[]>(form, "buttons")[0].PerformClick();
                Assert.Equal("/dev/ttyACM9", env.Init.Port);
                // Updating stores the port and shows it in the main window title.
                Assert.Equal("EPMon for VOS [ /dev/ttyACM9 ]", main.Text);

                // 一覧に無いポート名の入力（一覧の選択は外れる）
                comb.SelectedIndex = -1;
                comb.Text = "COM9";
                TestEnv.Get<Button[]>(form, "buttons")[0].PerformClick();
                // A name typed without a list selection is not taken, so the port stays as before.
                Assert.Equal("/dev/ttyACM9", env.Init.Port);

                TestEnv.Get<Button[]>(form, "buttons")[1].PerformClick();
                // After the second button and a message pump, both setting buttons are enabled
                // again.
                TestEnv.Pump(100);
                Assert.True(env.Setting(0, 0).Get_Ena());
                Assert.True(env.Setting(0, 1).Get_Ena());
            }
        }

        [Fact]
        public void Connect_polls_the_stand_in_and_disconnect_or_a_silent_device_return_to_not_connected()
        {
            using (TestEnv env = new TestEnv())
            {
                string port = env.Start_Oven();
                env.Start();
                env.Init.Port = port;
                env.Setting(0, 1).myBtn.PerformClick();
                // Pump waits up to 5000 ms for polling to fill both PV boxes.
                Assert.True(TestEnv.Pump(() => env.Text(0, 0).Text == "25.0" && env.Text(1, 0).Text == "1013", 5000));
                Assert.True(env.Status.Connect);
                Assert.True(env.Setting(0, 1).Get_Act());
                Assert.Contains(",Connect", env.History);

                env.Setting(0, 1).myBtn.PerformClick();
                Assert.False(env.Status.Connect);
                Assert.Contains(",Disconnected", env.History);
                // Disconnecting clears the displayed readings.
                Assert.Equal("", env.Text(0, 0).Text);
                TestEnv.Pump(100);

                env.Setting(0, 1).myBtn.PerformClick();
                Assert.True(TestEnv.Pump(() => env.Text(0, 0).Text == "25.0", 5000));
                // 再接続後も応答はそのコマンドの直後
                string[] lines = TestEnv.Get<ListBox>(env.USB, "myTraffic").Items.Cast<string>().ToArray();
                for (int i = 1; i < lines.Length; i++)
                    if (lines[i].StartsWith("<< ")) Assert.StartsWith(">> " + lines[i].Substring(3, 4), lines[i - 1]);

                // 温度コントロールの指令が装置に届き、装置のSVが表示される
                env.CtrlBtn(0, 0).myBtn.PerformClick();
                // The temperature start sent through the port reaches the device, whose SV comes
                // back into the SV box.
                Assert.True(TestEnv.Pump(() => env.Text(0, 1).Text == "40.0" && env.Status.Get_Now_Status().Contains("Temp:ON"), 5000));
                env.Stop_Oven();
                // Stopping the device leaves requests unanswered, which ends the connection with
                // CommFail and disables the start button.
                Assert.True(TestEnv.Pump(() => !env.Status.Connect, 5000));
                Assert.Contains(",CommFail", env.History);
                Assert.False(env.Setting(0, 1).Get_Act());
                Assert.False(env.CtrlBtn(0, 0).Get_Ena());
            }
        }

        [Fact]
        public void A_port_that_cannot_be_opened_gives_CommFail()
        {
            using (TestEnv env = new TestEnv())
            {
                env.Start();
                // No device uses this port name, so opening it fails.
                env.Init.Port = "/dev/ttyNONE";
                env.Setting(0, 1).myBtn.PerformClick();
                Assert.False(env.Status.Connect);
                Assert.Contains(",CommFail", env.History);
            }
        }

        [Fact]
        public void Front_panel_changes_on_the_stand_in_show_in_the_main_window_and_history()
        {
            using (TestEnv env = new TestEnv())
            {
                string port = env.Start_Oven("--temp-rate 100");
                env.Start();
                env.Init.Port = port;
                env.Setting(0, 1).myBtn.PerformClick();
                Assert.True(TestEnv.Pump(() => env.USB.myLoop > 2, 5000));

                // env.Panel acts on the device's front panel, and the main window picks up the
                // change by polling.
                env.Panel("temp on 80");
                Assert.True(TestEnv.Pump(() => env.Text(0, 1).Text == "80.0" && env.Text(0, 0).Text == "80.0", 5000));
                // A temperature start made on the panel is logged as ForcedTempRun.
                Assert.Contains(",ForcedTempRun", env.History);
                env.Panel("err 0012");
                Assert.True(TestEnv.Pump(() => env.Get<TextBox>("ErrBox").Text.Contains("0012"), 5000));
                env.Panel("leak on");
                Assert.True(TestEnv.Pump(() => env.History.Contains(",StartLeak"), 5000));
                env.Panel("temp off");
                env.Panel("leak off");
                // Both are turned off before this wait, so the two history lines may arrive in
                // either order.
                Assert.True(TestEnv.Pump(() => env.History.Contains(",StopLeak") && env.History.Contains(",ForcedTempStop"), 5000));
                Assert.Contains("Temp:OFF", env.Status.Get_Now_Status());
            }
        }

        [Fact]
        public void Readings_fill_the_main_window_only_while_connected()
        {
            using (TestEnv env = new TestEnv())
            {
                env.Start();
                env.Reply("GPV1:12345");
                // Before connecting, replies are ignored and the box stays empty.
                Assert.Equal("", env.Text(0, 0).Text);

                env.Connected();
                env.Reply("GSTA:3", "GPV1:12345", "GSV1:15000", "GPV2:5004", "GSV2:5000/7500");
                // GPV1:12345 shows as 123.5 and GSV1:15000 as 150.0, with one decimal, while PV
                // keeps 123.45.
                Assert.Equal("123.5", env.Text(0, 0).Text);
                Assert.Equal("150.0", env.Text(0, 1).Text);
                Assert.Equal("500", env.Text(1, 0).Text);
                // Vacuum shows as whole numbers: GPV2:5004 gives 500 while PV keeps 500.4, and
                // only the first part of GSV2:5000/7500 is shown.
                Assert.Equal("500", env.Text(1, 1).Text);
                Assert.Equal(new[] { "123.45", "500.4" }, env.Get<string[]>("PV"));

                // 制御中でなければSVは表示しない、コマンド送信待ちの間は応答を使わない
                env.Reply("GSTA:1", "GSV1:15000");
                Assert.Equal("", env.Text(0, 1).Text);
                // SSV1:100 waits in the send buffer, so the following GSTA:0 reply is unused and
                // VcumCtrl keeps its earlier value.
                env.USB.myFIFO.Set_Buff("SSV1:100");
                env.Reply("GSTA:0");
                Assert.True(env.Status.VcumCtrl);
            }
        }

        [Fact]
        public void Device_errors_show_and_clear_and_are_recorded_once()
        {
            using (TestEnv env = new TestEnv())
            {
                env.Start();
                env.Connected();
                // The same code arriving twice is shown once and written to history once.
                env.Reply("GERR:001A", "GERR:001A");
                Assert.Equal("Device error, code: 001A", env.Get<TextBox>("ErrBox").Text);
                Assert.Single(env.History.Split('\n'), l => l.Contains("001A"));
                env.Reply("GERR:0000");
                Assert.Equal("", env.Get<TextBox>("ErrBox").Text);
                env.Reply("GERR:zz");
                // An unreadable code gives ErrCode 0.
                Assert.Equal(0, env.Status.ErrCode);
            }
        }

        [Fact]
        public void Leak_disables_vacuum_and_sync_start_until_it_clears()
        {
            using (TestEnv env = new TestEnv())
            {
                env.Start();
                env.Connected();
                env.Reply("GSTA:8");
                // While GSTA:8 is reported, vacuum and sync start are disabled and a click sends
                // nothing.
                Assert.False(env.CtrlBtn(1, 0).Get_Ena());
                Assert.False(env.CtrlBtn(2, 0).Get_Ena());
                env.CtrlBtn(1, 0).myBtn.PerformClick();
                Assert.Empty(env.Sent());
                env.Reply("GSTA:0");
                Assert.True(env.CtrlBtn(1, 0).Get_Ena());
                Assert.Contains(",StartLeak", env.History);
                Assert.Contains(",StopLeak", env.History);
            }
        }

        [Fact]
        public void Device_runs_and_stops_are_recorded_when_idle_and_a_device_stop_ends_the_programs_control()
        {
            using (TestEnv env = new TestEnv())
            {
                env.Start();
                env.Connected();
                // With no control from this program, each device-side change is logged as a forced
                // run or stop, and both stops share one line.
                env.Reply("GSTA:2", "GSTA:3", "GSTA:0");
                Assert.Contains(",ForcedTempRun", env.History);
                Assert.Contains(",ForcedVcumRun", env.History);
                Assert.Contains(",ForcedVcumStop & ForcedTempStop", env.History);

                env.CtrlBtn(0, 0).myBtn.PerformClick();
                Assert.Equal(new[] { "ETMP:1:4000" }, env.Sent());
                Assert.Equal(StatusManeger.Controller.Temp, env.Status.myControl);
                env.Reply("GSTA:2", "GSTA:0");
                // A device stop of the control this program started clears myControl and
                // re-enables its start button.
                Assert.Equal(StatusManeger.Controller.NONE, env.Status.myControl);
                Assert.EndsWith(",ForcedTempStop", env.History.Trim());
                Assert.True(env.CtrlBtn(0, 0).Get_Ena());
                Assert.False(env.CtrlBtn(0, 0).Get_Act());
            }
        }

        [Fact]
        public void A_device_without_the_two_stage_option_hides_vacuum_and_sync_controls()
        {
            using (TestEnv env = new TestEnv())
            {
                env.Start();
                env.Connected();
                env.Reply("GOPT:1");
                Assert.True(env.Get<CheckBox>("mySV2Chk").Checked);
                env.Reply("GOPT:0");
                Assert.False(env.Get<CheckBox>("mySV2Chk").Checked);
                // The option reply is stored in the settings as the text false.
                Assert.Equal("false", env.Init.Option);
                Assert.False(env.CtrlBtn(1, 0).myBtn.Visible);
                // Without the option the vacuum start is hidden and the sync group disabled.
                Assert.False(env.Get<GroupBox>("CyncGroup").Enabled);
            }
        }
    }
}
