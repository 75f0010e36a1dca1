/*
 * Holds a vacuum program as three parallel string arrays (temperature, setpoint and time per
 * step), read from or written to Shift-JIS CSV, or copied from a DataGridView. Unlike the
 * temperature program it has no loop line: reading stops at the first line without a comma, and
 * that line is discarded. After each read, StepCnt is set equal to LineCnt. myStep chooses the
 * step returned by the parameterless Get_SV.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;

namespace EPMonForVOSv201
{
    class VcumPrgCtrlParam
    {
        private string[] Temp;
        private string[] SV;
        private string[] Time;
        public int LineCnt;
        public int StepCnt;
        public int myStep;
        public InitialFile iniFile;

        public VcumPrgCtrlParam(InitialFile iniFile)
        {
            this.iniFile = iniFile;
            LineCnt = 0;
            myStep = 0;
            // Reads the configured file at once; if the file does not exist, one step of "--"
            // values is used and iniFile.VcumFile is cleared.
            Read_File(iniFile.VcumFile);
        }

        public void Read_File(string file_name)
        {
            StepCnt = 0;
            string ss = String.Empty;

            List<string> lTemp = new List<string>();
            List<string> lSV = new List<string>();
            List<string> lTime = new List<string>();

            string cc;
            if (Lib.Is_FileExits(file_name))
            {
                StreamReader sr = new StreamReader(
                    file_name,
                    Encoding.GetEncoding("shift_jis")
                    );

                LineCnt = 0;
                int len = 0;

                while (!sr.EndOfStream)
                {
                    ss = sr.ReadLine();

                    // A line without a comma ends the read, and its text is not used.
                    int val = ss.IndexOf(",");
                    if (val < 0)
                    {
                        break;
                    }
                    cc = ss.Substring(0, val);
                    lTemp.Add(Lib.Update_SV(cc, "F1"));

                    int val2 = ss.IndexOf(",", val + 1);
                    // A line with only one comma gets "--" setpoint and time and ends the read;
                    // LineCnt is not increased for it.
                    if (val2 < 0)
                    {
                        lSV.Add("--");
                        lTime.Add("--");
                        break;
                    }

                    len = val2 - val - 1;
                    cc = Lib.Convert_ValString(ss.Substring(val + 1, len));
                    lSV.Add(cc);

                    cc = ss.Substring(val2 + 1);
                    // The time field is stored exactly as written, with no conversion, unlike the
                    // setpoint.
                    lTime.Add(cc);

                    LineCnt++;
                }

                Temp = lTemp.ToArray();
                SV = lSV.ToArray();
                Time = lTime.ToArray();

                sr.Close();
            }
            else
            {
                // With no file, the single step holds "--" in every field.
                LineCnt = 1;
                Temp = new string[] { "--" };
                SV = new string[] { "--" };
                Time = new string[] { "--" };

                iniFile.VcumFile = "";
            }
            // For example, three complete lines give 3, and a missing file gives 1.
            StepCnt = LineCnt;
        }

        public void Save_File(string file_name, DataGridView view)
        {
            Encoding enc = Encoding.GetEncoding("shift_jis");
            StreamWriter sw;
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
                    // A new file is created with File.CreateText, which writes UTF-8, while an
                    // existing file is rewritten in Shift-JIS.
                    sw = File.CreateText(file_name);
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                    return;
                }
            }

            // Skips the grid's last row, taken to be the empty new-row line. No bounds are applied
            // here, only formats and fallback text.
            int cnt = view.Rows.Count - 1;
            for (int i = 0; i < cnt; i++)
            {
                string ss = Lib.Value_to_String(view.Rows[i].Cells[0].Value, "F1", "--") + ",";
                ss += Lib.Value_to_String(view.Rows[i].Cells[1].Value, "F0", "--") + ",";
                ss += Lib.Value_to_String(view.Rows[i].Cells[2].Value, "F0", "0");

                sw.WriteLine(ss);
            }

            sw.Close();
        }

        /// <summary>
        /// Rebuilds the arrays from every grid row except the last. Temperatures are passed bounds
        /// 0 to 240, setpoints 0 to 1000 and times 0 to 999, and LineCnt ends equal to the array
        /// length.
        /// </summary>
        public void Set_Param(DataGridView view)
        {
            int cnt = view.Rows.Count - 1;

            Temp = new string[cnt];
            SV = new string[cnt];
            Time = new string[cnt];
            LineCnt = 0;

            for (int i = 0; i < cnt; i++)
            {
                Temp[i] = Lib.Value_to_String(view.Rows[i].Cells[0].Value, (float)0.0, (float)240.0, "F1", "--");
                SV[i] = Lib.Value_to_String(view.Rows[i].Cells[1].Value, (float)0.0, (float)1000.0, "F0", "--");
                Time[i] = Lib.Value_to_String(view.Rows[i].Cells[2].Value, (float)0.0, (float)999.0, "F0", "0");
                LineCnt++;
            }

        }

        /// <summary>
        /// For an index past the end, this getter and the other two return "--", including
        /// Get_Time.
        /// </summary>
        public string Get_Temp(int index)
        {
            int cnt = Temp.Length;
            if (index >= cnt)
            {
                return "--";
            }
            else
            {
                return Temp[index];
            }
        }

        public string Get_SV(int index)
        {
            int cnt = SV.Length;
            if (index >= cnt)
            {
                return "--";
            }
            else
            {
                return SV[index];
            }
        }

        /// <summary>
        /// Returns the setpoint of the step chosen by myStep, or "--" once myStep is past the last
        /// step.
        /// </summary>
        public string Get_SV()
        {
            return Get_SV(myStep);
        }

        public string Get_Time(int index)
        {
            int cnt = Time.Length;
            if (index >= cnt)
            {
                return "--";
            }
            else
            {
                return Time[index];
            }
        }

    }
}
