using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EPMonForVOSv201
{
    /// <summary>
    /// The program as Program.Main joins it, in a fresh folder, with reflection into MainForm's parts.
    /// </summary>
    public class TestEnv : IDisposable
    {
        public const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        /// <summary>
        /// Root is the first folder holding stubs/oven.py, found by going up from the test
        /// binaries.
        /// </summary>
        public static readonly string Root = Find_Root();
        public string Dir;
        internal MainForm Main;
        private Process myOven;
        /// <summary>
        /// Static so that Dispose can stop a closer whose box never appeared.
        /// </summary>
        private static Timer myBoxTimer;

        public TestEnv()
        {
            Dir = Path.Combine(Path.GetTempPath(), "epmon-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            // MainForm opens files such as EPMon_VOS.ini by relative path, so tests write them
            // into Dir before Start.
            Environment.CurrentDirectory = Dir;
        }

        private static string Find_Root()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs", "oven.py"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }

        internal MainForm Start()
        {
            Main = new MainForm();
            Main.Show();
            // Pumping lets the load and shown handlers finish before tests touch the form.
            Pump(200);
            return Main;
        }

        /// <summary>プログラムファイルを書いて起動し、パラメータに読み込んで接続した状態</summary>
        internal static TestEnv Start_Program(string param, string[] program, Action<InitialFile> mode)
        {
            TestEnv env = new TestEnv();
            string file = Path.Combine(env.Dir, "program.csv");
            File.WriteAllLines(file, program);
            env.Start();
            // The settings callback runs after Start, so Init exists, and before the file is read
            // and the connection is made.
            mode(env.Init);
            object obj = env.Get<object>(param);
            // Read_File is found by name because the parameter object's type differs between
            // temperature and vacuum.
            obj.GetType().GetMethod("Read_File").Invoke(obj, new object[] { file });
            env.Connected();
            return env;
        }

        public static T Get<T>(object obj, string name)
        {
            // Reads an instance field of any access level; a wrong name throws rather than
            // returning a default.
            return (T)obj.GetType().GetField(name, All).GetValue(obj);
        }

        public T Get<T>(string name)
        {
            return Get<T>(Main, name);
        }

        public object Call(string name, params object[] args)
        {
            return Main.GetType().GetMethod(name, All).Invoke(Main, args);
        }

        internal InitialFile Init { get { return Get<InitialFile>("myInit"); } }
        internal StatusManeger Status { get { return Get<StatusManeger>("mySatus"); } }
        internal USBcommForm USB { get { return Get<USBcommForm>("myUSB"); } }
        internal TextBox Text(int group, int idx) { return Get<TextBox[,]>("myTexts")[group, idx]; }
        internal ButtonWrap CtrlBtn(int j, int i) { return Main.CtrlBtn[j, i]; }
        internal ButtonWrap Setting(int j, int i) { return Get<ButtonWrap[,]>("SettingBtns")[j, i]; }
        internal string History { get { return Get<History_Form>("myHis_Form").myText.Text; } }

        /// <summary>コマンド待ち行列を取り出す</summary>
        public List<string> Sent()
        {
            List<string> list = new List<string>();
            // Takes commands until Get_Buff returns null, so each call empties the queue and
            // returns only what was queued since the previous call.
            for (string cmd = USB.myFIFO.Get_Buff(); cmd != null; cmd = USB.myFIFO.Get_Buff()) list.Add(cmd);
            return list;
        }

        /// <summary>USBcommForm が "Port Open" を知らせたときの処理（ポート無しで接続状態に）</summary>
        public void Connected()
        {
            // Feeds MainForm the same status event the USB form raises when a port opens, so no
            // serial port is needed.
            Call("Port_Message", USB, new USBcommForm.StatEventArgs("Port Open"));
            USB.myLoop = 2;
        }

        /// <summary>装置からの応答</summary>
        public void Reply(params string[] replies)
        {
            foreach (string msg in replies) Call("Recved", msg);
        }

        /// <summary>コントロールのタイマ一回分</summary>
        public void Tick(object mode, int times = 1)
        {
            Timer timer = Get<Timer>(mode, "myTimer");
            // Calls MainForm's Timer_Tick directly with the mode's own timer as sender, so any
            // number of ticks run at once with no real waiting.
            for (int i = 0; i < times; i++) Call("Timer_Tick", timer, EventArgs.Empty);
        }

        /// <summary>次に開くメッセージボックスを閉じ、その題を返す</summary>
        public static List<string> Close_MessageBoxes()
        {
            List<string> seen = new List<string>();
            // The timer polls every 100 ms but only fires while a message loop runs, which a modal
            // box provides. It closes the first box found and then stops, so one call handles one
            // box; the returned list stays empty until then.
            Timer timer = myBoxTimer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (!form.GetType().Name.Contains("MessageBox")) continue;
                    seen.Add(form.Text);
                    form.Close();
                    timer.Stop();
                    break;
                }
            };
            timer.Start();
            return seen;
        }

        public static void Pump(int ms)
        {
            Pump(() => false, ms);
        }

        public static bool Pump(Func<bool> done, int ms)
        {
            // Runs DoEvents every 10 ms until done holds or ms have passed, then checks done once
            // more, so a condition met at the deadline still counts.
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                if (done()) return true;
                Thread.Sleep(10);
            }
            return done();
        }

        /// <summary>装置のスタンドインを起動（戻り値はポート名）</summary>
        public string Start_Oven(string args = "", string link = null)
        {
            link = link ?? Path.Combine(Dir, "ttyOVEN");
            ProcessStartInfo info = new ProcessStartInfo("python3",
                "\"" + Path.Combine(Root, "stubs", "oven.py") + "\" --link \"" + link + "\" " + args);
            info.UseShellExecute = false;
            info.RedirectStandardInput = true;
            info.RedirectStandardOutput = true;
            myOven = Process.Start(info);
            Assert.True(Pump(() => File.Exists(link), 5000), "stand-in did not make its port");
            return link;
        }

        /// <summary>スタンドインの前面パネル操作</summary>
        public void Panel(string cmd)
        {
            myOven.StandardInput.WriteLine(cmd);
            myOven.StandardInput.Flush();
        }

        public void Stop_Oven()
        {
            if (myOven == null || myOven.HasExited) return;
            Panel("quit");
            if (!myOven.WaitForExit(5000)) myOven.Kill();
        }

        public void Dispose()
        {
            Stop_Oven();
            myBoxTimer?.Stop();
            if (Main != null && !Main.IsDisposed) Main.Close();
            // Copies the list first, because disposing a form removes it from
            // Application.OpenForms.
            foreach (Form form in new List<Form>(Get_OpenForms())) form.Dispose();
            // Moves the current directory out of Dir.
            Environment.CurrentDirectory = Path.GetTempPath();
        }

        private static IEnumerable<Form> Get_OpenForms()
        {
            List<Form> list = new List<Form>();
            // MainForm is left out because Dispose closes it separately.
            foreach (Form form in Application.OpenForms) if (!(form is MainForm)) list.Add(form);
            return list;
        }
    }
}
