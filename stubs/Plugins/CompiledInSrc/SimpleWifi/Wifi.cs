/*
 * Stand-in for SimpleWifi's Wifi, AccessPoint, AuthRequest, WlanInterface and WifiStatus: the
 * managed face of the wireless adapter (see WlanInterop for the loopback adapter behind it).
 * Compiled into src beside src/SimpleWifi, whose WlanClient they use.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SimpleWifi.Win32;

namespace SimpleWifi
{
    public enum WifiStatus
    {
        Disconnected,
        Connected,
    }

    public class Wifi
    {
        private readonly WlanClient _client;

        /// <summary>
        /// Raised, on the thread that reports it, when an adapter completes a connection or loses
        /// one.
        /// </summary>
        public event Action<WifiStatus> ConnectionStatusChanged;

        public Wifi()
        {
            _client = new WlanClient();
            // Reading the interfaces also lets the client route notifications to them.
            foreach (var wlanInterface in _client.WlanInterfaces ?? Array.Empty<WlanInterface>())
            {
                wlanInterface.WlanNotification += OnWlanNotification;
            }
        }

        public WlanClient WlanClient => _client;

        public List<AccessPoint> GetAccessPoints()
        {
            var accessPoints = new List<AccessPoint>();
            foreach (var wlanInterface in _client.WlanInterfaces ?? Array.Empty<WlanInterface>())
            {
                foreach (var network in wlanInterface.GetAvailableNetworkList())
                {
                    accessPoints.Add(new AccessPoint(wlanInterface, network));
                }
            }

            return accessPoints;
        }

        private void OnWlanNotification(WlanNotificationData notifyData)
        {
            switch (notifyData.NotificationCode)
            {
                case WlanNotificationCodeAcm.ConnectionComplete:
                    ConnectionStatusChanged?.Invoke(WifiStatus.Connected);
                    break;
                case WlanNotificationCodeAcm.Disconnected:
                    ConnectionStatusChanged?.Invoke(WifiStatus.Disconnected);
                    break;
            }
        }
    }

    public class WlanInterface
    {
        public event Action<WlanNotificationData> WlanNotification;

        public WlanInterface(WlanClient client, WlanInterfaceInfo info)
        {
            WlanInterfaceInfo = info;
        }

        public WlanInterfaceInfo WlanInterfaceInfo { get; }

        /// <summary>
        /// Null while the adapter is not connected.
        /// </summary>
        public WlanConnectionAttributes? CurrentConnection
        {
            get
            {
                string profileName = WlanInterop.ConnectedProfile;
                return profileName == null ? null : new WlanConnectionAttributes { profileName = profileName };
            }
        }

        /// <summary>
        /// The loopback adapter always sees its networks, so a scan finds nothing new.
        /// </summary>
        public void Scan()
        {
        }

        public WlanAvailableNetwork[] GetAvailableNetworkList() => WlanInterop.GetAvailableNetworks();

        internal bool Connect(WlanAvailableNetwork network, string password) => WlanInterop.Connect(network.profileName, password);

        internal void OnWlanConnection(WlanNotificationData notifyData, WlanConnectionNotificationData connNotifyData)
        {
        }

        internal void OnWlanReason(WlanNotificationData notifyData, WlanReasonCode reasonCode)
        {
        }

        internal void OnWlanNotification(WlanNotificationData notifyData)
        {
            WlanNotification?.Invoke(notifyData);
        }
    }

    public class AccessPoint
    {
        private readonly WlanInterface _interface;
        private readonly WlanAvailableNetwork _network;

        internal AccessPoint(WlanInterface wlanInterface, WlanAvailableNetwork network)
        {
            _interface = wlanInterface;
            _network = network;
        }

        public string Name => Encoding.ASCII.GetString(_network.dot11Ssid.SSID, 0, (int)_network.dot11Ssid.SSIDLength);

        public uint SignalStrength => _network.wlanSignalQuality;

        public bool IsSecure => _network.securityEnabled;

        public WlanInterface Interface => _interface;

        /// <summary>
        /// Joins the network with the request's password; the profile is written anew either way.
        /// </summary>
        public bool Connect(AuthRequest request, bool overwriteProfile = false)
        {
            return _interface.Connect(_network, request.Password);
        }
    }

    public class AuthRequest
    {
        private readonly AccessPoint _accessPoint;

        public AuthRequest(AccessPoint accessPoint)
        {
            _accessPoint = accessPoint;
        }

        public bool IsPasswordRequired => _accessPoint.IsSecure;

        public string Password { get; set; }
    }
}
