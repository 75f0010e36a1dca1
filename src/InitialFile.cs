/*
 * Holds settings as public string fields whose initializers are the defaults. The constructor
 * reads them from a name=value text file by reflection, and save writes them back the same way. A
 * new public string field therefore becomes a setting with no other code.
 */
using System.IO;
using System.Reflection;
using System.Text;

namespace EPMonForVOSv201
{
    /// <summary>
    /// 初期化ファイル（名前=値 の行）
    /// </summary>
    class InitialFile
    {
        /// <summary>
        /// Relative name, so the file is looked up in the current working directory.
        /// </summary>
        private const string FileName = "EPMon_VOS.ini";

        public string Port = "COM1";
        public string MainForm_Xpos = "10";
        public string MainForm_Ypos = "10";
        public string MainForm_WW = "330";
        public string MainForm_HH = "740";
        public string GraphForm_Xpos = "350";
        public string GraphForm_Ypos = "10";
        public string GraphForm_WW = "700";
        public string GraphForm_HH = "500";
        public string TempScale = "3";
        public string VcumScale = "7";
        public string TimeScale = "2";
        public string Option = "true";
        public string TempProgram = "false";
        public string TempSV = "40.0";
        public string VcumProgram = "false";
        public string VcumSV = "500";
        public string RecIntervol = "5";
        public string RecFile = "EPMon_VOS_REC.csv";
        public string TempFile = "";
        public string VcumFile = "";
        public string CyncFile = "";

        /// <summary>
        /// コンストラクタ　ファイルが有れば読み込む
        /// </summary>
        public InitialFile()
        {
            if (!File.Exists(FileName)) return;

            foreach (string line in File.ReadAllLines(FileName, Encoding.UTF8))
            {
                // Split at the first '=': "RecFile=a=b.csv" sets RecFile to "a=b.csv"; lines
                // without '=' are skipped.
                int pos = line.IndexOf('=');
                if (pos < 0) continue;
                // Names are matched case-sensitively after trimming; unknown names are ignored,
                // and the value is stored untrimmed.
                FieldInfo field = GetType().GetField(line.Substring(0, pos).Trim());
                if (field != null) field.SetValue(this, line.Substring(pos + 1));
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        public void save()
        {
            StringBuilder sb = new StringBuilder();
            // Writes every public field, including those the file lacked, so a saved file lists
            // all settings.
            foreach (FieldInfo field in GetType().GetFields())
            {
                sb.AppendLine(field.Name + "=" + field.GetValue(this));
            }
            File.WriteAllText(FileName, sb.ToString(), Encoding.UTF8);
        }
    }
}
