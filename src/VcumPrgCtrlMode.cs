/*
 * Runs a stepped vacuum program through commands queued on the USB FIFO. Each step first waits in
 * WaitTemp until the measured temperature reaches the step's Temp. A step with SV "--" then only
 * waits out its time. Any other step sends a vacuum setpoint and, in Run, waits until PV2 is at or
 * below SV2. Event_Run sets up step 0, Event_Cyclic is called once per cycle to drive these
 * states, and Step_Next advances the row or, past the last row, stops and queues EVCM:0. A step
 * time of zero makes the counter count up instead of down. Control ownership is merged with
 * temperature control through StatusManeger.myControl.
 */
using System;
using System.Threading;

namespace EPMonForVOSv201
{
    class VcumPrgCtrlMode
    {
        /// <summary>
        /// WaitTemp waits for the temperature, WaitTime only counts the step time, and Run holds a
        /// vacuum setpoint.
        /// </summary>
        public enum Stat { Stop, WaitTemp, WaitTime, Run };
        public bool Active;
        public Stat myStatus;

        VcumPrgCtrlParam myParam;
        StatusManeger myStatM;
        InitialFile myInit;
        USBcommForm myUSB;

        public int myStep;
        public int myCnt;

        /// <summary>
        /// Step seconds shown in TbCounter. It counts down toward 0, or counts up when the step
        /// time is 0.
        /// </summary>
        int myCounter;
        /// <summary>
        /// Latched per step once Check_ReachVcum succeeds, and cleared by Step_Next.
        /// </summary>
        public bool myReached;

        int mySV;

        /// <summary>
        /// Step time in seconds, fixed at step start. It picks the counting direction and is
        /// appended to the start command.
        /// </summary>
        int mySec;

        /// <summary>
        /// Set by Event_Pause; not read anywhere else in this class.
        /// </summary>
        bool myPause;


        /// <summary>
        /// True once EVCM:1 has been queued. Later setpoints use SSV2, and the stop paths send
        /// EVCM:0 only when it is set.
        /// </summary>
        bool CmdRun;

        public int PassedTime;
        public System.Windows.Forms.Timer myTimer;

        public VcumPrgCtrlMode(VcumPrgCtrlParam myParam, StatusManeger myStatM, InitialFile myInit, USBcommForm myUSB)
        {
            this.myParam = myParam;
            this.myStatM = myStatM;
            this.myInit = myInit;
            this.myUSB = myUSB;
            this.Active = false;
            this.CmdRun = false;
            this.myStatus = Stat.Stop;
            this.myPause = false;
            this.myStep = 0;
            this.myCnt = 0;
            this.myCounter = 0;
            this.myReached = false;
            this.mySV = 1000;
            this.mySec = 0;
            myTimer = new System.Windows.Forms.Timer();
            myTimer.Enabled = true;
            myTimer.Interval = 1000;
            myTimer.Stop(); 
        }


        /// <summary>
        /// Temp becomes TempVacum and anything else becomes Vacum; on release TempVacum becomes
        /// Temp and anything else becomes Monitor.
        /// </summary>
        private void Change_ControlStat(bool flag)
        {
            //True:Set Conditions to Control
            //False:Release Control
            if (flag)
            {
                if (myStatM.myControl == StatusManeger.Controller.Temp)
                    myStatM.myControl = StatusManeger.Controller.TempVacum;
                else
                    myStatM.myControl = StatusManeger.Controller.Vacum;
            }
            else
            {
                if (myStatM.myControl == StatusManeger.Controller.TempVacum)
                    myStatM.myControl = StatusManeger.Controller.Temp;
                else
                    myStatM.myControl = StatusManeger.Controller.Monitor;
            }
        }










        /// <summary>
        /// False while commands are pending. Otherwise true when PV is at or below SV, for example
        /// SV 10 with PV 9.5. Unparsable values give false.
        /// </summary>
        public bool Check_ReachVcum(string rcvSV, string rcvPV)
        {
            if (myUSB.myFIFO.Cnt > 0)
                return false;

            bool ret = false;

            if (float.TryParse(rcvSV, out float fv1) && float.TryParse(rcvPV, out float fv2))
            {
                if (fv2 <= fv1)
                    ret = true;
            }
            return ret;
        }

        /// <summary>
        /// A target that does not parse, such as "--", counts as reached. Otherwise only PV at or
        /// above the target passes: a target of 80 with PV 79.9 fails. An unparsable PV fails.
        /// </summary>
        public bool Check_ReachTemp(string temp, string rPV)
        {
            if (myUSB.myFIFO.Cnt > 0)
                return false;

            bool flag;
            if (float.TryParse(temp, out float fv1) == false)
                flag = true;
            else if (float.TryParse(rPV, out float fv2))
                flag = fv2 >= fv1;
            else
                flag = false;
            return flag;
        }

