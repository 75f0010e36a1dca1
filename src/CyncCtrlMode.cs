/*
 * Runs the step sequence held by CyncCtrlParam as a state machine. Stop_Run loads step 0, picks a
 * status from which setpoints are given, and queues start commands into myUSB.myFIFO. Each
 * Event_Cyclic call then re-sends setpoints that the received values do not match, checks whether
 * temperature and flow are reached, moves the remaining-time counter, and calls Step_Next once the
 * step's conditions hold. Step_Next either loads the next step or, after the last one, queues end
 * commands and returns to Stop. Event_Stop ends a run early on a button press or a device status
 * word, and StatusManeger.myControl is switched to Cync while running and back to Monitor
 * afterwards.
 */
using System;

using System.Windows.Forms;

namespace EPMonForVOSv201
{
    /// <summary>
    /// 統合モニタ用
    /// シーケンス制御モード
    ///    2021/10/01  Rev.2.03
    /// </summary>
    class CyncCtrlMode
    {
        /// <summary>
        /// WaitTime means neither setpoint is given, and the step only waits on its time.
        /// </summary>
        public enum Stat
		{
			Stop,					// 停止中
			TempRun,				// 温調のみ実行中
			VcumRun,				// 流量計のみ実行中
			TempVcumRun,			// 温調&流量計実行中
			WaitTime				// 経過時間判定中
		}

        private CyncCtrlParam myParam;  // Sequenceパラメータファイル（追加) 2021.10.1
        private StatusManeger myStatM;  // 状態システム管理(追加）
        private InitialFile myInit;     // 初期設定ファイル
        private USBcommForm myUSB;      // USB通信フォーム
        public Stat myStatus;           // シーケンス制御ステータス
        public bool Active;             // シーケンス制御実行状態：実行中true
        /// <summary>
        /// Once set, later setpoints go out as SSV commands instead of start commands; both flags
        /// are cleared only when the sequence stops.
        /// </summary>
        private bool CmdTempRun;        // 温調SV配信指令済み:始めにfalse→最初に発行したらtrueになる
        private bool CmdVcumRun;        // 風量SV配信指令済み:流量計も同じ
        public int myStep;              // 実行ステップ No.
        public int myCnt;               // 表示更新用 カウンタ
        /// <summary>
        /// Counts down from the step's time when mySec is positive and up from it otherwise; it is
        /// shown in CounterBox and appended to flow commands.
        /// </summary>
        private int myCounter;     　	// 残時間カウンタ 2021.10.1
        /// <summary>
        /// Number of consecutive readings within 1 degree; see Check_ReachTemp.
        /// </summary>
        private int tempReachCnt;		// シーケンス制御:温調SV到達監視カウンタ
        private bool tempReached;       // シーケンス制御:温調SV到達済み
        public bool vcumReached;        // シーケンス制御:流量SV到達済み
        private int mySV1;              // Sequenceパラメタ読込値（温調SV）
        private int mySV2;              // Sequenceパラメタ読込値=(流量計SV）
        /// <summary>
        /// Step time as loaded; zero or negative means the step has no time limit and advances as
        /// soon as its targets are reached.
        /// </summary>
        private int mySec;              // Sequenceパラメタ読込値=残時間（秒）
        public int PassedTime;			// 経過時間表示用
        public System.Windows.Forms.Timer myTimer;	// 経過時間計測タイマ

        public CyncCtrlMode(CyncCtrlParam myParam, StatusManeger myStatM, 
            InitialFile myInit, USBcommForm myUSB)
        {
            this.myParam = myParam;
            this.myStatM = myStatM;
            this.myInit = myInit;
            this.myUSB = myUSB;

            myStatus = Stat.Stop;
            Active = false;
            CmdTempRun = false;
            CmdVcumRun = false;
            myStep = 0;
            myCnt = 0;
            myCounter = 0;
            tempReachCnt = 0;
            tempReached = false;
            vcumReached = false;
            // Start values before any step is loaded; Stop_Run replaces all of them from step 0.
            mySV1 = -9999;
            mySV2 = 1000;
            mySec = 0;

            // Runs at 1000 ms intervals and is left stopped. No Tick handler is attached in this
            // class, which only starts and stops the timer.
            myTimer = new System.Windows.Forms.Timer();
            myTimer.Enabled = true;
            myTimer.Interval = 1000;
            myTimer.Stop();
        }

