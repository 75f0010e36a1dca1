/*
 * Runs a stepped temperature program and drives the device through commands queued on the USB
 * FIFO. Event_Run starts at step 0 of the first loop, and Event_Cyclic is then called once per
 * cycle to advance the elapsed time, check the setpoint and the reach state, count the step down
 * and move on through Step_Next. A step whose SV is "--" or not numeric only waits out its time. A
 * numeric step sends its setpoint scaled by 100. CmdRun records whether a start command has gone
 * out, so later setpoints use SSV1 and the end sends ETMP:0. Control ownership is merged with
 * vacuum control through StatusManeger.myControl.
 */
using System;
using System.Threading;

namespace EPMonForVOSv201
{
    class TempPrgCtrlMode
    {
        TempPrgCtrlParam myParam;
        StatusManeger myStatM;
        USBcommForm myUSB;

        /// <summary>
        /// Stop is idle, Run drives a numeric setpoint, and WaitTime only counts down a step that
        /// has no usable SV.
        /// </summary>
        public enum Stat { Stop, Run, WaitTime };
        public bool Active;
        public Stat myStatus;
        public int myCnt;
        /// <summary>
        /// myStep indexes the program rows; myLoop is the zero-based pass through the program and
        /// is compared with Get_LoopCnt.
        /// </summary>
        int myStep;
        int myLoop;
        public bool myPause;
        /// <summary>
        /// Latched once Check_ReachTemp succeeds and cleared at every Step_Next, so each step must
        /// reach its own setpoint again.
        /// </summary>
        bool Reached;
        /// <summary>
        /// Counts consecutive readings within 1.0 of the setpoint, and any miss resets it.
        /// </summary>
        int StableCnt;

        /// <summary>
        /// Seconds left in the current step, loaded from the step time given in minutes.
        /// </summary>
        int myCounter;
        public int PassedTime;
        public System.Windows.Forms.Timer myTimer;

        /// <summary>
        /// Setpoint times 100, truncated to int: "25.5" becomes 2550.
        /// </summary>
        int mySV;

        /// <summary>
        /// True once ETMP:1 has been queued. It selects SSV1 for later setpoints and gates the
        /// final ETMP:0.
        /// </summary>
        bool CmdRun;

        public TempPrgCtrlMode(TempPrgCtrlParam myParam, StatusManeger myStatM, USBcommForm myUSB)
        {
            this.myParam = myParam;
            this.myStatM = myStatM;
            this.myUSB = myUSB;
            this.Active = false;
            this.CmdRun = false;
            this.myStatus = Stat.Stop;
            this.myCnt = 0;
            this.myStep = 0;
            this.myLoop = 0;
            this.Reached = false;
            this.StableCnt = 0;
            this.myCounter = 0;
            this.myPause = false;

            myTimer = new System.Windows.Forms.Timer();
            myTimer.Enabled = true;
            myTimer.Interval = 1000;
            // Enabling and then stopping leaves the timer created but not ticking until Event_Run
            // starts it.
            myTimer.Stop();

            mySV = 0;
        }



        /// <summary>
        /// Adds or removes temperature control without dropping vacuum control: Vacum becomes
        /// TempVacum and anything else becomes Temp; on release TempVacum becomes Vacum and
        /// anything else becomes Monitor.
        /// </summary>
        private void Change_ControlStat(bool flag)
        {
            //Temp制御へ移行:True, Temp制御から他へ移行:False
            if (flag)
            {
                if (myStatM.myControl == StatusManeger.Controller.Vacum)
                    myStatM.myControl = StatusManeger.Controller.TempVacum;
                else
                    myStatM.myControl = StatusManeger.Controller.Temp;


            }
            else
            {
                if (myStatM.myControl == StatusManeger.Controller.TempVacum)
                    myStatM.myControl = StatusManeger.Controller.Vacum;
                else
                    myStatM.myControl = StatusManeger.Controller.Monitor;
            }
        }





        /// <summary>
        /// A "--" step counts as reached at once. While commands are still queued it returns false
        /// and leaves StableCnt alone, so readings from before a new setpoint is sent are not
        /// judged. It needs 30 consecutive passing calls: with rSV 50.0, a PV of 49.3 (difference
        /// 0.7) counts, while 48.9 (difference 1.1) restarts the count. Unparsable readings return
        /// false without resetting the count.
        /// </summary>
        public bool Check_ReachTemp(string sSV, string rSV, string rPV)
        {
            if (sSV.Equals("--"))
                return true;

            if (myUSB.myFIFO.Cnt > 0)
                return false;

            float fv1, fv2;

            if (float.TryParse(rSV, out fv2))
            {
                if (float.TryParse(rPV, out fv1))
                {
                    if (Math.Abs(fv1 - fv2) < 1.0f)
                    {
                        StableCnt++;
                    }
                    else
                    {
                        StableCnt = 0;
                    }
                    if (StableCnt >= 30)
                    {
                        StableCnt = 0;
                        return true;
                    }
                    return false;
                }
            }
            return false;
        }