        /// <summary>
        /// Builds the SV label for the current step: "--" for a time-only step, the fixed SV once
        /// reached, and the slope SV while still approaching.
        /// </summary>
        public string Get_NowSV(string sv2, string svs)
        {
             string ret;
            if (myParam.Get_SV(myStep).Equals("--"))
                ret = "--";
            else if (myReached)
                ret = "SV: " + sv2 + "hPa";
            else
                ret = "SlopeSV: " + svs + "hPa";
            return ret;
        }

        void Pass_Counter(VcumPrgCtrlForm myForm, Language myLang)
        {
            this.PassedTime++;
            int pp = this.PassedTime;
            string vs = Lib.Sec_to_hhmmss(pp);
            myForm.Text = myLang.Get_label(Language.Tag.ProgramVcum) + "  [ " + vs + " ] ";
        }



        /// <summary>
        /// With mySec 0 it counts up without limit. Otherwise it counts down and holds at 0, for
        /// example 60, 59, … 0, 0.
        /// </summary>
        private void UpDown_Counter(System.Windows.Forms.TextBox tb)
        {
            if (mySec <= 0)
                myCounter++;
            else
                if(myCounter>0)myCounter--;

            tb.Text = Lib.Sec_to_hhmmss(myCounter);
        }



        /// <summary>
        /// Returns true only when the program has ended. There is no looping: past the last row it
        /// stops.
        /// </summary>
        private bool Step_Next(VcumPrgCtrlForm myForm, Language myLang)
        {
            myStep++;
            if (myStep >= myParam.LineCnt)
            {
                Active = false;
                Change_ControlStat(false);
                myTimer.Stop();
                if (CmdRun)
                {
                    myUSB.myFIFO.Set_Buff("EVCM:0");
                    CmdRun = false;
                }
                myStatus = Stat.Stop;
                return true;
            }
            else
            {
                myReached = false;
                myCounter = Lib.Get_MinToSec(myParam.Get_Time(myStep));
                mySec = myCounter;
                mySV = Lib.Get_FormatVcum(myParam.Get_SV(myStep));

                if (myStep > 0)
                {
                    myForm.myView.Rows[myStep - 1].Selected = false;
                }
                myForm.myView.Rows[myStep].Selected = true;
                // Each new step goes back to WaitTemp, so the temperature is checked again before
                // anything is sent.
                myStatus = Stat.WaitTemp;
                myForm.myView.CurrentCell = myForm.myView[0, myStep];
                // The title is reset here but PassedTime is not, so the next Pass_Counter
                // continues the total elapsed time.
                myForm.Text = myLang.Get_label(Language.Tag.ProgramVcum) + "  [ 00:00:00 ] ";
                myForm.TbInfo.Text = "Step: " + (myStep + 1).ToString() + ":↓";
                myForm.TbSVs.Text = "";
                myForm.TbCounter.Text = Lib.Sec_to_hhmmss(myCounter);
            }
            return false;
        }




        // Call by Main.Run
        //--->False: Do Nothing, True: Run...
        public bool Event_Run(VcumPrgCtrlForm myForm, Language myLang)
        {
            if (myParam.LineCnt < 1)
                return false;

            if (myStatus != Stat.Stop)
                return false;

            // Cleared so the first setpoint of a run is sent as EVCM:1.
            CmdRun = false;

            Active = true;
            Change_ControlStat(true);
            myStep = 0;
            myParam.StepCnt = myStep;
            myForm.myView.Rows[myStep].Selected = true;
            myForm.myView.CurrentCell = myForm.myView[0, myStep];
            myCnt = 0;
            myPause = false;
            myReached = false;
            myCounter = Lib.Get_MinToSec(myParam.Get_Time(myStep));
            mySec = myCounter;
            mySV = Lib.Get_FormatVcum(myParam.Get_SV(myStep));
            myForm.Text = myLang.Get_label(Language.Tag.ProgramVcum) + "  [ 00:00:00 ] ";
            myForm.TbInfo.Text = "Step: " + (myStep + 1).ToString() + ":↓";
            myForm.TbSVs.Text = "";
            myForm.TbCounter.Text = Lib.Sec_to_hhmmss(myCounter);
            // Nothing is queued at start; the first command waits for the temperature check in
            // Event_Cyclic.
            myStatus = Stat.WaitTemp;
            PassedTime = 0;
            myTimer.Start();
            return true;
        }




