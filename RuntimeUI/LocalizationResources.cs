/*
 * Two static classes expose resource texts as properties. Each property passes its own name to a
 * private Get, which looks the text up through a ResourceManager in the thread's CurrentUICulture
 * at the moment of the call. Nothing is cached, so a culture changed on the thread shows on the
 * next read.
 */
using System.Globalization;
using System.Resources;

namespace LocalizationResources
{
    /// <summary>
    /// Texts of the runtime UI, read in the thread's UI culture (LocalizationResources_RuntimeUI.resx).
    /// </summary>
    internal static class LocalizationResources_RuntimeUI
    {
        /// <summary>
        /// The base name must equal the embedded resource's full name, that is the namespace plus
        /// the .resx file name without its extension; otherwise the first lookup throws
        /// MissingManifestResourceException.
        /// </summary>
        private static readonly ResourceManager resources = new ResourceManager("LocalizationResources.LocalizationResources_RuntimeUI", typeof(LocalizationResources_RuntimeUI).Assembly);

        /// <summary>
        /// GetString falls back through the parent cultures to the neutral resources, and returns
        /// null for a name that none of them holds.
        /// </summary>
        private static string Get(string name) => resources.GetString(name, CultureInfo.CurrentUICulture);

        /// <summary>
        /// Each property's name is its resource key through nameof, so renaming a property changes
        /// the key it reads.
        /// </summary>
        public static string ConnectedUsers => Get(nameof(ConnectedUsers));
        public static string DropConnection => Get(nameof(DropConnection));
        public static string Open_WhiteSpaces => Get(nameof(Open_WhiteSpaces));
        public static string Chat_WhiteSpaces => Get(nameof(Chat_WhiteSpaces));
        public static string Exit => Get(nameof(Exit));
        public static string ContactInformation => Get(nameof(ContactInformation));
        public static string Description => Get(nameof(Description));
        public static string RequestAssistanceInformation => Get(nameof(RequestAssistanceInformation));
        /// <summary>Format text; {0} is the product's display name.</summary>
        public static string ProductDisplayNameChat => Get(nameof(ProductDisplayNameChat));
        public static string InstallingUSBPassthroughModule => Get(nameof(InstallingUSBPassthroughModule));
        public static string InstallingUEC => Get(nameof(InstallingUEC));
        public static string RemovingUSBPassthroughModule => Get(nameof(RemovingUSBPassthroughModule));
        public static string UninstallingUEC => Get(nameof(UninstallingUEC));
    }

    /// <summary>
    /// Texts shared by every screen (LocalizationResources_Global.resx).
    /// </summary>
    internal static class LocalizationResources_Global
    {
        /// <summary>
        /// A separate ResourceManager per .resx file; the lookup works as in the class above.
        /// </summary>
        private static readonly ResourceManager resources = new ResourceManager("LocalizationResources.LocalizationResources_Global", typeof(LocalizationResources_Global).Assembly);

        private static string Get(string name) => resources.GetString(name, CultureInfo.CurrentUICulture);

        public static string Name => Get(nameof(Name));
        public static string Send => Get(nameof(Send));
        public static string Cancel => Get(nameof(Cancel));
    }
}
