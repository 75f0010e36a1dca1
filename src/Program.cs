/*
 * Starts the Windows Forms app with visual styles and GDI text rendering, then runs MainForm as
 * the main window until it closes.
 */
using System.Windows.Forms;

namespace EPMonForVOSv201
{
    internal static class Program
    {
        /// <summary>
        /// Entry Point for Application
        /// </summary>
        [System.STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
