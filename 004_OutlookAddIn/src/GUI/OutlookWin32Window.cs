using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookAddIn.GUI
{
    /// <summary>
    /// A host window as the owner of the add-in's dialogs; its handle is found by the window's caption.
    /// </summary>
    public sealed class OutlookWin32Window : IWin32Window
    {
        private readonly string _caption;

        public OutlookWin32Window(Outlook.Explorer pExplorer)
        {
            _caption = pExplorer.Caption;
        }

        public OutlookWin32Window(Outlook.Inspector pInspector)
        {
            _caption = pInspector.Caption;
        }

        public IntPtr Handle
        {
            get { return FindWindow(null, _caption); }
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr FindWindow(string pClassName, string pWindowName);
    }
}
