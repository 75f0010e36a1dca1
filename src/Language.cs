/*
 * Supplies user-interface text in Japanese or English. A Tag names each piece of text, and a
 * static table maps it to a pair of strings. The language chosen once in the constructor picks
 * which string of the pair Get_label returns. Get_font gives a font family name suited to that
 * language, so callers building fonts for localized text stay consistent with it.
 */
using System.Collections.Generic;

namespace EPMonForVOSv201
{
    /// <summary>
    /// 表示言語（日本語／英語）
    /// </summary>
    class Language
    {
        /// <summary>
        /// Fixed at construction; nothing switches the language afterwards.
        /// </summary>
        private bool myJapanese;

        /// <summary>
        /// Every tag passed to Get_label needs an entry in myLabels, or the dictionary lookup
        /// throws KeyNotFoundException.
        /// </summary>
        public enum Tag
        {
            /// <summary>
            /// Some tags share text: Close and Closed give the same pair, as do Pause and
            /// CountPause, Restart and CountRestart, and SettingTime and Time_Min.
            /// </summary>
            Clear, Close, Closed, CommDisconnect, CommFail, CommSetting, CommandCyncPause, CommandCyncRestart,
            CommandTempRun, CommandTempStop, CommandVcumPause, CommandVcumRestart, CommandVcumRun, CommandVcumStop,
            Connect, CountPause, CountRestart, Counter, CyncControl, CyncCtrlForcedStop, CyncCtrlStart, CyncCtrlStop,
            /// <summary>
            /// ErrorCode's text ends with a colon; Lib.Update_ErrMessage appends a space and the
            /// four-digit hex code to it.
            /// </summary>
            CyncProgramFin, Delete, Disconnect, EnabledTemp, ErrorCode, Exit, FileName, ForcedTempRun, ForcedTempStop,
            /// <summary>
            /// Information, History and Close give the title of the information dialog and the text
            /// of its two buttons.
            /// </summary>
            ForcedVcumRun, ForcedVcumStop, History, Hold, Information, Insert, Load, Loop, ManualVcum, NormalTemp,
            PassedTime, Pause, Pri, ProgramTemp, ProgramVcum, REC_File, REC_Interval, RecSetting, Restart, Run,
            SV_Temp, SV_Vcum, Save, SelectLoadFile, SelectSaveFile, Select_File, Setting, SettingCyncControl,
            SettingTemp, SettingTime, SettingVcum, StartLeak, StartREC, Stop, StopLeak, StopREC, TempCtrl,
            TempCtrlStop, TempProgramFin, Time_Min, UpDate, VcumCtrl, VcumCtrlStop, VcumProgramFin
        }

