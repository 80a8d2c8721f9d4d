/*
 * Joins a named wireless network through a SimpleWifi client that is created on first use, and
 * reports the network's state. GetWifiParams looks the network up among visible access points and
 * returns whether it is the current connection, together with a 0–100 signal percentage.
 * ConnectWifiTask does the same lookup on a thread-pool thread, connects when needed, and polls
 * the matching network interface for its IPv4 address and gateway. Status changes from the client
 * are queued under a lock and drained in Update, which raises OnWifiStatusChanged once per change.
 * CloseWifi, which also runs on quit, unhooks the handler and closes the client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using SimpleWifi;
using UnityGameFramework.Runtime;
using SimpleWifi.Win32;

namespace SolraDor
{
    public class WifiComponent : GameFrameworkComponent
    {
        /// <summary>
        /// Carries no argument, and the queued status value is discarded when the event is raised.
        /// </summary>
        public event Action OnWifiStatusChanged;
        
        /// <summary>
        /// Shared between the client's status callback and Update, so every access goes through a
        /// lock on it.
        /// </summary>
        private readonly Queue<SimpleWifi.WifiStatus> _wifiStatusQueue = new Queue<SimpleWifi.WifiStatus>();
        private Wifi _wifi;
        
        private void Update()
        {
            if (_wifiStatusQueue == null)
                return;
            
            lock (_wifiStatusQueue)
            {
                // Subscribers run while the lock is held, so a status change that arrives
                // meanwhile waits until the queue is drained.
                while (_wifiStatusQueue.Count > 0)
                {
                    _wifiStatusQueue.Dequeue();
                    OnWifiStatusChanged?.Invoke();
                }
            }
        }

        private void OnApplicationQuit()
        {
            CloseWifi();
        }

        public void InitComponents()
        {
        }

        public void CloseWifi()
        {
            if(_wifi == null) 
                return;
            
            _wifi.ConnectionStatusChanged -= OnWifiConnectionStatusChanged;
            _wifi.WlanClient.WlanClose();
        }
        
        /// <summary>
        /// Returns WifiNo with 0 when no access point of that name is visible. Returns WifiOn when
        /// the interface's current profile has that name, and otherwise WifiOff, both with the
        /// signal percentage.
        /// </summary>
        public (WifiStatus,uint) GetWifiParams(string wifiName)
        {
            var wifi = GetOrCreateWifi();
            var ap = GetScanAccessPoint(wifi, wifiName);
            if (ap == null)
            {
                return (WifiStatus.WifiNo, 0);
            }

            var connection = ap.Interface.CurrentConnection;
            var quality = GetSignalQuality(ap.SignalStrength);
            if (connection != null && connection.Value.profileName == wifiName)
            {
                return (WifiStatus.WifiOn, quality);
            }
            else
            {
                return (WifiStatus.WifiOff, quality);
            }
        }
        
        /// <summary>
        /// 连接Wifi
        /// </summary>
        /// <param name="wifiName"></param>
        /// <param name="wifiPwd"></param>
        /// <returns>Wifi配置信息</returns>
        public Task<Tuple<IPAddress, IPAddress>> ConnectWifiTask(string wifiName, string wifiPwd)
        {
            // The task completes with null when the network is not found or the connection is
            // refused. It completes with a pair whose items may be null when no address came up,
            // and it faults with any exception thrown along the way.
            TaskCompletionSource<Tuple<IPAddress, IPAddress>> tcs = new TaskCompletionSource<Tuple<IPAddress, IPAddress>>();

            // 多次尝试获取IP地址与网关，每次失败后等待一段时间
            (IPAddress selfIP, IPAddress gateway) GetIPAddressWithRetry(string interfaceGuid, int loop = 3, float waitSeconds = 2f)
            {
                // Tries up to loop times and sleeps after every failed try, including the last
                // one. With 3 tries and 2 seconds, the thread may block about 6 seconds before
                // (null, null) is returned.
                while (loop > 0)
                {
                    var (selfIp, gateway) = GetIPAddress(interfaceGuid);
                    if (selfIp != null && gateway != null)
                    {
                        return (selfIp, gateway);
                    }

                    loop--;
                    Thread.Sleep(TimeSpan.FromSeconds(waitSeconds));
                }

                return (null, null);
            }

            Task.Run(() =>
            {
                try
                {
                    var wifiClient = GetOrCreateWifi();
                    var accessPoint = GetScanAccessPoint(wifiClient, wifiName);
                    if (accessPoint == null)
                    {
                        tcs.SetResult(null);
                        return;
                    }
                    var connection = accessPoint.Interface.CurrentConnection;
                    // When the interface is already on this network, the connect step is skipped
                    // and only the addresses are fetched.
                    if (connection != null && connection.Value.profileName == wifiName)
                    {
                        // 如果已经连接，则直接返回成功
                        var id = accessPoint.Interface.WlanInterfaceInfo.interfaceGuid;
                        var (selfIp, gateway) = GetIPAddressWithRetry(id.ToString(), 3, 2f);
                        tcs.SetResult(Tuple.Create(selfIp, gateway));
                    }
                    else
                    {
                        AuthRequest authRequest = new AuthRequest(accessPoint);
                        // The password is set only when the access point needs one, so open
                        // networks ignore wifiPwd.
                        if (authRequest.IsPasswordRequired)
                        {
                            authRequest.Password = wifiPwd;
                        }
                        
                        var isOk = accessPoint.Connect(authRequest, true);
                        if (isOk)
                        {
                            var id = accessPoint.Interface.WlanInterfaceInfo.interfaceGuid;
                            var (selfIp, gateway) = GetIPAddressWithRetry(id.ToString(), 3, 2f);
                            tcs.SetResult(Tuple.Create(selfIp, gateway));
                        }
                        else
                        {
                            tcs.SetResult(null);
                        }
                    }
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            });
            
            return tcs.Task;
        }

        private Wifi GetOrCreateWifi()
        {
            // The status handler is attached once, when the client is first made.
            if (_wifi == null)
            {
                _wifi = new Wifi();
                _wifi.ConnectionStatusChanged += OnWifiConnectionStatusChanged;
            }

            return _wifi;
        }

        private void OnWifiConnectionStatusChanged(SimpleWifi.WifiStatus newStatus)
        {
            lock (_wifiStatusQueue)
            {
                _wifiStatusQueue.Enqueue(newStatus);
            }
        }
        
        /// <summary>
        /// 扫描Wifi
        /// </summary>
        /// <param name="wifi"></param>
        /// <param name="wifiName"></param>
        /// <returns></returns>
        private static AccessPoint GetScanAccessPoint(Wifi wifi, string wifiName)
        {
            // Takes the first visible access point with that exact name, then starts a scan on its
            // interface before returning it.
            var ap = wifi.GetAccessPoints()?
                .FirstOrDefault(accessPoint => accessPoint.Name == wifiName);
            if (ap == null) return null;
            
            ap.Interface.Scan();
            return ap;
        }
        
        private (IPAddress selfIP,IPAddress gateway) GetIPAddress(string interfaceGuid)
        {
            // Finds the interface whose Id contains the WLAN GUID, compared case-insensitively. It
            // counts only if it is an 802.11 wireless interface, and its first IPv4 unicast
            // address and first IPv4 gateway are taken.
            var networkInterface = NetworkInterface.GetAllNetworkInterfaces()
                .FirstOrDefault(@interface => @interface.Id.ToLower().Contains(interfaceGuid.ToLower())
                    // .NET off Windows has no interface GUID (Id is the interface's name): the 802.11 interface is taken
                    || !OperatingSystem.IsWindows() && @interface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211);
            
            if (networkInterface != null && networkInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
            {
                var properties = networkInterface.GetIPProperties();
                var selfIpInfo = properties.UnicastAddresses.FirstOrDefault(p => p.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);
                var selfIP = selfIpInfo?.Address;
                var gateway = properties.GatewayAddresses.FirstOrDefault(p => p.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)?.Address;

                return (selfIP, gateway);
            }

            return (null, null);
        }

        /// <summary>
        /// wifi信号强度转换 从dBm到百分比
        /// </summary>
        /// <param name="wlanSignalQuality">信号质量(0-100)</param>
        /// <returns></returns>
        private static uint GetSignalQuality(uint wlanSignalQuality)
        {
            // Maps quality 0–100 to an estimated dBm from -100 to -50, then places that on the
            // range -80 to -50 dBm as a percentage clamped to 0–100. For quality 60: 30 - 100 =
            // -70 dBm, and (-70 + 80) / 30 * 100 = 33.3, returned as 33. A quality of 40 or less
            // gives 0.
            var signalStrength = 50 * wlanSignalQuality * 0.01f + -100;

            const int minRSSI = (int) -80f;
            const int maxRSSI = (int) -50f;
            var percent = (signalStrength - minRSSI) / (maxRSSI - minRSSI) * 100;
            return (uint) Math.Max(0f, Math.Min(100f, percent));
        }
    }
}
