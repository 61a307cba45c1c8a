namespace OutlookAddIn.Resources.GUI {
    /// <summary>
    /// Status line texts of the add-in and of its packages.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class DisplayStatus {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal DisplayStatus() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("OutlookAddIn.Resources.GUI.DisplayStatus", typeof(DisplayStatus).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string DisplayStatusFilePersistence {
            get {
                return ResourceManager.GetString("DisplayStatusFilePersistence", resourceCulture);
            }
        }

        internal static string DisplayStatusWorkspaceInitiate {
            get {
                return ResourceManager.GetString("DisplayStatusWorkspaceInitiate", resourceCulture);
            }
        }

        internal static string DisplayStatusUploadingFiles {
            get {
                return ResourceManager.GetString("DisplayStatusUploadingFiles", resourceCulture);
            }
        }

        internal static string DisplayStatusWorkspaceCommit {
            get {
                return ResourceManager.GetString("DisplayStatusWorkspaceCommit", resourceCulture);
            }
        }

        internal static string DisplayStatusUpdatingEmail {
            get {
                return ResourceManager.GetString("DisplayStatusUpdatingEmail", resourceCulture);
            }
        }

        internal static string DisplayStatusSendItemModification {
            get {
                return ResourceManager.GetString("DisplayStatusSendItemModification", resourceCulture);
            }
        }

        internal static string DisplayStatusUnrecoverableError {
            get {
                return ResourceManager.GetString("DisplayStatusUnrecoverableError", resourceCulture);
            }
        }

        internal static string DisconnectedFromServer {
            get {
                return ResourceManager.GetString("DisconnectedFromServer", resourceCulture);
            }
        }

        internal static string ImproperInitialization {
            get {
                return ResourceManager.GetString("ImproperInitialization", resourceCulture);
            }
        }

        internal static string VersionMismatch {
            get {
                return ResourceManager.GetString("VersionMismatch", resourceCulture);
            }
        }

        internal static string AddinDisabledServicesUnavailable {
            get {
                return ResourceManager.GetString("AddinDisabledServicesUnavailable", resourceCulture);
            }
        }

        internal static string AddinDisabledNoPolicy {
            get {
                return ResourceManager.GetString("AddinDisabledNoPolicy", resourceCulture);
            }
        }

        internal static string AddinDisabledCertificateUntrusted {
            get {
                return ResourceManager.GetString("AddinDisabledCertificateUntrusted", resourceCulture);
            }
        }

        internal static string LicenseUnavailable {
            get {
                return ResourceManager.GetString("LicenseUnavailable", resourceCulture);
            }
        }

        internal static string ConnectedToServer {
            get {
                return ResourceManager.GetString("ConnectedToServer", resourceCulture);
            }
        }

        internal static string CredentialsExpired {
            get {
                return ResourceManager.GetString("CredentialsExpired", resourceCulture);
            }
        }

        internal static string BadCredentials {
            get {
                return ResourceManager.GetString("BadCredentials", resourceCulture);
            }
        }

        internal static string AccountDisabled {
            get {
                return ResourceManager.GetString("AccountDisabled", resourceCulture);
            }
        }

        internal static string AccountLocked {
            get {
                return ResourceManager.GetString("AccountLocked", resourceCulture);
            }
        }

        internal static string CredentialsNotProvided {
            get {
                return ResourceManager.GetString("CredentialsNotProvided", resourceCulture);
            }
        }
    }
}