        // { 日本語, 英語 }
        private static readonly Dictionary<Tag, string[]> myLabels = new Dictionary<Tag, string[]>
        {
            { Tag.Clear, new[] { "クリア", "Clear" } },
            { Tag.Close, new[] { "閉じる", "Close" } },
            { Tag.Closed, new[] { "閉じる", "Close" } },
            { Tag.CommDisconnect, new[] { "通信切断", "Disconnected" } },
            { Tag.CommFail, new[] { "通信エラー", "CommFail" } },
            { Tag.CommSetting, new[] { "通信設定", "Comm Setting" } },
            { Tag.CommandCyncPause, new[] { "シンクロ一時停止", "Cync Pause" } },
            { Tag.CommandCyncRestart, new[] { "シンクロ再開", "Cync Restart" } },
            { Tag.CommandTempRun, new[] { "温度制御開始", "Temp Run" } },
            { Tag.CommandTempStop, new[] { "温度制御停止", "Temp Stop" } },
            { Tag.CommandVcumPause, new[] { "真空一時停止", "Vcum Pause" } },
            { Tag.CommandVcumRestart, new[] { "真空再開", "Vcum Restart" } },
            { Tag.CommandVcumRun, new[] { "真空制御開始", "Vcum Run" } },
            { Tag.CommandVcumStop, new[] { "真空制御停止", "Vcum Stop" } },
            { Tag.Connect, new[] { "接続", "Connect" } },
            { Tag.CountPause, new[] { "一時停止", "Pause" } },
            { Tag.CountRestart, new[] { "再開", "Restart" } },
            { Tag.Counter, new[] { "残時間", "Counter" } },
            { Tag.CyncControl, new[] { "シンクロ制御", "Cync Control" } },
            { Tag.CyncCtrlForcedStop, new[] { "シンクロ強制停止", "CyncCtrlForcedStop" } },
            { Tag.CyncCtrlStart, new[] { "シンクロ開始", "Cync Start" } },
            { Tag.CyncCtrlStop, new[] { "シンクロ停止", "Cync Stop" } },
            { Tag.CyncProgramFin, new[] { "シンクロプログラム終了", "Cync program finished" } },
            { Tag.Delete, new[] { "削除", "Delete" } },
            { Tag.Disconnect, new[] { "切断", "Disconnect" } },
            { Tag.EnabledTemp, new[] { "有効温度(℃)", "EnabledTemp('c)" } },
            { Tag.ErrorCode, new[] { "装置エラー コード:", "Device error, code:" } },
            { Tag.Exit, new[] { "終了", "Exit" } },
            { Tag.FileName, new[] { "ファイル:", "File:" } },
            { Tag.ForcedTempRun, new[] { "装置で温度開始", "ForcedTempRun" } },
            { Tag.ForcedTempStop, new[] { "装置で温度停止", "ForcedTempStop" } },
            { Tag.ForcedVcumRun, new[] { "装置で真空開始", "ForcedVcumRun" } },
            { Tag.ForcedVcumStop, new[] { "装置で真空停止", "ForcedVcumStop" } },
            { Tag.History, new[] { "履歴", "History" } },
            { Tag.Hold, new[] { "ホールド", "Hold" } },
            { Tag.Information, new[] { "情報", "Information" } },
            { Tag.Insert, new[] { "挿入", "Insert" } },
            { Tag.Load, new[] { "読込", "Load" } },
            { Tag.Loop, new[] { "ループ", "Loop" } },
            { Tag.ManualVcum, new[] { "真空手動制御", "Manual Vcum" } },
            { Tag.NormalTemp, new[] { "温度通常制御", "Normal Temp" } },
            { Tag.PassedTime, new[] { "経過時間", "Passed" } },
            { Tag.Pause, new[] { "一時停止", "Pause" } },
            { Tag.Pri, new[] { "優先", "Priority" } },
            { Tag.ProgramTemp, new[] { "温度プログラム", "Program Temp" } },
            { Tag.ProgramVcum, new[] { "真空プログラム", "Program Vcum" } },
            { Tag.REC_File, new[] { "記録ファイル", "REC File" } },
            { Tag.REC_Interval, new[] { "記録間隔(秒)", "Interval(s)" } },
            { Tag.RecSetting, new[] { "記録設定", "REC Setting" } },
            { Tag.Restart, new[] { "再開", "Restart" } },
            { Tag.Run, new[] { "開始", "Run" } },
            { Tag.SV_Temp, new[] { "温度SV(℃)", "SV Temp('c)" } },
            { Tag.SV_Vcum, new[] { "真空SV(hPa)", "SV Vcum(hPa)" } },
            { Tag.Save, new[] { "保存", "Save" } },
            { Tag.SelectLoadFile, new[] { "読込ファイルの選択", "Select a file to load" } },
            { Tag.SelectSaveFile, new[] { "保存ファイルの選択", "Select a file to save" } },
            { Tag.Select_File, new[] { "選択", "Select" } },
            { Tag.Setting, new[] { "設定", "Setting" } },
            { Tag.SettingCyncControl, new[] { "シンクロ制御設定", "Setting Cync Control" } },
            { Tag.SettingTemp, new[] { "温度制御設定", "Setting Temp Control" } },
            { Tag.SettingTime, new[] { "時間(分)", "Time(min)" } },
            { Tag.SettingVcum, new[] { "真空制御設定", "Setting Vcum Control" } },
            { Tag.StartLeak, new[] { "リーク発生", "StartLeak" } },
            { Tag.StartREC, new[] { "記録開始", "Start REC" } },
            { Tag.Stop, new[] { "停止", "Stop" } },
            { Tag.StopLeak, new[] { "リーク解除", "StopLeak" } },
            { Tag.StopREC, new[] { "記録停止", "Stop REC" } },
            { Tag.TempCtrl, new[] { "温度", "Temp" } },
            { Tag.TempCtrlStop, new[] { "温度プログラム停止", "Temp program stop" } },
            { Tag.TempProgramFin, new[] { "温度プログラム終了", "Temp program finished" } },
            { Tag.Time_Min, new[] { "時間(分)", "Time(min)" } },
            { Tag.UpDate, new[] { "更新", "Update" } },
            { Tag.VcumCtrl, new[] { "真空", "Vcum" } },
            { Tag.VcumCtrlStop, new[] { "真空プログラム停止", "Vcum program stop" } },
            { Tag.VcumProgramFin, new[] { "真空プログラム終了", "Vcum program finished" } },
        };

        /// <summary>
        /// Case-sensitive prefix test on the culture name: "ja" and "ja-JP" select Japanese, while
        /// "en-US", an empty string or any other value selects English; a null name throws
        /// NullReferenceException.
        /// </summary>
        public Language(string culture)
        {
            myJapanese = culture.StartsWith("ja");
        }

        public string Get_label(Tag tag)
        {
            // Index 0 of each pair is Japanese and index 1 is English: Tag.History gives "履歴"
            // under "ja-JP" and "History" otherwise.
            return myLabels[tag][myJapanese ? 0 : 1];
        }

        /// <summary>
        /// Returns a family name, not a Font; Information_Form passes it to the Font constructor
        /// with its own size and style.
        /// </summary>
        public string Get_font()
        {
            return myJapanese ? "MS UI Gothic" : "Arial";
        }
    }
}
