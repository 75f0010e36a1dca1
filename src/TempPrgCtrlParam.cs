/*
 * Holds a temperature program as three parallel string arrays (setpoint, time and priority per
 * step) plus a loop-count string, stored as Shift-JIS CSV. Read_File parses SV,Time,Pri lines
 * until a line without a comma, which is taken as the loop count. Set_Param rebuilds the arrays
 * from a DataGridView, and Save_File writes grid rows followed by the loop line. For an index at
 * or past the end of an array, the Get_ methods return fixed defaults.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;            //for StreamReader
using System.Windows.Forms;

namespace EPMonForVOSv201
{
    class TempPrgCtrlParam
    {
        private string[] SV;
        private string[] Time;
        private string[] Pri;
        public string Loop;
        /// <summary>
        /// Counts only complete three-field lines or grid rows. A two-field final line adds array
        /// entries without raising this count.
        /// </summary>
        public int LineCnt;
        public int StepCnt;
        public int LoopCnt;
        public int myStep;
        public InitialFile iniFile;

        public TempPrgCtrlParam(InitialFile iniFile)
        {
            this.iniFile = iniFile;
            Loop = "1";
            LineCnt = 0;
            myStep = 0;
            // Reads the configured file at once; if the file does not exist, one default step is
            // used and iniFile.TempFile is cleared.
            Read_File(iniFile.TempFile);
        }

        public void Read_File(string file_name)
        {
            StepCnt = 0;
            LoopCnt = 0;
            string ss = String.Empty;

            List<string> lSV = new List<string>();
            List<string> lTime = new List<string>();
            List<string> lPri = new List<string>();

            string cc;
            if (Lib.Is_FileExits(file_name))
            {
                // Files are read as Shift-JIS.
                StreamReader sr = new StreamReader(
                    file_name,
                    Encoding.GetEncoding("shift_jis")
                    );

                LineCnt = 0;
                while (!sr.EndOfStream)
                {
                    ss = sr.ReadLine();
                    int val = ss.IndexOf(",");
                    // A line without a comma ends the table and is read as the loop count, with
                    // "--" becoming "1"; any lines after it are ignored.
                    if (val < 0)
                    {
                        cc = Lib.Convert_ValString(ss);

                        if (cc.Equals("--"))
                        {
                            Loop = "1";
                        }
                        else
                        {
                            Loop = cc;
                        }
                        break;
                    }
                    cc = ss.Substring(0, val);
                    // The setpoint is stored reformatted by Update_SV with one decimal place.
                    lSV.Add(Lib.Update_SV(cc, "F1"));

                    int val2 = ss.IndexOf(",", val + 1);
                    // A line with only one comma gets time "1" and priority "Time" and ends
                    // parsing; LineCnt is not increased for it, and Loop keeps its earlier value.
                    if (val2 < 0)
                    {
                        lTime.Add("1");
                        lPri.Add("Time");
                        break;
                    }

                    // This is the length of the middle field. For "50.0,30,Temp", val is 4 and
                    // val2 is 7, so val1 is 2 and the time text is "30".
                    int val1 = val2 - val - 1;

                    cc = Lib.Convert_ValString(ss.Substring(val + 1, val1));
                    if (!cc.Equals("--"))
                    {
                        lTime.Add(cc);
                    }
                    else
                    {
                        lTime.Add("1");
                    }

                    // Only the exact text Temp is kept; anything else after the second comma,
                    // including a trailing space, becomes Time.
                    cc = ss.Substring(val2 + 1);

                    if (cc == null)
                    {
                        lPri.Add("Time");
                    }
                    else
                    {
                        if (cc.Equals("Temp"))
                        {
                            lPri.Add("Temp");
                        }
                        else
                        {
                            lPri.Add("Time");
                        }
                    }
                    LineCnt++;
                }

                SV = lSV.ToArray();
                Time = lTime.ToArray();
                Pri = lPri.ToArray();

                sr.Close();
            }
            else
            {
                // With no file, the program is one step: 40.0, 1 minute, time priority, loop 1.
                LineCnt = 1;
                Loop = "1";
                SV = new string[] { "40.0" };
                Time = new string[] { "1" };
                Pri = new string[] { "Time" };

                // Clears the stored path so it is not offered again.
                iniFile.TempFile = "";
            }
        }

        public void Save_File(string file_name, DataGridView view, string loop)
        {
            Encoding enc = Encoding.GetEncoding("shift_jis");
            StreamWriter sw;
            // An existing file is rewritten in Shift-JIS, but a new file is made with
            // File.CreateText, which writes UTF-8.
            if (Lib.Is_FileExits(file_name))
            {
                //上書き
                try
                {
                    sw = new StreamWriter(file_name, false, enc);
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                    return;
                }
            }
            else
            {
                //新規
                try
                {
                    sw = File.CreateText(file_name);
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                    return;
                }
            }

            // Subtracting 1 skips the grid's last row, which is taken to be the empty new-row
            // line.
            int cnt = view.Rows.Count - 1;
            for (int i = 0; i < cnt; i++)
            {
                string ss = Lib.Value_to_String(view.Rows[i].Cells[0].Value, "F1", "--") + ",";
                ss += Lib.Value_to_String(view.Rows[i].Cells[1].Value, "F0", "0") + ",";
                ss += Lib.Value_to_String(view.Rows[i].Cells[2].Value, "Time");

                sw.WriteLine(ss);
            }
            // The loop count is written as the final comma-free line, which Read_File reads back
            // into Loop; a non-numeric value is written as "1".
            if (Lib.Is_ValueString(loop))
            {
                sw.WriteLine(loop);
            }
            else
            {
                sw.WriteLine("1");
            }

            sw.Close();
        }

        /// <summary>
        /// Replaces all three arrays with the grid's rows, except the last row. Setpoints are
        /// passed bounds 40 to 240 and times 0 to 999, together with the format and fallback text.
        /// LineCnt ends equal to the array length, and a non-numeric loop becomes "1".
        /// </summary>
        public void Set_Param(DataGridView view, string loop)
        {
            int cnt = view.Rows.Count - 1;

            SV = new string[cnt];
            Time = new string[cnt];
            Pri = new string[cnt];
            LineCnt = 0;

            for (int i = 0; i < cnt; i++)
            {
                SV[i] = Lib.Value_to_String(view.Rows[i].Cells[0].Value,
                    (float)40.0, (float)240.0, "F1", "--");
                Time[i] = Lib.Value_to_String(view.Rows[i].Cells[1].Value,
                    (float)0.0, (float)999.0, "F0", "0");
                Pri[i] = Lib.Value_to_String(view.Rows[i].Cells[2].Value, "Time");
                LineCnt++;
            }

            if (Lib.Is_ValueString(loop))
            {
                Loop = loop;
            }
            else
            {
                Loop = "1";
            }

        }

        /// <summary>
        /// Returns "--" past the end of the array; otherwise it returns the setpoint reformatted
        /// with one decimal place.
        /// </summary>
        public string Get_SV(int index)
        {
            int cnt = SV.Length;

            string ss;
            if (index >= cnt)
            {
                ss = "--";
            }
            else
            {
                ss = Lib.Update_SV(SV[index], "F1");
            }

            return ss;
        }

        /// <summary>
        /// Returns "0" past the end of the array, or when the stored time is not a numeric string.
        /// </summary>
        public string Get_Time(int index)
        {
            int cnt = Time.Length;

            string ss;
            if (index >= cnt)
            {
                ss = "0";
            }
            else
            {
                ss = Time[index];
                if (!Lib.Is_ValueString(ss))
                {
                    ss = "0";
                }
            }

            return ss;
        }

        /// <summary>
        /// Only "Temp" is returned as is; null, any other text, or an index past the end gives
        /// "Time".
        /// </summary>
        public string Get_Pri(int index)
        {
            int cnt = Pri.Length;

            string ss;
            if (index >= cnt)
            {
                ss = "Time";
            }
            else
            {
                ss = Pri[index];
                if (ss == null)
                {
                    ss = "Time";
                }
                else
                {
                    if (ss.Equals("Temp"))
                    {
                        ss = "Temp";
                    }
                    else
                    {
                        ss = "Time";
                    }
                }
            }

            return ss;

        }

        /// <summary>
        /// Loop text that is not an integer, such as "2.5" or "--", gives 0; "3" gives 3.
        /// </summary>
        public int Get_LoopCnt()
        {
            int cnt;
            if (!int.TryParse(Loop, out cnt))
            {
                cnt = 0;
            }
            return cnt;
        }

    }
}
