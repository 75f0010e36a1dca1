/*
 * Tracks whether the Vcum run and the Temp run are on, using only the low two bits of an input
 * value: bit 0 stands for Vcum and bit 1 for Temp. Each call to Event_Driven compares those bits
 * with the state kept from the previous call. When they differ, it builds a localized message
 * naming each run that was forced to start or stop, and then stores the new state. Because the
 * state carries over between calls, the first call always compares against Stop.
 */
namespace EPMonForVOSv201
{
    class MonitorMode
    {
        /// <summary>
        /// The state from the last call, starting at Stop. It is public, so code outside this class
        /// can read or reset it.
        /// </summary>
        public Stat myStats;

        public MonitorMode()
        {
            this.myStats = Stat.Stop;
        }
        /// <summary>
        /// Gives ss the value "--" when the masked bits match the current state, so no message
        /// appears. Otherwise ss joins one label per run that changed with " &amp; ". For example,
        /// in TempRun with val = 5, val2 is 1, ss becomes the ForcedVcumRun and ForcedTempStop
        /// labels, and the state becomes VcumRun.
        /// </summary>
        public void Event_Driven(int val, Language myLang, StatusManeger myStatM, out string ss)
        {
            // Masks off every bit above bit 1, so 0x07 is read as 3, which means both runs are on.
            int val2 = val & 0x03;
            ss = "--";

            if ( myStats == Stat.Stop)
            {
                if (val2 == 1)
                {
                    ss = myLang.Get_label(Language.Tag.ForcedVcumRun);
                    myStats = Stat.VcumRun;
                }
                else if ( val2 ==2)
                {
                    ss = myLang.Get_label(Language.Tag.ForcedTempRun);
                    myStats = Stat.TempRun;
                }
                else if ( val2 == 3)
                {
                    ss = myLang.Get_label(Language.Tag.ForcedVcumRun);
                    ss = ss + " & ";
                    ss = ss + myLang.Get_label(Language.Tag.ForcedTempRun);
                    myStats = Stat.BouthRun;
                }
            }
            else if ( myStats == Stat.VcumRun)
            {
                if ( val2 == 0)
                {
                    ss = myLang.Get_label(Language.Tag.ForcedVcumStop);
                    myStats = Stat.Stop;
                }
                else if ( val2 == 2)
                {
                    ss = myLang.Get_label(Language.Tag.ForcedVcumStop);
                    ss = ss + " & ";
                    ss = ss + myLang.Get_label(Language.Tag.ForcedTempRun);
                    myStats = Stat.TempRun;
                }
                else if ( val2 == 3)
                {
                    ss = myLang.Get_label(Language.Tag.ForcedTempRun);
                    myStats = Stat.BouthRun; 
                }
            }
            else if ( myStats == Stat.TempRun)
            {
                if (val2 == 0)
                {
                    ss = myLang.Get_label(Language.Tag.ForcedTempStop);
                    myStats = Stat.Stop;
                }
                else if (val2 == 1)
                {
                    ss = myLang.Get_label(Language.Tag.ForcedVcumRun);
                    ss = ss + " & ";
                    ss = ss + myLang.Get_label(Language.Tag.ForcedTempStop);
                    myStats = Stat.VcumRun;
                }
                else if ( val2 == 3)
                {
                    ss = myLang.Get_label(Language.Tag.ForcedVcumRun);
                    myStats = Stat.BouthRun;
                }
            }
            else if ( myStats == Stat.BouthRun)
            {
                if ( val2 == 0)
                {
                    ss = myLang.Get_label(Language.Tag.ForcedVcumStop);
                    ss = ss + " & ";
                    ss = ss + myLang.Get_label(Language.Tag.ForcedTempStop);
                    myStats = Stat.Stop;
                }
                else if ( val2 == 1)
                {
                    ss = myLang.Get_label(Language.Tag.ForcedTempStop);
                    myStats = Stat.VcumRun;
                }
                else if ( val2 == 2)
                {
                    ss = myLang.Get_label(Language.Tag.ForcedVcumStop);
                    myStats = Stat.TempRun;
                }
            }
        }

        /// <summary>
        /// BouthRun is the state with both bits set (val2 == 3).
        /// </summary>
        public enum Stat
        {
            Stop,
            VcumRun,
            TempRun,
            BouthRun
        }
    }
}
