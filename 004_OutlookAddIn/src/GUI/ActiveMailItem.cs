/*
 * Finds the mail item the user is working on: either an inline reply shown inside an explorer, or
 * the item open in an inspector. It also wraps an explorer or inspector in an OutlookWin32Window.
 * When no context is given, GetActiveMailItem falls back to the application's active window and
 * then picks a route by the context's type. Any failure is logged and yields null.
 */
using OutlookAddIn.Extensions;
using OutlookAddIn.Log;
using System;
using System.Diagnostics;
using System.Reflection;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookAddIn.GUI
{
    public static class ActiveMailItem
    {
        public static Outlook.MailItem GetActiveMailItem(object pContext, Outlook.Application pApplication)
        {
            Outlook.MailItem result = null;

            object context = pContext;
            if (context == null)
            {
                context = pApplication.ActiveWindow();
            }

            try
            {
                // Explorer contexts are probed for an inline response only when the major version
                // is 15 or above. On older versions the result stays null.
                if (context is Outlook.Explorer && ThisAddIn.OutlookMajorVersion >= 15)
                {
                    result = GetActiveInlineResponseMailItem(pApplication);
                }

                if (context is Outlook.Inspector)
                {
                    // The as cast gives null when the open item is not a mail item, such as a
                    // meeting or a contact.
                    result = (((Outlook.Inspector)context).CurrentItem as Outlook.MailItem);
                }
            }
            catch (Exception e)
            {
                OutlookAddIn.Log.Logger.Log.Debug("Error getting active mail item", e);
            }

            return result;
        }

        public static OutlookWin32Window GetActiveWindow(object pContext)
        {
            OutlookWin32Window window = null;

            if (pContext is Outlook.Explorer)
            {
                window = new OutlookWin32Window(pContext as Outlook.Explorer);
            }
            else if (pContext is Outlook.Inspector)
            {
                window = new OutlookWin32Window(pContext as Outlook.Inspector);
            }

            // Stays null for any context other than an explorer or an inspector, including a null
            // context.
            return window;
        }

        private static Outlook.MailItem GetActiveInlineResponseMailItem(Outlook.Application pApplication)
        {
            Outlook.MailItem result = null;
            try
            {
                using (var explorerWithComCleanup = pApplication.ActiveExplorer().WithComCleanup())
                {
                    // The property is read by name through late-bound reflection rather than a
                    // typed call. If it is missing, the call throws, the error is logged below and
                    // the method returns null. The explorer wrapper is disposed when the using
                    // block ends.
                    result = explorerWithComCleanup.Resource.GetType().InvokeMember("ActiveInlineResponse", BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty, null, explorerWithComCleanup.Resource, null) as Outlook.MailItem;
                }
            }
            catch (Exception e)
            {
                OutlookAddIn.Log.Logger.Log.Error("Getting active inline response mail item", e);
            }

            return result;
        }
    }
}