        /// <summary>
        /// Called once per cycle, so PassedTime is the count of cyclic calls since Event_Run, shown
        /// in the form title.
        /// </summary>
        void Pass_Counter(TempPrgCtrlForm myForm, Language myLang)
        {
            this.PassedTime++;
            int pp = this.PassedTime;
            string vs = Lib.Sec_to_hhmmss(pp);
            myForm.Text = myLang.Get_label(Language.Tag.ProgramTemp) + "  [ " + vs + " ] ";
        }



        /// <summary>
        /// For Pri "Time" the counter runs from the start of the step; for any other Pri it runs
        /// only after Reached. It returns true when the counter is at or below zero under the same
        /// condition, so a zero-minute step ends on its first counted call.
        /// </summary>
        private bool Down_Counter(System.Windows.Forms.TextBox tb)
        {
            if (myParam.Get_Pri(myStep).Equals("Time"))
                myCounter--;
            else
            {
                if (Reached)
                    myCounter--;
            }

            bool ret = false;
            if (myCounter <= 0)
            {
                if (myParam.Get_Pri(myStep).Equals("Time"))
                {
                    ret = true;
                }
                else
                {
                    if (Reached)
                        ret = true;
                }
            }
            tb.Text = Lib.Sec_to_hhmmss(myCounter);
            return ret;
        }

        private void Reset_counter(System.Windows.Forms.DataGridView view, System.Windows.Forms.TextBox tb)
        {
            // Reloads the step time and moves the grid's current cell to the new step's row.
            myCounter = Lib.Get_MinToSec(myParam.Get_Time(myStep));
            view.CurrentCell = view[0, myStep];
            tb.Text = Lib.Sec_to_hhmmss(myCounter);
        }

        private void Step_Next(System.Windows.Forms.DataGridView view, System.Windows.Forms.TextBox tbCnt, System.Windows.Forms.TextBox tbLoop)
        {
            // Reached is cleared first so the next step's countdown waits for its own reach check.
            Reached = false;
            myStep++;
            if (myStep < myParam.LineCnt)
            {
                myParam.myStep = myStep;
                Reset_counter(view, tbCnt);
                Run_Step(view);
            }
            else
            {
                // Past the last row a new loop begins. With 3 rows and a loop count of 2 it runs
                // steps 0, 1, 2 twice and then stops.
                myLoop++;
                if (myLoop < myParam.Get_LoopCnt())
                {
                    myStep = 0;
                    myParam.myStep = myStep;
                    Reset_counter(view, tbCnt);
                    // The loop number is shown one-based, for example "2 / 2" on the second pass.
                    tbLoop.Text = (myLoop + 1).ToString() + " / " + myParam.Loop;;
                    Run_Step(view);
                }
                else
                {
                    myTimer.Stop();
                    Active = false;
                    Change_ControlStat(false);
                    // ETMP:0 is queued only if a start command was sent, because a program made
                    // only of "--" steps never sent one.
                    if (CmdRun)
                        myUSB.myFIFO.Set_Buff("ETMP:0");
                    CmdRun = false;
                    myStatus = Stat.Stop;
                }
            }
        }


        /// <summary>
        /// Unlike Event_Run, an SV that is "--" or unparsable here sends nothing and falls back to
        /// WaitTime.
        /// </summary>
        private void Run_Step(System.Windows.Forms.DataGridView view)
        {
            string sv = myParam.Get_SV(myStep);
            view.Rows[myStep].Selected = true;
            view.Refresh();
            if (sv.Equals("--"))
            {
                myStatus = Stat.WaitTime;
            }
            else
            {
                if (float.TryParse(sv, out float fv1))
                {
                    mySV = (int)(fv1 * 100.0f);
                    if (CmdRun)
                        myUSB.myFIFO.Set_Buff("SSV1:" + mySV.ToString());
                    else
                    {
                        myUSB.myFIFO.Set_Buff("ETMP:1:" + mySV.ToString());
                        CmdRun = true;
                    }
                    myStatus = Stat.Run;
                }
                else
                {
                    myStatus = Stat.WaitTime;
                }
            }
        }