        // Call by Main.Stop
        //--->False: Not running or no command sent, True: Done Stop
        public bool Event_Stop(bool myStop)
        {

            // Returns false when idle. It returns true only if a start had been sent, and EVCM:0
            // goes out only when myStop is set.
            if (myStatus == Stat.Stop)
                return false;

            Active = false;
            myStatus = Stat.Stop;
            Change_ControlStat(false);
            myTimer.Stop();
            if (CmdRun)
            {
                if (myStop)
                    myUSB.myFIFO.Set_Buff("EVCM:0");
                CmdRun = false;
                return true;
            }
            return false;
        }



        // Call by Main.Cyclic
        public bool Event_Cyclic(VcumPrgCtrlForm myForm, Language myLang, string rcvSV2, string rcvPV2, string rcvPV1)
        {
            // WaitTemp -> WaitTime / Run

            Pass_Counter(myForm, myLang);

            // Pass_Counter has already run, so the title's elapsed time advances on every call,
            // even after a stop.
            if (myStatus == Stat.Stop)
                return false;

            if (myStatus == Stat.WaitTemp)
            {
                if (Check_ReachTemp(myParam.Get_Temp(myStep), rcvPV1))
                {
                    if (myParam.Get_SV(myStep).Equals("--"))
                    {
                        myStatus = Stat.WaitTime;
                    }
                    else
                    {
                        string str;
                        if (CmdRun)
                            str = "SSV2:";
                        else
                        {
                            str = "EVCM:1:";
                            CmdRun = true;
                        }
                        // With mySV 500 and mySec 600 on the first step, the queued command is
                        // "EVCM:1:500:600".
                        str += mySV.ToString();
                        if (mySec >= 0)
                            str += ":" + mySec.ToString();

                        myUSB.myFIFO.Set_Buff(str);
                        myStatus = Stat.Run;
                    }
                }
            }
            else if (myStatus == Stat.WaitTime)
            {
                bool ret = false;
                // A zero step time advances on the first call; otherwise the step ends when the
                // countdown reaches 0.
                if (mySec <= 0)
                {
                    ret = Step_Next(myForm, myLang);
                }
                else
                {
                    UpDown_Counter(myForm.TbCounter);
                    if (myCounter <= 0)
                    {
                        ret = Step_Next(myForm, myLang);
                    }
                }
                return ret;
            }
            else if (myStatus == Stat.Run)
            {
                // The setpoint is re-sent if needed. The reach test then runs until it first
                // succeeds, and the arrow in TbInfo turns from ↓ to → at that point.
                Check_SV(rcvSV2);

                if (myReached == false)
                {
                    myReached = this.Check_ReachVcum(rcvSV2, rcvPV2);
                    if (myReached)
                        myForm.TbInfo.Text = "Step: " + (myStep + 1).ToString() + ":→";
                    else
                        myForm.TbInfo.Text = "Step: " + (myStep + 1).ToString() + ":↓";
                }

                // The counter runs from the start of Run, before the reach. With mySec 300 and a
                // reach after 120 cycles, 180 seconds remain. With a reach after 400 cycles the
                // counter is already 0 and the step ends on that cycle.
                UpDown_Counter(myForm.TbCounter);

                bool exist = false;
                // With a zero step time the step ends as soon as the pressure is reached.
                if (mySec <= 0)
                {
                    if (myReached)
                        exist = true;
                }
                else
                {
                    if (myReached)
                    {
                        if (myCounter <= 0)
                            exist = true;
                    }
                }
                if (exist)
                {
                    return Step_Next(myForm, myLang);
                }
                else
                    return false;
            }


            return false;
        }


        /// <summary>
        /// Skipped while commands are pending and for "--" steps. The program SV is compared as
        /// text with the reported SV2. On a mismatch it re-sends mySV with the remaining myCounter,
        /// not the full mySec, so the device gets only the time that is left.
        /// </summary>
        private void Check_SV(string rSV)
        {
            if (myUSB.myFIFO.Cnt > 0)
                return;


            string sv = myParam.Get_SV(myStep);

            if (sv.Equals("--"))
                return;

            if (sv.Equals(rSV) == false)
            {
                string str;
                if (CmdRun)
                    str = "SSV2:";
                else
                {
                    str = "EVCM:1:";
                    CmdRun = true;
                }
                str += mySV.ToString();
                if (myCounter >= 0)
                    str += ":" + myCounter.ToString();


                myUSB.myFIFO.Set_Buff(str);
            }
        }



        // Call by Form1.Event_Pause
        public bool Event_Pause(bool flag)
        {
            if (myStatus == Stat.Stop)
                return false;

            if (flag)
                myTimer.Stop();
            else
                myTimer.Start();
            myPause = flag;
            return true;
        }
    }
}
