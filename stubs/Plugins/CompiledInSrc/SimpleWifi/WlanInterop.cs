/*
 * Stand-in for SimpleWifi's WlanInterop (wlanapi.dll): instead of the Windows Native Wifi service,
 * one wireless adapter on this machine's loopback. It sees the networks the program's config names
 * (Commun.Wifi.WifiName, Commun.Uwb.WifiName, as ConstantComponent holds them; a network with a
 * password in the config is WPA2-PSK, otherwise open), joins one when given its config password,
 * and reports the connection through the registered notification callback, the way the service
 * does. Enumerated lists are allocated in unmanaged memory as the service lays them out. Compiled
 * into src beside src/SimpleWifi.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace SimpleWifi.Win32
{
    public static class WlanInterop
    {
        public delegate void WlanNotificationCallbackDelegate(ref WlanNotificationData notificationData, IntPtr context);

        private static readonly Guid _interfaceGuid = Guid.NewGuid();
        private static readonly object _lock = new object();
        private static readonly List<WlanNotificationCallbackDelegate> _callbacks = new List<WlanNotificationCallbackDelegate>();
        private static string _connectedProfile;

        public static int WlanOpenHandle(uint clientVersion, IntPtr reserved, out uint negotiatedVersion, out IntPtr clientHandle)
        {
            negotiatedVersion = 2;
            clientHandle = new IntPtr(1);
            return 0;
        }

        public static int WlanCloseHandle(IntPtr clientHandle, IntPtr reserved)
        {
            lock (_lock)
            {
                _callbacks.Clear();
            }

            return 0;
        }

        public static int WlanRegisterNotification(IntPtr clientHandle, WlanNotificationSource notifSource, bool ignoreDuplicate, WlanNotificationCallbackDelegate funcCallback, IntPtr callbackContext, IntPtr reserved, out WlanNotificationSource prevNotifSource)
        {
            prevNotifSource = WlanNotificationSource.None;
            lock (_lock)
            {
                _callbacks.Add(funcCallback);
            }

            return 0;
        }

        public static int WlanHostedNetworkInitSettings(IntPtr clientHandle, out WlanHostedNetworkReason failReason, IntPtr reserved)
        {
            failReason = WlanHostedNetworkReason.Success;
            return 0;
        }

        /// <summary>
        /// Lists the one adapter: a header followed by its WlanInterfaceInfo.
        /// </summary>
        public static int WlanEnumInterfaces(IntPtr clientHandle, IntPtr reserved, out IntPtr interfaceList)
        {
            var header = new WlanInterfaceInfoListHeader { numberOfItems = 1 };
            var info = new WlanInterfaceInfo { interfaceGuid = _interfaceGuid, interfaceDescription = "Loopback wireless adapter", isState = 1 };
            int headerSize = Marshal.SizeOf(header);
            interfaceList = Marshal.AllocHGlobal(headerSize + Marshal.SizeOf(info));
            Marshal.StructureToPtr(header, interfaceList, false);
            Marshal.StructureToPtr(info, interfaceList + headerSize, false);
            return 0;
        }

        public static void WlanFreeMemory(IntPtr memory)
        {
            Marshal.FreeHGlobal(memory);
        }

        internal static string ConnectedProfile => _connectedProfile;

        /// <summary>
        /// The networks the config names, each at full signal.
        /// </summary>
        internal static WlanAvailableNetwork[] GetAvailableNetworks()
        {
            var networks = new List<WlanAvailableNetwork>();
            foreach (var (name, password) in GetConfigNetworks())
            {
                if (string.IsNullOrEmpty(name) || networks.Exists(n => n.profileName == name))
                {
                    continue;
                }

                bool secured = !string.IsNullOrEmpty(password);
                networks.Add(new WlanAvailableNetwork
                {
                    profileName = name,
                    dot11Ssid = ToSsid(name),
                    wlanSignalQuality = 100,
                    securityEnabled = secured,
                    dot11DefaultAuthAlgorithm = secured ? Dot11AuthAlgorithm.RSNA_PSK : Dot11AuthAlgorithm.IEEE80211_Open,
                    dot11DefaultCipherAlgorithm = secured ? Dot11CipherAlgorithm.CCMP : Dot11CipherAlgorithm.None,
                });
            }

            return networks.ToArray();
        }

        /// <summary>
        /// Joins the network when the password is the config's (any for an open network), leaving
        /// the one joined before; returns whether it joined.
        /// </summary>
        internal static bool Connect(string name, string password)
        {
            string expected = Array.Find(GetConfigNetworks(), network => network.name == name).password;
            Notify(WlanNotificationCodeAcm.ConnectionStart, name);
            if (!string.IsNullOrEmpty(expected) && password != expected)
            {
                Notify(WlanNotificationCodeAcm.ConnectionAttemptFail, name);
                return false;
            }

            if (_connectedProfile != null && _connectedProfile != name)
            {
                Notify(WlanNotificationCodeAcm.Disconnected, _connectedProfile);
            }

            _connectedProfile = name;
            Notify(WlanNotificationCodeAcm.ConnectionComplete, name);
            return true;
        }

        /// <summary>
        /// The WiFi and UWB networks as the program's config gives them (Commun.Wifi.* and
        /// Commun.Uwb.*), read through ConstantComponent.
        /// </summary>
        private static (string name, string password)[] GetConfigNetworks()
        {
            var constant = SolraDor.GameEntry.ConstantComponent;
            if (constant == null)
            {
                return Array.Empty<(string, string)>();
            }

            return new[] { (constant.WifiName, constant.WifiPwd), (constant.UWBWifiName, constant.UWBWifiPwd) };
        }

        private static Dot11Ssid ToSsid(string name)
        {
            var ssid = new Dot11Ssid { SSID = new byte[32] };
            ssid.SSIDLength = (uint)Encoding.ASCII.GetBytes(name, 0, Math.Min(name.Length, 32), ssid.SSID, 0);
            return ssid;
        }

        private static void Notify(WlanNotificationCodeAcm code, string profileName)
        {
            var data = new WlanConnectionNotificationData { profileName = profileName, dot11Ssid = ToSsid(profileName) };
            int size = Marshal.SizeOf(data);
            var notifyData = new WlanNotificationData
            {
                notificationSource = WlanNotificationSource.ACM,
                notificationCode = (int)code,
                interfaceGuid = _interfaceGuid,
                dataSize = size,
                dataPtr = Marshal.AllocHGlobal(size),
            };
            Marshal.StructureToPtr(data, notifyData.dataPtr, false);
            try
            {
                WlanNotificationCallbackDelegate[] callbacks;
                lock (_lock)
                {
                    callbacks = _callbacks.ToArray();
                }

                foreach (var callback in callbacks)
                {
                    callback(ref notifyData, IntPtr.Zero);
                }
            }
            finally
            {
                Marshal.DestroyStructure<WlanConnectionNotificationData>(notifyData.dataPtr);
                Marshal.FreeHGlobal(notifyData.dataPtr);
            }
        }
    }
}