        // Call by Main.Run
        public bool Event_Run(TempPrgCtrlForm myForm, Language myLang)
        {
            // An empty program or one that is already running is refused with false.
            if (myParam.LineCnt < 1)
                return false;

            if (myStatus != Stat.Stop)
                return false;

            Active = true;
            Change_ControlStat(true);

            myCnt = 0;
            myStep = 0;
            myLoop = 0;
            Reached = false;
            StableCnt = 0;
            myPause = false;
            myCounter = Lib.Get_MinToSec(myParam.Get_Time(myStep));
            string sv = myParam.Get_SV(myStep);
            if (sv.Equals("--"))
                myStatus = Stat.WaitTime;
            else
            {
                // A non-"--" SV that does not parse still enters Run: it sends ETMP:1 without a
                // value and stores -999 in mySV.
                if (float.TryParse(sv, out float fv1))
                {
                    mySV = (int)(fv1 * 100.0f);
                    myUSB.myFIFO.Set_Buff("ETMP:1:" + mySV.ToString());
                }
                else
                {
                    mySV = -999;
                    myUSB.myFIFO.Set_Buff("ETMP:1");
                }
                CmdRun = true;
                myStatus = Stat.Run;
            }
            myParam.StepCnt = myStep;
            myForm.myView.CurrentCell = myForm.myView[0, myStep];
            myForm.Text = myLang.Get_label(Language.Tag.ProgramTemp) + "  [ 00:00:00 ] ";
            myForm.myLoopBox.Text = (myLoop + 1).ToString() + " / " + myParam.Loop.ToString();
            myForm.myCounterBox.Text = Lib.Sec_to_hhmmss(myCounter);
            myForm.Show();
            PassedTime = 0;
            // PassedTime is zeroed before the timer starts, so the title starts again from
            // 00:00:00.
            myTimer.Enabled = true;
            myTimer.Start();
            return true;
        }




        // Call by Main.Stop
        public bool Event_Stop(bool BtnStop)
        {
            // Returns false when already stopped. ETMP:0 is sent only for a button stop, but
            // CmdRun is cleared in both cases, so the next run starts with ETMP:1 again.
            if (myStatus == Stat.Stop)
                return false;

            Active = false;
            Change_ControlStat(false);
            myTimer.Stop();
            if (BtnStop)
            {
                if (CmdRun)
                    myUSB.myFIFO.Set_Buff("ETMP:0");
            }

            CmdRun = false;
            myStatus = Stat.Stop;
            myPause = false;
            return true;
        }





        // Call by Main.Cyclic
        public bool Event_Cyclic(TempPrgCtrlForm myForm, Language myLang, string rSV, string rPV)
        {
            if (myStatus == Stat.Stop)
                return false;

            // WaitTime -> Step_Next();
            // Run -> SV1 -> Reach -> Counter -> Step_Next();

            if (myStatus == Stat.Run)
            {
                // Order matters: the setpoint is re-sent if needed, then reach is checked, then
                // time passes, and only then does the countdown decide whether to advance. The
                // return is true only when Step_Next ran, including the final stop.
                this.Check_SV1(rSV);
                if (Reached == false)
                {
                    Reached = this.Check_ReachTemp(myParam.Get_SV(myStep), rSV, rPV);
                }
                this.Pass_Counter(myForm,myLang);

                if (Down_Counter(myForm.myCounterBox))
                {
                    Step_Next(myForm.myView, myForm.myCounterBox, myForm.myLoopBox);
                    return true;
                }
            }
            else if (myStatus == Stat.WaitTime)
            {
                this.Pass_Counter(myForm, myLang);
                // WaitTime counts down on every call, whatever the step's Pri is.
                myCounter--;
                myForm.myCounterBox.Text = Lib.Sec_to_hhmmss(myCounter);
                if (myCounter <= 0)
                {
                    Step_Next(myForm.myView, myForm.myCounterBox, myForm.myLoopBox);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Skipped while commands are pending. Both values must parse, and they are then compared
        /// as text, so any difference in the text re-sends mySV using SSV1 or ETMP:1 depending on
        /// CmdRun.
        /// </summary>
        private void Check_SV1(string rsv)
        {
            string sv = myParam.Get_SV(myStep);

            if (myUSB.myFIFO.Cnt > 0)
                return;

            float fv1;
            if (Lib.Get_Val(rsv, out fv1))
            {
                if (Lib.Get_Val(sv, out fv1))
                {
                    if (rsv.Equals(sv) == false)
                    {
                        if (CmdRun)
                            myUSB.myFIFO.Set_Buff("SSV1:" + mySV.ToString());
                        else
                        {
                            myUSB.myFIFO.Set_Buff("ETMP:1:" + mySV.ToString());
                            CmdRun = true;
                        }
                    }
                }
            }
        }




        /// <summary>
        /// Toggles pause and returns true when now paused. Only the timer is stopped; Event_Cyclic
        /// does not read myPause.
        /// </summary>
        public bool Event_Pause()
        {
            if (myStatus == Stat.Stop)
                return false;

            bool ret;
            if (myPause)
            {
                myTimer.Start();
                myPause = false;
                ret = false;
            }
            else
            {
                myTimer.Stop();
                myPause = true;
                ret = true;
            }
            return ret;
        }
    }
}
