using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Diagnostics;
using SyneRio.Presentation;


namespace SyneRio
{
    static class Program
    {
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
                
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Any other process with this one's name counts as a running copy; the new copy then
            // only brings that copy's main window forward and exits without showing a form.
            Process[] list = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
            if (list.Length > 1)
            {
                SetForegroundWindow(Array.Find(list, p => p.Id != Process.GetCurrentProcess().Id).MainWindowHandle);
            }
            else
            {
                Application.Run(new frmMain());     
            }       
        }
    }
}
