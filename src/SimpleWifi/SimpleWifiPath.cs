/*
 * Resolves absolute paths to the bundled profile and EAP user XML templates, all under a Wlan
 * folder inside the first StreamingAssets directory found beneath the process's current directory.
 * ProfileFactory reads the profile paths. Static initializers run in declaration order, so
 * ROOT_FOLDER is computed first, and each folder field must stay above the paths built from it.
 */
using System.IO;
using System.Linq;

namespace SimpleWifi
{
    public static class SimpleWifiPath
    {
        #region Properties

        /// <summary>
        /// If no StreamingAssets folder exists, the helper returns null, which string concatenation
        /// treats as empty, so the root becomes "/Wlan/" on the current drive.
        /// </summary>
        public static string ROOT_FOLDER = GetStreamingAssetsFolder() + "/Wlan/";

        public static string EAP_USER_XML_FOLDER = ROOT_FOLDER + "EapUserXML/";
        public static string EAP_MS_CHAPV2_PATH = EAP_USER_XML_FOLDER + "EAP-MS-CHAPv2.xml";
        public static string EAP_TLS_PATH = EAP_USER_XML_FOLDER + "EAP-TLS.xml";
        public static string PEAP_MS_CHAPV2_PATH = EAP_USER_XML_FOLDER + "PEAP-MS-CHAPv2.xml";
        public static string PEAP_TLS_PATH = EAP_USER_XML_FOLDER + "PEAP-TLS.xml";
        public static string SDK_PATH = EAP_USER_XML_FOLDER + "SDK.xml";

        public static string PROFILE_XML_FOLDER = ROOT_FOLDER + "ProfileXML/";
        public static string OPEN_PATH = PROFILE_XML_FOLDER + "OPEN.xml";
        public static string WEP_PATH = PROFILE_XML_FOLDER + "WEP.xml";
        public static string WPA_ENTERPRISE_PEAP_MSCHAPV2_PATH = PROFILE_XML_FOLDER + "WPA-Enterprise-PEAP-MSCHAPv2.xml";
        public static string WPA_ENTERPRISE_TLS_PATH = PROFILE_XML_FOLDER + "WPA-Enterprise-TLS.xml";
        public static string WPA_PSK_PATH = PROFILE_XML_FOLDER + "WPA-PSK.xml";
        public static string WPA2_ENTERPRISE_PEAP_MSCHAPV2_PATH = PROFILE_XML_FOLDER + "WPA2-Enterprise-PEAP-MSCHAPv2.xml";
        public static string WPA2_ENTERPRISE_TLS_PATH = PROFILE_XML_FOLDER + "WPA2-Enterprise-TLS.xml";
        public static string WPA2_PSK_PATH = PROFILE_XML_FOLDER + "WPA2-PSK.xml";

        #endregion

        #region Private Methods

        private static string GetStreamingAssetsFolder()
        {
            // Searches every subdirectory recursively and takes the first match in enumeration
            // order.
            DirectoryInfo directoryInfo =
                new DirectoryInfo(System.Environment.CurrentDirectory).GetDirectories("StreamingAssets",
                    SearchOption.AllDirectories).FirstOrDefault();
            return directoryInfo?.FullName;
        }

        #endregion 
    }
}