        // 現在の流量SV表示文字列
        public string Get_NowSV(string sv2, string svs)
        {
            string rt;
            // Returns "--" for a step without a flow setpoint. Otherwise it returns the final
            // setpoint text once flow is reached, and the slope text passed in while still
            // approaching.
            if (myParam.Get_SV2(myStep).Equals("--"))
            {
                rt = "--";
            }
            else if (vcumReached)
            {
                rt = "SV: " + sv2 + "hPa";
            }
            else
            {
                rt = "SlopeSV: " + svs + "hPa";
            }
            return rt;
        }

        // CyncForm経過時間のタイムタスク
        private void Pass_Counter(CyncCtrlForm myForm, Language myLang)
        {
            // Each call adds one and shows the total as seconds, so the title reads as elapsed
            // time only if calls come once per second.
            PassedTime++;
            int sec = PassedTime;
            string str = Lib.Sec_to_hhmmss(sec);
            myForm.Text = myLang.Get_label(Language.Tag.CyncControl) + "  [ " + str + " ] ";
        }

        // CyncForm残時間のタイムタスク
        private void UpDown_Counter(TextBox tb)
        {
            // Example: with mySec 60 the counter goes 60, 59 … 0 and then stays at 0; with mySec 0
            // it goes 1, 2, 3 and keeps rising.
            if(mySec <= 0)
            {	// 残時間が設定されていないなら、カウント・アップしていく
                myCounter++;
            }
            else if(myCounter > 0)
            {
                myCounter--;        // 残時間のカウント・ダウン
            }
            tb.Text = Lib.Sec_to_hhmmss(myCounter);
        }

        // 設定温度と温調計値の一致確認
        private void Check_SV1(string sndSV, string rcvSV)
        {
            // Steps without a temperature setpoint send nothing.
            if (sndSV.Equals("--"))
            {
                return;
            }
            // Nothing is re-sent while myFIFO.Cnt is above 0.
            if (myUSB.myFIFO.Cnt > 0)
            {
                return;
            }
            // This is a string comparison, so the stored setpoint text and the received text must
            // match exactly for the re-send to stop.
            if (sndSV.Equals(rcvSV) == false)
            {
                myUSB.myFIFO.Set_Buff("SSV1:" + mySV1);
            }
        }

        // 設定風量と流量計値の一致確認
        private void Check_SV2(string sndSV, string rcvSV)
        {
            if (sndSV.Equals("--"))
            {
                return;
            }
            if (myUSB.myFIFO.Cnt > 0)
            {
                return;
            }
            if (sndSV.Equals(rcvSV) == false)
            {
                string buff = "SSV2:" + mySV2;
                // The remaining-time counter goes with the flow setpoint, as in "SSV2:500:1740".
                if (myCounter >= 0)
                {
                    buff += ":" + myCounter;         // 時間指令を追加。2021.10.1
                }
                myUSB.myFIFO.Set_Buff(buff);       // ２値配信 
            }
        }

