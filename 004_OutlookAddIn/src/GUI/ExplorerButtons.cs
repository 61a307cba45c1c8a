/*
 * Click handlers for the explorer ribbon buttons: message options, help guide, knowledge base,
 * general configuration and about. The about box, the message options form and the policy and
 * service collaborators come in through the constructor. The general configuration form is built
 * there once and reused on every click.
 */
using OutlookAddIn.GUI.Forms;
using OutlookAddIn.Log;
using OutlookAddIn.Service;
using OutlookAddIn.Settings;
using System;
using System.Diagnostics;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookAddIn.GUI
{
    public sealed class ExplorerButtons
    {
        #region Private Static Readonly Fields
        private const string HELP_GUIDE_URL = "https://docs.vendor.example/manuals/eft8-1/mergedprojects/oai/contents_using_the_eft_outlook_add-in.htm";
        private const string KNOWLEDGEBASE_URL = "https://kb.vendor.example/Default.aspx";
        private const string BROWSER_PROCESS_NAME = "iexplore.exe";
        private readonly IClientPolicy _clientPolicy;
        private readonly IServerPolicy _serverPolicy;
        private readonly IRibbonInvalidator _ribbonInvalidator;
        private readonly IAboutBox _frmAboutBox;
        private IMessageOptions _frmMessageOptions;
        private readonly GeneralConfiguration _frmGeneralConfiguration;
        private readonly IOutlookMessageBox _outlookMessageBox;
        #endregion


        /// <summary>
        /// GeneralConfiguration is constructed here, so its cost and any exception it throws occur
        /// when this object is created, not on the first click.
        /// </summary>
        public ExplorerButtons(IAboutBox pAboutBox, IClientPolicy pClientPolicy, IServerPolicy pServerPolicy, IAddinState pAddinState, IAddinSettings pAddinSettings, IHttpService pHttpService, IRibbonInvalidator pRibbonInvalidator, IOutlookMessageBox pOutlookMessageBox, IServicePointConfig pServicePointConfig, IMessageOptions pMessageOptions, Outlook.Application pApplication)
        {
            _clientPolicy = pClientPolicy;
            _serverPolicy = pServerPolicy;
            _ribbonInvalidator = pRibbonInvalidator;
            _outlookMessageBox = pOutlookMessageBox;
            _frmAboutBox = pAboutBox;
            _frmMessageOptions = pMessageOptions;
            _frmGeneralConfiguration = new GeneralConfiguration(pApplication, pAddinSettings, pAddinState, pHttpService, _outlookMessageBox, pServicePointConfig);
        }

        public void btnMessageOptions_Click()
        {
            try
            {
                // A dialog the user has closed can be disposed, so a fresh MessageOptions is built
                // with the same policies before it is shown again.
                if (_frmMessageOptions.IsDisposed)
                    _frmMessageOptions = new MessageOptions(_clientPolicy, _serverPolicy, _ribbonInvalidator, _outlookMessageBox);

                // The client policy is given the current form before ShowDialog blocks. The as
                // cast sets null if the injected form is some other IMessageOptions
                // implementation.
                _clientPolicy.PolicyForm = _frmMessageOptions as MessageOptions;
                _frmMessageOptions.ShowDialog();
            }
            catch (Exception e)
            {
                Logger.Log.Warn("Message options event handler", e);
            }
        }

        public void btnHelpGuide_Click()
        {
            try
            {
                // Starts the named browser executable with the URL as its argument. If the browser
                // cannot be started, the exception is only logged.
                Process.Start(BROWSER_PROCESS_NAME, HELP_GUIDE_URL);
            }
            catch (Exception e)
            {
                Logger.Log.Error("Launching help guide", e);
            }
        }

        public void btnKnowledgebase_Click()
        {
            try
            {
                Process.Start(BROWSER_PROCESS_NAME, KNOWLEDGEBASE_URL);
            }
            catch (Exception e)
            {
                Logger.Log.Error("Launching knowledgebase", e);
            }
        }

        public void btnGeneralConfiguration_Click()
        {
            // Unlike the other handlers, this one and btnAbout_Click have no try block, so
            // exceptions from these dialogs propagate to the caller.
            _frmGeneralConfiguration.ShowDialog();
        }

        public void btnAbout_Click()
        {
            _frmAboutBox.ShowDialog();
        }
    }
}
