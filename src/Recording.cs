/*
 * Keeps two Shift_JIS text files: a history file opened by the constructor, with its old contents
 * first read into readBuff, and a CSV log opened on demand. History lines get a timestamp prefix.
 * Log rows are written only while the log is open and are thinned by a counter, so one call in
 * every cth is kept.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;     //for MessageBox

namespace EPMonForVOSv201
{
    class Recording
    {
        private const string HisfileName = "EPMon_VOS.TXT";
        private StreamWriter LoggWriter;
        private StreamWriter HisWriter;
        public bool HisFileOpen;
        public bool LogFileOpen;
        private int myCnt;
        public string readBuff;

        public Recording()
        {
            Encoding enc = Encoding.GetEncoding("Shift_JIS");
            if (File.Exists(HisfileName))
            {
                // The reader is closed before the append writer opens the same file.
                StreamReader readWriter = new StreamReader(HisfileName, enc);
                readBuff = readWriter.ReadToEnd();
                readWriter.Close();
                HisWriter = new StreamWriter(HisfileName, true, enc);
            }
            else
            {
                readBuff = "";
                HisWriter = new StreamWriter(HisfileName, false, enc);
            }
            HisFileOpen = true;
            LogFileOpen = false;
            myCnt = 0;
        }

        public void Open_LoggFile(string file)
        {
            Encoding enc = Encoding.GetEncoding("shift_jis");
            if (File.Exists(file))
            {
                //file exits
                LoggWriter = new StreamWriter(file, true, enc);
            }
            else
            {
                LoggWriter = File.CreateText(file);
            }
            // The header is written on every open, so reopening an existing log adds another
            // header row.
            LoggWriter.WriteLine("Data:Time,TempPV('c),TempSV('c),VcumPV(hPa),VcumSV(hPa)");
            LogFileOpen = true;
        }

        public void Close_LoggFile()
        {
            // Call this only after Open_LoggFile, because LoggWriter is null before then.
            LoggWriter.Close();
            LogFileOpen = false;
        }

        public void Close_HisFile()
        {
            HisWriter.Close();
            HisFileOpen = false;
        }
        public void Add_HisFile(string ss)
        {
            // Lines take the form "current-culture timestamp,ss".
            string ss1 = DateTime.Now.ToString();
            ss1 += ",";
            ss1 += ss;

            HisWriter.WriteLine(ss1);
        }

        public void Add_Logg(string tm, int cth, string[] pv, string[] sv)
        {
            // If cth is zero or less, nothing is written and the counter is left alone. pv and sv
            // need at least two entries.
            if (LogFileOpen && cth > 0)
            {
                // With cth=3, calls 1, 4 and 7 write rows while myCnt cycles 1, 2, 0. The counter
                // is not reset when a log is reopened.
                if (myCnt == 0)
                {
                    string ss;
                    ss = tm + ",";
                    ss = ss + pv[0] + ",";
                    ss = ss + sv[0] + ",";
                    ss = ss + pv[1] + ",";
                    ss += sv[1];
                    LoggWriter.WriteLine(ss);
                }
                myCnt++;
                if (myCnt >= cth)
                {
                    myCnt = 0;
                }
            }
        }
    }
}