        // 優先順位が「Temp」or「Temp&Vcum」 かつ 温度到達したこと
        public bool Check_ReachTemp(string rcvSV, string rcvPV, string pri)
        {
            // A pending queue counts as not reached, and so do unparsable strings; neither one
            // resets the consecutive count.
            if (myUSB.myFIFO.Cnt > 0)
            {
                return false;
            }
            // With priority "Vcum", the temperature is not waited for.
            if (pri.Equals("Vcum"))
            {
                return true;    // 到達不要扱い
            }
            float pv, sv;
            if (float.TryParse(rcvSV, out sv) && float.TryParse(rcvPV, out pv))
            {
                // Example: SV 25.0 with PV 24.5 adds to the count, while PV 26.2 resets it to 0.
                // The 11th consecutive close reading returns true and resets the count for the
                // next step.
                if (Math.Abs(sv - pv) < 1.0f)
                {
                    tempReachCnt++;
                }
                else
                {
                    tempReachCnt = 0;
                }
                if (tempReachCnt > 10)
                {   // 連続10回以上の±1℃以内でOK
                    tempReachCnt = 0;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        // 優先順位が「Vcum」or「Temp&Vcum」 かつ 風量到達したこと=（流量計値に付近で到達したとみなす）
        public bool Check_ReachVcum(string rcvPV, string rcvSV, string pri)
        {
            if (myUSB.myFIFO.Cnt > 0)
            {
                return false;
            }
            // With priority "Temp", the flow is not waited for.
            if (pri.Equals("Temp"))
            {
                return true;    // 到達不要扱い
            }
            float pv, sv;
            if (float.TryParse(rcvSV, out sv) && float.TryParse(rcvPV, out pv))
            {
                // Flow counts as reached as soon as the received value is at or below the
                // setpoint: SV 500 with PV 480 is reached, while PV 520 is not.
                if (pv <= sv)
                {   // 流量計値に付近で到達したとみなす
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        // 実行ステータス判定と配信指令
        private void Update_myStatus()
        {
            // A negative value from Lib.Get_FormatTemp or Lib.Get_FormatVcum is treated as no
            // setpoint given; the two signs select one of four states.
            if (mySV1 < 0)
            {   // 温調SVが指定されていない
                if (mySV2 < 0)
                {	// 温調，流量計SVも指定されていない
                    myStatus = Stat.WaitTime;
                }
                else
                {	// 流量計SVだけ指定されている
                    myStatus = Stat.VcumRun;
                }
            }
            else
            {   // 温調SVが指定されている
                if (mySV2 < 0)
                {	// 流量計SVが指定されていない
                    myStatus = Stat.TempRun;
                    // Flow is marked reached so the TempRun checks wait on temperature only.
                    vcumReached = true;    // 到達不要扱い
                }
                else
                {	// 両方のSVが指定されている
                    myStatus = Stat.TempVcumRun;
                }
            }

            // WaitTime queues no command; the step only runs its counter.
            string buff;
            if (myStatus == Stat.TempRun)
            {   // 温調SVのみ指定
                // The first temperature command of a run starts the controller with the value,
                // e.g. "ETMP:1:25"; later steps send "SSV1:25".
                if(CmdTempRun == false)
                {
                    buff = "ETMP:1:";           // 温調のみ実行開始指令
                    CmdTempRun = true;
                }
                else
                {
                    buff = "SSV1:";             // 温調SV配信指令
                }
                buff += mySV1;
                myUSB.myFIFO.Set_Buff(buff);
            }
            else if (myStatus == Stat.VcumRun)
            {   // 流量計値のみ指定
                if(CmdVcumRun == false)
                {
                    buff = "EVCM:1:";           // Vcumのみ実行開始指令
                    CmdVcumRun = true;
                }
                else
                {
                    buff = "SSV2:";             // 流量値SV配信指令
                }
                buff += mySV2;
                // Example: SV2 500 with 1800 s gives "EVCM:1:500:1800" on the first flow step; a
                // negative time sends no time part.
                if(mySec >= 0)
                {
                    buff += ":" + myCounter;    // 時間指令を追加。2021.10.1
                }
                myUSB.myFIFO.Set_Buff(buff);
            }
            else if (myStatus == Stat.TempVcumRun)
            {   // 両方のSVが指定
                if (CmdTempRun == false)
                {
                    buff = "ETMP:1:";           // 温調のみ実行開始指令
                    CmdTempRun = true;
                }
                else
                {
                    buff = "SSV1:";             // 温調SV配信指令
                }
                buff += mySV1;
                // The temperature command is queued before the flow command.
                myUSB.myFIFO.Set_Buff(buff);

                if (CmdVcumRun == false)
                {
                    buff = "EVCM:1:";           // Vcumのみ実行開始指令
                    CmdVcumRun = true;
                }
                else
                {
                    buff = "SSV2:";             // 流量値SV配信指令
                }
                buff += mySV2;
                if (mySec >= 0)
                {
                    buff += ":" + myCounter;    // 時間指令を追加。2021.10.1
                }
                myUSB.myFIFO.Set_Buff(buff);
            }
        }

        // ステップ状態更新 (第１動作)
        private bool Step_Next(CyncCtrlForm myForm)
        {
            // Returns true when the sequence has finished and false when it has moved to another
            // step.
            myStep++;		                                // 最終ステップ以降の処理
            if (myStep >= myParam.LineCnt)
            {
                Active = false;
                myStatM.myControl = StatusManeger.Controller.Monitor;
                myTimer.Stop();
                // End commands for both channels are queued whether or not each was started. The
                // start flags are then cleared so the next run begins with start commands again.
                myUSB.myFIFO.Set_Buff("EVCM:0");
                myUSB.myFIFO.Set_Buff("ETMP:0");
                CmdTempRun = false;
                CmdVcumRun = false;
                myStatus = Stat.Stop;
                return true;
            }
            else
            {
                // Reach tracking restarts for each step.
                tempReachCnt = 0;
                tempReached = false;
                vcumReached = false;

                myCounter = Lib.Get_MinToSec(myParam.Get_Time(myStep));
                mySec = myCounter;
                mySV1 = Lib.Get_FormatTemp(myParam.Get_SV1(myStep));
                mySV2 = Lib.Get_FormatVcum(myParam.Get_SV2(myStep));

                // Expects the grid to have a row for each step; the previous row is deselected and
                // the new one becomes current.
                myForm.myView.Rows[myStep - 1].Selected = false;
                myForm.myView.Rows[myStep].Selected = true;
                myForm.myView.CurrentCell = myForm.myView[0, myStep];
                myForm.InfoBox.Text = "Step: " + (myStep + 1);
                Update_myStatus();  // 実行ステータス更新, 配信指令
                return false;
            }
        }

        // シーケンス制御開始
        public bool Stop_Run(CyncCtrlForm myForm, Language myLang)
        {
            // Starts a run despite the name. It refuses when there are no steps or a run is
            // already in progress, and returns true only when it started.
            if (myParam.LineCnt < 1)
            {
                return false;
            }
            if (myStatus != Stat.Stop)
            {   // シーケンス制御中ならRunContinuous指令を無視
                return false;
            }

            Active = true;
            // Hands control to the sequence; every end path sets it back to Monitor.
            myStatM.myControl = StatusManeger.Controller.Cync;  // 管理状態システム管理 Rev.2.03
            myStep = 0;
            myCnt = 0;
            tempReachCnt = 0;
            tempReached = false;
            vcumReached = false;

            myCounter = Lib.Get_MinToSec(myParam.Get_Time(myStep));
            mySec = myCounter;
            mySV1 = Lib.Get_FormatTemp(myParam.Get_SV1(myStep));
            mySV2 = Lib.Get_FormatVcum(myParam.Get_SV2(myStep));

            myForm.myView.Rows[myStep].Selected = true;     // 選定行の予約
            // StepCnt is reused here as the current step index.
            myParam.StepCnt = myStep;
            myForm.myView.CurrentCell = myForm.myView[0, myStep];
            myForm.Text = myLang.Get_label(Language.Tag.CyncControl) + "  [ 00:00:00 ] ";
            myForm.InfoBox.Text = "Step: " + (myStep + 1).ToString();
            myForm.SVsBox.Text = "";
            myForm.CounterBox.Text = Lib.Sec_to_hhmmss(myCounter);

            // Step 0's commands are queued before the timer starts.
            Update_myStatus();              // 実行ステータス更新, 配信指令
            PassedTime = 0;
            myTimer.Start();
            return true;
        }

        // シーケンス制御終了　停止ボタン押下orCync制御終了
        public bool Event_Stop(bool BtnStop, int val)
        {
            // Returns true only when this call ended a running sequence.
            if (myStatus == Stat.Stop)
            {   	   // Stop中なら何もせず
                return false;
            }

            bool flag = false;
            if (BtnStop)
            {	// 停止ボタン押下
                flag = true;
            }
            else
            {	// E20実行終了を受け取った
                // On the device path, bit 0x0002 clear means temperature control ended and bit
                // 0x0001 clear means flow control ended; either one ends the run. Example: with
                // both channels started, val 0x0001 gives true through the temperature bit.
                if (CmdTempRun)
                {	// 温調も指令したなら
                    flag = (val & 0x0002) == 0;	// 温調制御終了を検知
                }
                if (CmdVcumRun)
                {   // Vcumも指令したなら
                    flag |= (val & 0x0001) == 0;	// 流量計制御終了を検知
                }
            }

            if (flag == false)
            {
                return false;
            }

            Active = false;
            myStatM.myControl = StatusManeger.Controller.Monitor;  // 管理状態システム管理 Rev.2.03
            myTimer.Stop();
            // End commands are queued only for a button stop and only for channels that were
            // started; the device path sends nothing.
            if (BtnStop)
            {
                if (CmdVcumRun)
                {
                    myUSB.myFIFO.Set_Buff("EVCM:0"); // Vcum制御終了指令
                }
                if (CmdTempRun)
                {
                    myUSB.myFIFO.Set_Buff("ETMP:0"); // 温調 制御終了指令
                }
            }
            CmdTempRun = false;
            CmdVcumRun = false;
            myStatus = Stat.Stop;
            return true;
        }

        // シーケンス制御実行中のサイクル更新
        public bool Event_Cyclic(CyncCtrlForm myForm, Language myLang,
            string rcvPV1, string rcvPV2, string rcvSV1, string rcvSV2)
        {
            // Returns true only when this call completed the last step.
            Pass_Counter(myForm, myLang);       // 経過時間表示更新        

            bool flag;
            if (myStatus == Stat.TempRun)	// 温調値のみ到達判定
            {
                Check_SV1(myParam.Get_SV1(myStep), rcvSV1);
                if (tempReached == false)
                {
                    tempReached = Check_ReachTemp(rcvPV1, rcvSV1, myParam.Get_Pri(myStep));
                }
                UpDown_Counter(myForm.CounterBox);
                bool jumpFlag = false;
                // With no time set, the step advances as soon as its target is reached. With a
                // time set, the counter must reach 0 and the target must be reached, in either
                // order.
                if (mySec <= 0)
                {
                    if (tempReached == true)
                    {
                        jumpFlag = true;
                    }
                }
                else
                {
                    if (myCounter <= 0 && tempReached == true)
                    {
                        jumpFlag = true;
                    }
                }
                if (jumpFlag == true)
                {
                    flag = Step_Next(myForm);
                }
                else
                {
                    flag = false;
                }
            }
            else if (myStatus == Stat.VcumRun)// 流量計値のみ到達判定
            {
                Check_SV2(myParam.Get_SV2(myStep), rcvSV2);
                // Once flow is reached, the flag and the InfoBox arrow stay as they are for the
                // rest of the step: "↓" shows while the value is still above the setpoint, and "→"
                // once it is reached.
                if(vcumReached == false)
                {
                    vcumReached = Check_ReachVcum(rcvPV2, rcvSV2, myParam.Get_Pri(myStep));
                    if (vcumReached == true)
                    {
                        myForm.InfoBox.Text = "Step: " + (myStep + 1) + ":→";
                    }
                    else
                    {
                        myForm.InfoBox.Text = "Step: " + (myStep + 1) + ":↓";
                    }
                }
                UpDown_Counter(myForm.CounterBox);
                bool jumpFlag = false;
                if (mySec <= 0)
                {
                    if (vcumReached == true)
                    {
                        jumpFlag = true;
                    }
                }
                else
                {
                    if (myCounter <= 0 && vcumReached == true)
                    {
                        jumpFlag = true;
                    }
                }
                if (jumpFlag == true)
                {
                    flag = Step_Next(myForm);
                }
                else
                {
                    flag = false;
                }
            }
            else if (myStatus == Stat.TempVcumRun)	// 両制御値の到達判定
            {
                // Both setpoints are re-checked on every cycle, and each check is skipped while
                // the FIFO holds commands.
                Check_SV1(myParam.Get_SV1(myStep), rcvSV1);
                Check_SV2(myParam.Get_SV2(myStep), rcvSV2);
                if (tempReached == false)
                {
                    tempReached = Check_ReachTemp(rcvPV1, rcvSV1, myParam.Get_Pri(myStep));
                }
                if (vcumReached == false)
                {
                    vcumReached = Check_ReachVcum(rcvPV2, rcvSV2, myParam.Get_Pri(myStep));
                    if (vcumReached == true)
                    {
                        myForm.InfoBox.Text = "Step: " + (myStep + 1) + ":→";
                    }
                    else
                    {
                        myForm.InfoBox.Text = "Step: " + (myStep + 1) + ":↓";
                    }
                }
                UpDown_Counter(myForm.CounterBox);
                bool jumpFlag = false;
                if(mySec <= 0)
                {   // 残時間の指定が無いなら
                    if (tempReached == true && vcumReached == true)
                    {   
                        jumpFlag = true;
                    }
                }
                else
                {
                    if (myCounter <= 0 && tempReached == true && vcumReached == true)
                    {   // 残時間の指定があるなら、残時間経過かつ両制御値の到達で移行
                        jumpFlag = true;
                    }
                }
                if(jumpFlag == true)
                {   // ステップ移行
                    flag = Step_Next(myForm);
                }
                else
                {
                    flag = false;
                }
            }
            else if (myStatus == Stat.WaitTime)	// 経過時間設定のみ
            {
                // Advances when the counter reaches 0.
                UpDown_Counter(myForm.CounterBox);
                if ( myCounter <= 0)
                {
                    flag = Step_Next(myForm);
                }
                else
                {
                    flag = false;
                }
            }
            else
            {
                // In Stop nothing is checked and the counters do not move.
                flag = false;
            }
            return flag;
        }

        // シーケンス実行中のPause状態遷移
        public bool Event_Pause(bool flag)
        {
            // The timer is switched before the status check, so it changes even when no sequence
            // is running; the return value is true only while a sequence is running.
            if(flag == true)
            {
                myTimer.Stop();
            }
            else
            {
                myTimer.Start();
            }
            if(myStatus == Stat.Stop)
            {
                return false;
            }
            return true;
        }
    }
}
