/*
 * Shared helpers that parse text into numbers with fallbacks, format values for display with "--"
 * when missing, pick graph full scales from slider positions, convert entries into the integer
 * units sent to the device, and pull numeric fields out of device replies. Parsing uses TryParse,
 * so bad text gives a default, "--", -1 or NaN instead of an exception.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace EPMonForVOSv201
{
    /// <summary>
    /// 共通関数
    /// </summary>
    static class Lib
    {
        // グラフのフルスケール（トラックバー位置毎）
        private static readonly int[] TempScl = { 50, 100, 150, 200, 250, 300 };                       // ℃
        /// <summary>
        /// The tables are indexed by slider position, not by value: position 2 of the vacuum table
        /// is 1000, which is 10 hPa.
        /// </summary>
        private static readonly int[] VcumScl = { 100, 500, 1000, 5000, 10000, 20000, 50000, 100000 }; // 1/100 hPa
        private static readonly int[] TimeScl = { 1, 5, 10, 30, 60, 120, 180, 360, 720, 1440 };         // 分

        public static int Get_Val(string str, int def)
        {
            return int.TryParse(str, out int val) ? val : def;
        }

        public static int Get_Val(string str)
        {
            return Get_Val(str, 0);
        }

        public static bool Get_Val(string str, out float val)
        {
            return float.TryParse(str, out val);
        }

        /// <summary>
        /// トラックバーの範囲と値（範囲内に丸める）
        /// </summary>
        public static void Set_Tracks_Val(TrackBar track, int val, int min, int max)
        {
            track.Minimum = min;
            track.Maximum = max;
            // Minimum and Maximum are set before Value, and Value is clamped into them, so an
            // out-of-range stored value cannot make the assignment throw.
            track.Value = Math.Min(Math.Max(val, min), max);
        }

        public static int Get_TempScl(int val)
        {
            return Get_Scl(TempScl, val);
        }

        public static int Get_VcumScl(int val)
        {
            return Get_Scl(VcumScl, val);
        }

        public static int Get_TimeScl(int val)
        {
            return Get_Scl(TimeScl, val);
        }

        private static int Get_Scl(int[] scl, int val)
        {
            // Clamps the index to the table: -3 gives the first entry and 99 gives the last, so
            // Get_TempScl(99) is 300.
            return scl[Math.Min(Math.Max(val, 0), scl.Length - 1)];
        }

        /// <summary>
        /// 数値を書式化、数値でなければ "--"
        /// </summary>
        public static string Update_SV(string str, string fmt)
        {
            // Example: ("12.345", "F1") gives "12.3", while "--" or "" gives "--".
            return float.TryParse(str, out float val) ? val.ToString(fmt) : "--";
        }

        public static string Update_SV(string str)
        {
            return Update_SV(str, "F0");
        }

        public static string Get_StringValue(string str, string fmt)
        {
            return Update_SV(str, fmt);
        }

        public static string Get_StringValue(string str)
        {
            return Update_SV(str);
        }

        /// <summary>
        /// 数値文字列ならそのまま、でなければ "--"
        /// </summary>
        public static string Convert_ValString(string str)
        {
            // The trimmed input is returned as typed, not reformatted, so "  1.50 " becomes
            // "1.50".
            return Is_ValueString(str) ? str.Trim() : "--";
        }

        public static bool Is_ValueString(string str)
        {
            return float.TryParse(str, out float val);
        }

        public static bool Is_FileExits(string file)
        {
            return !string.IsNullOrEmpty(file) && File.Exists(file);
        }

        /// <summary>
        /// グリッドのセル値をファイル用文字列へ
        /// </summary>
        public static string Value_to_String(object cell, string fmt, string def)
        {
            return Value_to_String(cell, float.MinValue, float.MaxValue, fmt, def);
        }

        public static string Value_to_String(object cell, string def)
        {
            string str = cell?.ToString();
            return string.IsNullOrEmpty(str) ? def : str;
        }

        public static string Value_to_String(object cell, float min, float max, string fmt, string def)
        {
            // Null cells, non-numbers and values outside min..max all give def; the fmt/def
            // overload passes the full float range.
            if (cell == null || !float.TryParse(cell.ToString(), out float val)) return def;
            return (val < min || val > max) ? def : val.ToString(fmt);
        }

        public static string Sec_to_hhmmss(int sec)
        {
            sec = Math.Max(sec, 0);
            // Negative input counts as 0, and hours are not wrapped: 3725 gives "01:02:05" and
            // 90000 gives "25:00:00".
            return string.Format("{0:00}:{1:00}:{2:00}", sec / 3600, sec / 60 % 60, sec % 60);
        }

        /// <summary>
        /// 分→秒　時間指定が無ければ負
        /// </summary>
        public static int Get_MinToSec(string min)
        {
            // "1.5" gives 90 and "0" gives 0; negative, empty or non-numeric text gives -1, and
            // fractional seconds are truncated.
            return float.TryParse(min, out float val) && val >= 0 ? (int)(val * 60) : -1;
        }

        /// <summary>
        /// ℃ → 1/100℃　値が無ければ負
        /// </summary>
        public static int Get_FormatTemp(string temp)
        {
            // "25.3" gives 2530; rounding instead of truncating keeps a float product such as
            // 2529.9999 from losing a unit.
            return float.TryParse(temp, out float val) ? (int)Math.Round(val * 100) : -1;
        }

        /// <summary>
        /// hPa → 1/10hPa　値が無ければ負
        /// </summary>
        public static int Get_FormatVcum(string vcum)
        {
            // "50.5" gives 505.
            return float.TryParse(vcum, out float val) ? (int)Math.Round(val * 10) : -1;
        }

        public static bool HexString_to_Val(string str, out int val)
        {
            return int.TryParse(str, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out val);
        }

        public static int Get_HexVal(char c)
        {
            // Uses the position in the digit string, so 'a' and 'A' give 10 and any non-hex
            // character gives -1.
            return "0123456789ABCDEF".IndexOf(char.ToUpper(c));
        }

        public static string Update_ErrMessage(int err, Language myLang)
        {
            // An error of 0 gives an empty string; 26 gives the localized label, a space and
            // "001A".
            return err == 0 ? "" : myLang.Get_label(Language.Tag.ErrorCode) + " " + err.ToString("X4");
        }

        // 応答の値部分（5文字目から、'/'まで）
        private static float Get_RcvVal(string reply, int part, float div)
        {
            // Drops the first five characters and splits the rest on '/'. If the text after the
            // fifth character is "2530/500", part 0 with div 100 gives 25.3 and part 1 with div 10
            // gives 50. A short reply, a missing field or a non-integer field gives NaN.
            string[] vals = reply.Length > 5 ? reply.Substring(5).Split('/') : new string[0];
            return part < vals.Length && int.TryParse(vals[part].Trim(), out int val) ? val / div : float.NaN;
        }

        private static string Get_ValText(float val, string fmt)
        {
            return float.IsNaN(val) ? "--" : val.ToString(fmt);
        }

        public static float Get_Temp(string reply)
        {
            return Get_RcvVal(reply, 0, 100f);
        }

        public static string Get_Temp(float val, string fmt)
        {
            return Get_ValText(val, fmt);
        }

        public static float Get_Vcum(string reply)
        {
            return Get_RcvVal(reply, 0, 10f);
        }

        public static string Get_Vcum(float val, string fmt)
        {
            return Get_ValText(val, fmt);
        }

        public static float Get_SV2(string reply)
        {
            return Get_RcvVal(reply, 0, 10f);
        }

        public static float Get_SVs(string reply)
        {
            return Get_RcvVal(reply, 1, 10f);
        }
    }
}
