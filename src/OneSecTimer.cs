/*
 * Turns a WinForms timer that ticks every 10 ms into a once-per-second event and a count of
 * elapsed seconds. Each tick compares the wall-clock second with the last one seen. The first
 * change after Start only records StartTime, and each later change raises CyclicEvent. Counter
 * then feeds both the elapsed-time string and the clock-time string.
 */
namespace EPMonForVOSv201
{
    using System;
    using System.Windows.Forms;

    class OneSecTimer
    {
        public System.Windows.Forms.Timer myTimer; 
        private int Counter;
        private int mySecond;
        private DateTime StartTime;

        public delegate void CyclicEventHandler(object sender, EventArgs e);

        public event CyclicEventHandler CyclicEvent;


        public OneSecTimer(System.Windows.Forms.Timer timer)
        {
            myTimer = timer;
            myTimer.Enabled = false;
            // A 10 ms interval catches a change of DateTime.Now.Second within about 10 ms of the
            // second boundary.
            myTimer.Interval = 10;
            myTimer.Tick += new System.EventHandler(this.Timer_Tick);
            myTimer.Stop();
        }
        public void Start()
        {
            // Calling Start while the timer already runs does nothing, so Counter and mySecond are
            // not reset.
            if ( !myTimer.Enabled)
            {
                Counter = 0;
                mySecond = DateTime.Now.Second;
                myTimer.Enabled = true;
                myTimer.Start();
            }
        }
        protected virtual void OnTime(EventArgs e)
        {
            CyclicEvent(this, e);
        }
        private void Timer_Tick(object sender, EventArgs e)
        {
            if ( mySecond != DateTime.Now.Second)
            {
                mySecond = DateTime.Now.Second;

                // Counter is 0 only at the first boundary after Start, which anchors StartTime and
                // raises no event.
                if (Counter <= 0)
                {
                    StartTime = DateTime.Now;
                }
                else
                {
                    OnTime(new EventArgs());
                }
                Counter++;
            }
        }
        public string Get_NowTime()
        {
            // Counter is split into minutes and seconds and added to StartTime; for example, 125
            // gives a span of 2 min 5 s.
            int min = Counter / 60;
            int sec = Counter % 60;
            TimeSpan tgap = new  TimeSpan(0, 0, min, sec);
            return (StartTime + tgap).ToString("yyyy/MM/dd HH:mm:ss");
        }
        public string Get_Counter()
        {
            int sec = Counter;

            return Lib.Sec_to_hhmmss(sec);
        }
    }
}
