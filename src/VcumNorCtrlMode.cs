/*
 * Runs vacuum normal-control mode by queuing commands into the USB form's FIFO, in parallel with
 * the temperature mode. Stop_Run and Run_Stop switch between Stop and Run, send the EVCM on/off
 * command and set StatusManeger.VcumCtrl. They also merge vacuum control into the shared
 * controller, so Temp and Vacum combine into TempVacum and split back. Update_SV stores a setpoint
 * and sends SSV2 when it differs from the received one. While running, Run_Cyclic resends the
 * stored value whenever the two texts disagree.
 */
namespace EPMonForVOSv201
{
    using System;
    using System.Windows.Forms;

    class VcumNorCtrlMode
    {
        private StatusManeger myStatM;
        private InitialFile myInit;
        public bool Active;
        public Stat myStatus;
        public System.Windows.Forms.Timer myTimer;
        public int PassedTime;
        /// <summary>
        /// Setpoint in tenths as sent in SSV2 and EVCM; for example, "50" gives 500.
        /// </summary>
        public int mySV;
        public VcumNorCtrlMode(StatusManeger myStatM, InitialFile myInit)
        {
            this.myStatM = myStatM;
            this.myInit = myInit;

            Active = false;
            myStatus = Stat.Stop;
            PassedTime = 0;
            myTimer = new System.Windows.Forms.Timer();
            myTimer.Enabled = true;
            myTimer.Interval = 1000;
            myTimer.Stop();
        }
        public bool Update_SV(string sSV, string rSV, USBcommForm myUSB)
        {
            if (sSV.Equals("--")) return false;

            // "--" returns before storing; any other text is kept in myInit even when nothing is
            // sent.
            myInit.VcumSV = sSV;

            bool ret = false;

            // Both values are normalized by Lib.Get_StringValue before the text comparison, so
            // only a real change sends SSV2.
            string s = Lib.Get_StringValue(sSV);
            string r = Lib.Get_StringValue(rSV);

            if (!s.Equals(r) )
            {
                // Only a whole number is sent; a decimal text fails int.TryParse and nothing is
                // queued.
                if ( int.TryParse(s, out int i) )
                {
                    mySV =  i * 10;
                    myUSB.myFIFO.Set_Buff("SSV2:" + mySV.ToString());
                    ret = true;
                }
            }

            return ret;
        }

        public bool Stop_Run(TextBox tbSV, USBcommForm myUSB)
        {
            if ( myStatus != Stat.Stop) return false;

            Active = true;
            myStatM.VcumCtrl = true;

            // When temperature control is already on, the controller becomes TempVacum; otherwise
            // it becomes Vacum.
            if (myStatM.myControl == StatusManeger.Controller.Temp)
            {
                myStatM.myControl = StatusManeger.Controller.TempVacum;
            }
            else
            {
                myStatM.myControl = StatusManeger.Controller.Vacum;
            }
            // An unparsable stored setpoint still turns vacuum control on, using the bare
            // "EVCM:1".
            if ( int.TryParse(Lib.Get_StringValue(myInit.VcumSV), out int val) )
            {
                mySV = val * 10;
                myUSB.myFIFO.Set_Buff("EVCM:1:" + mySV.ToString() );
            }
            else
            {
                myUSB.myFIFO.Set_Buff("EVCM:1");
            }
            // The setpoint box shows the stored text as given, not the scaled value.
            tbSV.Text = myInit.VcumSV;
            PassedTime = 0;
            myTimer.Start();
            myStatus = Stat.Run;
            return true;
        }

        public bool Run_Stop(bool send, USBcommForm myUSB)
        {
            if (myStatus != Stat.Run) return false;

            Active = false;
            myStatM.VcumCtrl = false;
            // Leaving TempVacum falls back to Temp, so temperature control keeps running.
            if ( myStatM.myControl == StatusManeger.Controller.TempVacum)
            {
                myStatM.myControl = StatusManeger.Controller.Temp;
            }
            else
            {
                myStatM.myControl = StatusManeger.Controller.Monitor;
            }
            // A false send changes only local state and queues no EVCM:0.
            if (send)
            {
                myUSB.myFIFO.Set_Buff("EVCM:0");
            }
            myTimer.Stop();
            myStatus = Stat.Stop;
            return true;
        }

        public bool Run_Cyclic(TextBox rSV, TextBox sSV, USBcommForm myUSB)
        {
            if (myStatus != Stat.Run)
            {
                rSV.Text = "";
                return false;
            }
            Check_SV1(rSV.Text, sSV.Text, myUSB);

            return true;
        }
        private void Check_SV1(string rSV, string sSV, USBcommForm myUSB)
        {
            // Skips the check while commands are still queued, or while the setpoint text is "--".
            if (myUSB.myFIFO.Cnt > 0) return;
            if (sSV.Equals("--")) return;

            // Compares the raw texts, unlike the temperature mode, so any text difference resends
            // the last scaled mySV.
            if ( !sSV.Equals(rSV) )
            {
                myUSB.myFIFO.Set_Buff("SSV2:" + mySV.ToString());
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
