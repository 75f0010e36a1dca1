/*
 * Makes a single SetThreadExecutionState request that keeps both the system and the display awake.
 */
using System;
using System.Runtime.InteropServices;

namespace EPMonForVOSv201
{
    /// <summary>
    /// Windowsのスリープ抑止
    /// </summary>
    static class Win32ApiExecutionState
    {
        [DllImport("kernel32.dll")]
        private static extern uint SetThreadExecutionState(uint esFlags);

        private const uint ES_SYSTEM_REQUIRED = 0x00000001;
        private const uint ES_DISPLAY_REQUIRED = 0x00000002;
        private const uint ES_CONTINUOUS = 0x80000000;

        /// <summary>
        /// プログラム実行中はスリープさせない（kernel32が無い環境では何もしない）
        /// </summary>
        public static void PreventSleep()
        {
            try
            {
                // ES_CONTINUOUS keeps the request in force until the thread calls again with other
                // flags, so one call covers the whole run; the return value is ignored.
                SetThreadExecutionState(ES_CONTINUOUS | ES_SYSTEM_REQUIRED | ES_DISPLAY_REQUIRED);
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
            }
        }
    }
}
