/*
 * Runs temperature normal-control mode by queuing text commands into the USB form's FIFO. Stop_Run
 * and Run_Stop switch between Stop and Run and send the ETMP on/off command. They also merge this
 * mode into the shared StatusManeger controller, which becomes TempVacum when vacuum control is
 * already active. Update_SV stores a new setpoint and sends SSV1 when it differs from the received
 * one. While running, Run_Cyclic resends the last setpoint whenever the received value disagrees
 * with it.
 */
namespace EPMonForVOSv201
{
    using System;
    using System.Windows.Forms;

    class TempNorCtrlMode
    {
        public Stat myStats;

        private StatusManeger myStatM;
        private InitialFile myInit;

        public bool Active;
        public int PassedTime;
        /// <summary>
        /// Setpoint in hundredths as sent in SSV1 and ETMP; Check_SV1 resends it.
        /// </summary>
        private int mySV;
        public System.Windows.Forms.Timer myTimer;

        public TempNorCtrlMode( StatusManeger myStatM, InitialFile myInit)
        {
            this.myStatM = myStatM;
            this.myInit = myInit;

            Active = false;
            myStats = Stat.Stop;
            PassedTime = 0;
            myTimer = new System.Windows.Forms.Timer();
            // The timer is enabled and then stopped, so it starts out idle until Stop_Run starts
            // it.
            myTimer.Enabled = true;
            myTimer.Interval = 1000;
            myTimer.Stop();
            mySV = 0;
        }
        public bool Update_SV(string SndSV, string RcvSV, USBcommForm myUSB)
        {
            // "--" means no setpoint, so nothing is stored and nothing is sent.
            if (SndSV.Equals( "--") ) return false;

            // Stored even when no command is sent, so the next Stop_Run sends this value.
            myInit.TempSV = SndSV;

            bool ret = false;

            string sSV = Lib.Get_StringValue(SndSV, "F1");
            string rSV = Lib.Get_StringValue(RcvSV, "F1");

            if (!sSV.Equals(rSV) ) 
            {
                if ( float.TryParse(sSV, out float val) )
                {
                    // "25.5" gives 2550 and queues "SSV1:2550"; the cast truncates any digits past
                    // the second decimal.
                    mySV = (int)(val * 100);
                    myUSB.myFIFO.Set_Buff("SSV1:" + mySV.ToString());
                    ret = true;
                }
            }
            return ret;
        }

        public bool Stop_Run(TextBox SndSV, USBcommForm myUSB)
        {
            if ( myStats != Stat.Stop) return false;

            Active = true;
            if ( myStatM.myControl == StatusManeger.Controller.Vacum)
            {
                myStatM.myControl = StatusManeger.Controller.TempVacum;
            }
            else
            {
                myStatM.myControl = StatusManeger.Controller.Temp;
            }

            string val = myInit.TempSV;

            SndSV.Text = val;

            string str;

            // An unparsable stored setpoint still turns control on, only without a value.
            if (float.TryParse(val, out float ftmp))
            {
                mySV = (int)(ftmp * 100);
                str = "ETMP:1:" + mySV.ToString();
            }
            else
            {
                str = "ETMP:1";
            }
            myUSB.myFIFO.Set_Buff(str);
            PassedTime = 0;
            myTimer.Start();
            myStats = Stat.Run;

            return true;
        }

        public bool Run_Stop(bool send, USBcommForm myUSB)
        {
            if (myStats != Stat.Run) return false;

            Active = false;

            if (myStatM.myControl == StatusManeger.Controller.TempVacum)
            {
                myStatM.myControl = StatusManeger.Controller.Vacum;
            }
            else
            {
                myStatM.myControl = StatusManeger.Controller.Monitor;
            }
            // A false send changes only local state and queues no ETMP:0.
            if (send)
            {
                myUSB.myFIFO.Set_Buff("ETMP:0");
            }
            myTimer.Stop();
            myStats = Stat.Stop;

            return true;
        }

        public bool Run_Cyclic(TextBox rSV, TextBox sSV, USBcommForm myUSB)
        {
            if ( myStats != Stat.Run)
            {
                rSV.Text = "";
                return false;
            }
            Check_SV1(rSV.Text, sSV.Text, myUSB);

            return true;
        }



        private void Check_SV1(string rSV, string sSV, USBcommForm myUSB)
        {
            // Skips the check while commands are still queued, so SSV1 is not piled up behind
            // them.
            if (myUSB.myFIFO.Cnt > 0) return;

            if (!Lib.Get_Val(rSV, out float rv)) return;
            if (!Lib.Get_Val(sSV, out float sv)) return;


            // Both texts are compared after parsing, and any difference resends mySV, the last
            // value set by Update_SV or Stop_Run.
            if (rv != sv)
            {
                myUSB.myFIFO.Set_Buff("SSV1:" + mySV.ToString());
            }
            return;
        }

        public enum Stat
        {
            Stop,
            Run
        }
    }
}
