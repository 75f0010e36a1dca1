/*
 * Drives a serial link at 9600 baud, 8 data bits, no parity and one stop bit, with one command and
 * one reply in flight at a time, paced by a 50 ms timer. Each tick either collects reply text
 * until a newline or, when nothing is outstanding, sends the next command: queued CmdFIFO commands
 * first, otherwise the next polling command in turn. Each reply is kept for Get_RcvBuff and
 * announced as "Recved" through StatMsg, as are port open, close and failure. Any exception in a
 * tick, a reply timeout included, closes the port and reports "Port Fail".
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Ports;
using System.Windows.Forms;

namespace EPMonForVOSv201
{
    /// <summary>
    /// USB（シリアル）通信画面　装置をポーリングし、コントロールのコマンドを送る
    /// </summary>
    class USBcommForm : Form
    {
        // ポーリングコマンド
        private static readonly string[] PollCmd = { "GSTA", "GERR", "GOPT", "GPV1", "GSV1", "GPV2", "GSV2", "GVST" };
        /// <summary>
        /// 40 ticks of 50 ms, so about two seconds without a newline ends the connection.
        /// </summary>
        private const int TimeOut = 40;     // 応答待ち（タイマ回数 x 50ms）

        public delegate void StatEventHandler(object sender, StatEventArgs e);
        public event StatEventHandler StatMsg;

        public string myPortName;
        public int myLoop;                  // ポーリング周回数
        public CmdFIFO myFIFO = new CmdFIFO();

        private SerialPort myPort;
        private Timer myTimer;
        private ListBox myTraffic;
        private string myRcvBuff = "";      // 受信した応答
        private string myRcvLine = "";      // 受信途中の文字列
        private int myPoll;                 // 次のポーリング位置
        /// <summary>
        /// A value of 0 or more means a command was sent and its reply is pending; it counts the
        /// ticks waited so far.
        /// </summary>
        private int myWait = -1;            // 応答待ち回数（-1:待ち無し）
        private int myCmdVal;               // 装置のコントロール状態（2:温度, 1:真空）

        public USBcommForm(string port)
        {
            myPortName = port;
            Text = "USB [ " + port + " ]";
            StartPosition = FormStartPosition.Manual;
            Location = new Point(350, 520);
            Size = new Size(300, 250);

            myTraffic = new ListBox();
            myTraffic.Dock = DockStyle.Fill;
            myTraffic.Font = new Font("Arial", 9);
            Controls.Add(myTraffic);

            myTimer = new Timer();
            myTimer.Interval = 50;
            myTimer.Tick += new EventHandler(Timer_Tick);
        }

        /// <summary>
        /// 接続／切断
        /// </summary>
        public void Start_Stop()
        {
            if (myPort != null && myPort.IsOpen)
            {
                Port_Close();
                return;
            }

            Text = "USB [ " + myPortName + " ]";
            try
            {
                myPort = new SerialPort(myPortName, 9600, Parity.None, 8, StopBits.One);
                myPort.Open();
                myPort.DiscardInBuffer();   // 閉じている間に届いた応答を捨てる
            }
            catch (Exception e)
            {
                Add_Traffic(e.Message);
                OnStat("Port Fail");
                return;
            }
            // Resets polling so every connection starts with the first command, which goes out on
            // the first tick.
            myLoop = 0;
            myPoll = 0;
            myWait = -1;
            myRcvLine = "";
            myTimer.Start();
            OnStat("Port Open");
        }

        public void Port_Close()
        {
            Close_Port();
            OnStat("Port Closed");
        }

        public string Get_RcvBuff()
        {
            return myRcvBuff;
        }

        public void Set_myCmdVal(int val)
        {
            myCmdVal = val;
        }

        private void Close_Port()
        {
            myTimer.Stop();
            try
            {
                myPort.Close();
            }
            catch (Exception)
            {
            }
        }

        private void OnStat(string msg)
        {
            StatMsg?.Invoke(this, new StatEventArgs(msg));
        }

        private void Add_Traffic(string msg)
        {
            myTraffic.Items.Add(msg);
            // Keeps the last 100 lines and scrolls so the newest one is visible.
            if (myTraffic.Items.Count > 100) myTraffic.Items.RemoveAt(0);
            myTraffic.TopIndex = myTraffic.Items.Count - 1;
        }

        /// <summary>
        /// 応答の受信と次のコマンド送信（Monoでは DataReceived が来ないのでタイマで読む）
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (myWait >= 0)
                {
                    if (myPort.BytesToRead > 0) myRcvLine += myPort.ReadExisting();
                    int pos = myRcvLine.IndexOf('\n');
                    if (pos < 0)
                    {
                        // The 41st tick without a newline throws, and the catch below turns that
                        // into a port close.
                        if (++myWait > TimeOut) throw new TimeoutException("No reply");
                        return;
                    }
                    // Text after the newline stays in myRcvLine for the next reply; Trim drops a
                    // trailing '\r'.
                    myRcvBuff = myRcvLine.Substring(0, pos).Trim();
                    myRcvLine = myRcvLine.Substring(pos + 1);
                    myWait = -1;
                    Add_Traffic("<< " + myRcvBuff);
                    OnStat("Recved");
                    // A StatMsg handler can call Port_Close while handling the reply; in that case
                    // no further command is sent.
                    if (!myPort.IsOpen) return;
                }
                Send_Next();
            }
            catch (Exception ex)
            {
                Add_Traffic(ex.Message);
                Close_Port();
                OnStat("Port Fail");
            }
        }

        private void Send_Next()
        {
            // Queued commands take priority over polling, so a queued command waits behind at most
            // the one reply already pending.
            string cmd = myFIFO.Get_Buff();
            if (cmd == null)
            {
                cmd = PollCmd[myPoll];
                myPoll = (myPoll + 1) % PollCmd.Length;
                // myLoop counts completed passes over all eight polling commands.
                if (myPoll == 0) myLoop++;
            }
            myPort.Write(cmd + "\r\n");
            Add_Traffic(">> " + cmd);
            myWait = 0;
        }

        public class StatEventArgs : EventArgs
        {
            public string Message;

            public StatEventArgs(string msg)
            {
                Message = msg;
            }
        }

        /// <summary>
        /// コントロールからのコマンド待ち行列
        /// </summary>
        public class CmdFIFO
        {
            private Queue<string> myQueue = new Queue<string>();

            public int Cnt
            {
                get { return myQueue.Count; }
            }

            public void Set_Buff(string cmd)
            {
                myQueue.Enqueue(cmd);
            }

            public string Get_Buff()
            {
                // Returns null when the queue is empty, and Send_Next then falls back to polling.
                return myQueue.Count > 0 ? myQueue.Dequeue() : null;
            }
        }
    }
}
