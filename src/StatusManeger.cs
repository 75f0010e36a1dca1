/*
 * Holds the shared connection, recording, control and error state and formats it as one status
 * line.
 */
namespace EPMonForVOSv201
{
    /// <summary>
    /// 状態管理
    /// </summary>
    class StatusManeger
    {
        public bool Connect;        // USB接続中
        public bool Rec;            // 記録中
        public bool TempCtrl;       // 温度コントロール中（装置の状態）
        public bool VcumCtrl;       // 真空コントロール中（装置の状態）
        public bool Leak;           // リーク中
        public int ErrCode;         // 装置エラーコード
        public int PassedTime;      // 経過時間
        /// <summary>
        /// Monitor and NONE are the same value, so a test for one also matches the other.
        /// </summary>
        public Controller myControl = Controller.NONE;

        // 管理中のコントロール（Monitor はコントロール無しの別名）
        public enum Controller { NONE, Monitor = NONE, Temp, Vacum, TempVacum, Cync }

        /// <summary>
        /// 現在の状態表示
        /// </summary>
        public string Get_Now_Status()
        {
            // Example: connected, not recording, temperature control on and error 26 give
            // "Connect:ON  REC:OFF  Temp:ON", then the vacuum and leak flags, "Error:001A" and the
            // controller name.
            return "Connect:" + OnOff(Connect) + "  REC:" + OnOff(Rec) + "  Temp:" + OnOff(TempCtrl)
                + "  Vcum:" + OnOff(VcumCtrl) + "  Leak:" + OnOff(Leak) + "  Error:" + ErrCode.ToString("X4")
                + "  Control:" + myControl;
        }

        private static string OnOff(bool flag)
        {
            return flag ? "ON" : "OFF";
        }
    }
}
