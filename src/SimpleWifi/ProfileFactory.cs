/*
 * Turns a scanned network into Windows WLAN profile XML by choosing a template file from the
 * network's default cipher and authentication algorithm, then filling its numbered placeholders
 * with string.Format. The SSID and password are XML-escaped first. Templates are read from disk on
 * every call, so a missing file surfaces as an IO exception.
 */
using System.IO;
using System.Security;
using System.Text;
using SimpleWifi.Win32;

namespace SimpleWifi
{
    public static class ProfileFactory
    {
        #region Public Methods
        public static string Generate(WlanAvailableNetwork network, string password, bool ssidBroadcast)
        {
            string profileXml;

            // Decodes only the first SSIDLength bytes as ASCII, so any non-ASCII byte becomes '?'.
            string ssid = SecurityElement.Escape(Encoding.ASCII.GetString(network.dot11Ssid.SSID, 0, (int) network.dot11Ssid.SSIDLength));
            password = SecurityElement.Escape(password);
            // The hex form scans the whole buffer and stops at the first zero byte, so bytes 0x61
            // 0x62 0x00 give "6162".
            string hex = GetHexString(network.dot11Ssid.SSID);
            Dot11AuthAlgorithm authAlgorithm = network.dot11DefaultAuthAlgorithm;
            switch (network.dot11DefaultCipherAlgorithm)
            {
                case Dot11CipherAlgorithm.None:
                    profileXml = string.Format(GetTemplate(SimpleWifiPath.OPEN_PATH), ssid, hex);
                    break;

                case Dot11CipherAlgorithm.WEP40:
                    profileXml = string.Format(GetTemplate(SimpleWifiPath.WEP_PATH), ssid, hex, password);
                    break;

                case Dot11CipherAlgorithm.CCMP:
                    if (authAlgorithm == Dot11AuthAlgorithm.RSNA)
                    {
                        // RSNA selects the enterprise template, which takes only the SSID, so no
                        // password is substituted.
                        profileXml = string.Format(GetTemplate(SimpleWifiPath.WPA2_ENTERPRISE_PEAP_MSCHAPV2_PATH), ssid);
                    }
                    else
                    {
                        // The third argument is inverted: a network that does not broadcast its
                        // SSID gets "true".
                        profileXml = string.Format(GetTemplate(SimpleWifiPath.WPA2_PSK_PATH), ssid, password, ssidBroadcast ? "false" : "true");
                    }

                    break;

                case Dot11CipherAlgorithm.TKIP:
                    if (authAlgorithm == Dot11AuthAlgorithm.RSNA)
                    {
                        profileXml = string.Format(GetTemplate(SimpleWifiPath.WPA_ENTERPRISE_PEAP_MSCHAPV2_PATH), ssid);
                    }
                    else
                    {
                        profileXml = string.Format(GetTemplate(SimpleWifiPath.WPA_PSK_PATH), ssid, password);
                    }

                    break;

                default:
                    // Any other cipher value throws, so callers must handle
                    // NotImplementedException.
                    throw new System.NotImplementedException("Profile for selected cipher algorithm is not implemented");
            }

            return profileXml;
        }
        #endregion

        #region Private Methods
        private static string GetTemplate(string path)
        {
            return File.ReadAllText(path);
        }

        private static string GetHexString(byte[] ba)
        {
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
            {
                if (b == 0)
                {
                    break;
                }

                hex.AppendFormat("{0:x2}", b);
            }

            return hex.ToString();
        }
        #endregion
    }
}
