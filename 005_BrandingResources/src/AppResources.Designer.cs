namespace BrandingResources {
    using System.Reflection;

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class AppResources {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AppResources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BrandingResources.AppResources", typeof(AppResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string ClientBrandID {
            get {
                return ResourceManager.GetString("ClientBrandID", resourceCulture);
            }
        }

        public static string CompanyAndRuntimeDisplayName {
            get {
                return ResourceManager.GetString("CompanyAndRuntimeDisplayName", resourceCulture);
            }
        }

        public static string CompanyAndRuntimeName {
            get {
                return ResourceManager.GetString("CompanyAndRuntimeName", resourceCulture);
            }
        }

        public static string CompanyName {
            get {
                return ResourceManager.GetString("CompanyName", resourceCulture);
            }
        }

        public static string ConnectServer1 {
            get {
                return ResourceManager.GetString("ConnectServer1", resourceCulture);
            }
        }

        public static string ConnectServer2 {
            get {
                return ResourceManager.GetString("ConnectServer2", resourceCulture);
            }
        }

        public static string Demo {
            get {
                return ResourceManager.GetString("Demo", resourceCulture);
            }
        }

        public static string InstallUsbCustomProtocol {
            get {
                return ResourceManager.GetString("InstallUsbCustomProtocol", resourceCulture);
            }
        }

        public static string LicenseNamingConvention {
            get {
                return ResourceManager.GetString("LicenseNamingConvention", resourceCulture);
            }
        }

        public static string NTServer1 {
            get {
                return ResourceManager.GetString("NTServer1", resourceCulture);
            }
        }

        public static string NTServer2 {
            get {
                return ResourceManager.GetString("NTServer2", resourceCulture);
            }
        }

        public static string ProductDisplayName {
            get {
                return ResourceManager.GetString("ProductDisplayName", resourceCulture);
            }
        }

        public static string ProductName {
            get {
                return ResourceManager.GetString("ProductName", resourceCulture);
            }
        }

        public static string QPlatformName {
            get {
                return ResourceManager.GetString("QPlatformName", resourceCulture);
            }
        }

        public static string RelativeApplicationDataPath {
            get {
                return ResourceManager.GetString("RelativeApplicationDataPath", resourceCulture);
            }
        }

        public static string RuntimeAccountServiceName {
            get {
                return ResourceManager.GetString("RuntimeAccountServiceName", resourceCulture);
            }
        }

        public static string RuntimeAppName {
            get {
                return ResourceManager.GetString("RuntimeAppName", resourceCulture);
            }
        }

        public static string RuntimeCliFileName {
            get {
                return ResourceManager.GetString("RuntimeCliFileName", resourceCulture);
            }
        }

        public static string RuntimeCoreIPCName {
            get {
                return ResourceManager.GetString("RuntimeCoreIPCName", resourceCulture);
            }
        }

        public static string RuntimeCoreName {
            get {
                return ResourceManager.GetString("RuntimeCoreName", resourceCulture);
            }
        }

        public static string RuntimeName {
            get {
                return ResourceManager.GetString("RuntimeName", resourceCulture);
            }
        }

        public static string RuntimeRegistryKey {
            get {
                return ResourceManager.GetString("RuntimeRegistryKey", resourceCulture);
            }
        }

        public static string RuntimeServiceName {
            get {
                return ResourceManager.GetString("RuntimeServiceName", resourceCulture);
            }
        }

        public static string RuntimeUIFileName {
            get {
                return ResourceManager.GetString("RuntimeUIFileName", resourceCulture);
            }
        }

        public static string TrustStoreRegistryKey {
            get {
                return ResourceManager.GetString("TrustStoreRegistryKey", resourceCulture);
            }
        }

        public static string UbiquityConnectServer1 {
            get {
                return ResourceManager.GetString("UbiquityConnectServer1", resourceCulture);
            }
        }

        public static string UbiquityConnectServer2 {
            get {
                return ResourceManager.GetString("UbiquityConnectServer2", resourceCulture);
            }
        }

        public static byte[] UbiquityIcon {
            get {
                object obj = ResourceManager.GetObject("UbiquityIcon", resourceCulture);
                return ((byte[])(obj));
            }
        }

        public static string UninstallUsbCustomProtocol {
            get {
                return ResourceManager.GetString("UninstallUsbCustomProtocol", resourceCulture);
            }
        }
    }
}
