/*
 * Keeps a rolling list of samples, each holding temperature PV, temperature SV, vacuum PV and
 * vacuum SV as floats, in the order GraphicForm plots them.
 */
using System.Collections.Generic;

namespace EPMonForVOSv201
{
    /// <summary>
    /// グラフ用ログ（一秒毎：温度PV, 温度SV, 真空PV, 真空SV）
    /// </summary>
    class Logger
    {
        private const int MaxCnt = 24 * 60 * 60;   // 最大24時間分

        public List<float[]> myData = new List<float[]>();

        /// <summary>
        /// 一秒分を記録（"--" は値無し）
        /// </summary>
        public void Add(string[] pv, string[] sv)
        {
            float[] vals = new float[4];
            string[] txt = { pv[0], sv[0], pv[1], sv[1] };
            for (int i = 0; i < 4; i++)
            {
                // Unparsable text, including "--", is stored as NaN, which the graph skips.
                if (!float.TryParse(txt[i], out vals[i])) vals[i] = float.NaN;
            }
            myData.Add(vals);
            // One removal per add keeps at most 86400 samples, dropping the oldest.
            if (myData.Count > MaxCnt) myData.RemoveAt(0);
        }
    }
}
