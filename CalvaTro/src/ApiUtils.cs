using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CalvaTro
{
    /// <summary>
    /// Window and library helpers. The window calls work on the windows of this process through
    /// WinForms (which is what Mono offers in place of user32): a window of another process is not
    /// found, so a second console copy only reports that one runs.
    /// </summary>
    public static class ApiUtils
    {
        public const int SHOWNORMAL = 1;
        public const int SHOWMINIMIZED = 2;
        public const int SHOWMAXIMIZED = 3;
        public const int SW_RESTORE = 9;

        [StructLayout(LayoutKind.Sequential)]
        public struct WINDOWPLACEMENT
        {
            public int length;
            public int flags;
            public int showCmd;
            public System.Drawing.Point ptMinPosition;
            public System.Drawing.Point ptMaxPosition;
            public System.Drawing.Rectangle rcNormalPosition;
        }

        /// <summary>
        /// The handle of the open form whose title is windowName (className is not used), or
        /// IntPtr.Zero.
        /// </summary>
        public static IntPtr FindWindow(string className, string windowName)
        {
            foreach (Form form in Application.OpenForms)
            {
                if (form.Text == windowName)
                    return form.Handle;
            }
            return IntPtr.Zero;
        }

        public static bool GetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT wp)
        {
            Form form = Control.FromHandle(hWnd) as Form;
            if (form == null)
                return false;
            wp.showCmd = form.WindowState == FormWindowState.Minimized ? SHOWMINIMIZED
                : form.WindowState == FormWindowState.Maximized ? SHOWMAXIMIZED : SHOWNORMAL;
            wp.rcNormalPosition = form.RestoreBounds;
            return true;
        }

        public static bool SetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT wp)
        {
            Form form = Control.FromHandle(hWnd) as Form;
            if (form == null)
                return false;
            form.WindowState = wp.showCmd == SHOWMINIMIZED ? FormWindowState.Minimized
                : wp.showCmd == SHOWMAXIMIZED ? FormWindowState.Maximized : FormWindowState.Normal;
            return true;
        }

        public static bool SetForegroundWindow(IntPtr hWnd)
        {
            Form form = Control.FromHandle(hWnd) as Form;
            if (form == null)
                return false;
            form.Activate();
            return true;
        }

        /// <summary>
        /// Loads a library of the home folder ahead of its first use, so that opening its page
        /// later is quick. Names that are not there, or not assemblies, are only logged.
        /// </summary>
        public static void InitLibCahe(string dll)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dll);
            try
            {
                Assembly.LoadFrom(path);
            }
            catch (Exception ex)
            {
                GarreNo.LANDETROLog.LogInfo("Library {0} not preloaded: {1}", path, ex.Message);
            }
        }
    }
}
