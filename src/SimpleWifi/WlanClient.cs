/*
 * Wraps a Native Wifi client session. The constructor opens the handle, registers one callback for
 * all notification sources, then initializes hosted-network settings, throwing Win32Exception if
 * any step fails. Reading WlanInterfaces enumerates adapters through the handle and caches a
 * WlanInterface per GUID, reusing cached objects and dropping adapters that vanished. The callback
 * looks up that cache to pass scan failures, connection events and every raw notification to the
 * matching adapter, so adapters not yet enumerated receive nothing. WlanClose or the finalizer
 * releases the handle.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using SimpleWifi.Win32;
using WlanInterop = SimpleWifi.Win32.WlanInterop;

namespace SimpleWifi
{
    /// <summary>
    /// 管理器
    /// </summary>
    public class WlanClient
    {
        #region Fields
        /// <summary>
        /// Filled only by the WlanInterfaces getter, so until it is first read, notifications find
        /// no adapter and are dropped.
        /// </summary>
        private readonly Dictionary<Guid, WlanInterface> _wlanInterfaceDic = new();
        /// <summary>
        /// Holds the callback delegate so the garbage collector cannot reclaim it while native code
        /// still calls through its function pointer.
        /// </summary>
        private WlanInterop.WlanNotificationCallbackDelegate _wlanNotificationCallback;
        #endregion

        #region Properties
        public bool NoWifiAvailable => _noWifiAvailable;
        public nint ClientHandle => _clientHandle;

           
        /// <summary>
        /// Result used when an interop call in WlanOpen throws instead of returning a code.
        /// </summary>
        private const int NO_WIFI = 1062;

        /// <summary>
        /// Gets a list of WLAN interfaces.
        /// </summary>
        public WlanInterface[] WlanInterfaces
        {
            get
            {
                // Returns null rather than an empty array when the client failed to open.
                if (_noWifiAvailable)
                {
                    return null;
                }

                // The list is allocated by the native API and is released in the finally block
                // below.
                int result = WlanInterop.WlanEnumInterfaces(_clientHandle, IntPtr.Zero, out IntPtr interfaceList);

                if (result == 0)
                {
                    try
                    {
                        WlanInterfaceInfoListHeader header = Marshal.PtrToStructure<WlanInterfaceInfoListHeader>(interfaceList);
                        // Items sit right after the header, so item i is read at base + header
                        // size + i × item size.
                        long listOffset = interfaceList.ToInt64() + Marshal.SizeOf(header);
                        WlanInterface[] wlanInterfaces = new WlanInterface[(int)header.numberOfItems];
                        List<Guid> interfaceGuidList = new();
                        lock (_wlanInterfaceDic)
                        {
                            for (int i = 0; i < (long)header.numberOfItems; i++)
                            {
                                WlanInterfaceInfo info = Marshal.PtrToStructure<WlanInterfaceInfo>(new IntPtr(listOffset));
                                listOffset += Marshal.SizeOf(info);
                                interfaceGuidList.Add(info.interfaceGuid);

                                // Reusing the cached object keeps handlers attached to an adapter
                                // across repeated reads.
                                WlanInterface wlanInterface = _wlanInterfaceDic.ContainsKey(info.interfaceGuid) ? _wlanInterfaceDic[info.interfaceGuid] : new WlanInterface(this, info);

                                wlanInterfaces[i] = wlanInterface;
                                _wlanInterfaceDic[info.interfaceGuid] = wlanInterface;
                            }

                            // Stale GUIDs are queued and removed after the loop because removing from
                            // a Dictionary while enumerating it throws InvalidOperationException.
                            Queue<Guid> unrefreshedItemGuidList = new();
                            foreach (KeyValuePair<Guid, WlanInterface> kv in _wlanInterfaceDic)
                            {
                                if (!interfaceGuidList.Contains(kv.Key))
                                {
                                    unrefreshedItemGuidList.Enqueue(kv.Key);
                                }
                            }

                            while (unrefreshedItemGuidList.Count > 0)
                            {
                                _wlanInterfaceDic.Remove(unrefreshedItemGuidList.Dequeue());
                            }
                        }

                        return wlanInterfaces;
                    }
                    finally
                    {
                        WlanInterop.WlanFreeMemory(interfaceList);
                    }
                }
                else
                {
                    throw new Win32Exception(result);
                }
            }
        }
        #endregion

        #region Constructor & Destructor
        /// <summary>
        /// WlanOpen must run first because InitSettings needs the handle, and the reason
        /// InitSettings returns is discarded.
        /// </summary>
        public WlanClient()
        {
            WlanOpen();
            InitSettings();
        }

        /// <summary>
        /// If WlanOpen failed, _noWifiAvailable is true, so the finalizer attempts no close.
        /// </summary>
        ~WlanClient()
        {
            if (!_noWifiAvailable)
            {
                WlanInterop.WlanCloseHandle(_clientHandle, IntPtr.Zero);
            }
        }
        #endregion

        #region Public Methods
        public void WlanClose()
        {
            if (!_noWifiAvailable)
            {
                _noWifiAvailable = true;
                WlanInterop.WlanCloseHandle(_clientHandle, IntPtr.Zero);
                GC.SuppressFinalize(this);
            }
        }
        #endregion



        #region Fields
        private nint _clientHandle;

        #endregion

        #region Private Fields
        private bool _noWifiAvailable;
        #endregion

        #region Private Methods

        private void WlanOpen()
        {
            _noWifiAvailable = false;
            int result;
            try
            {
                // Requests client version 1, and the negotiated version is not used.
                result = WlanInterop.WlanOpenHandle(1, IntPtr.Zero, out uint negotiatedVersion, out _clientHandle);
                if (result == 0)
                {
                    _wlanNotificationCallback = OnWlanNotification;
                    // Subscribes to every source with duplicate suppression off, so repeated
                    // notifications are delivered too, and the previous source mask is discarded.
                    result = WlanInterop.WlanRegisterNotification(_clientHandle, WlanNotificationSource.All, false, _wlanNotificationCallback, IntPtr.Zero, IntPtr.Zero, out var prevSrc);
                }
            }
            catch
            {
                // Any exception from the interop calls is mapped to NO_WIFI, and the handle is
                // closed before the throw below.
                result = NO_WIFI;
                WlanInterop.WlanCloseHandle(_clientHandle, IntPtr.Zero);
            }

            // A nonzero result from either open or registration marks WiFi unavailable, which
            // makes the getter return null and the callback ignore input, and then throws.
            if (result != 0)
            {
                _noWifiAvailable = true;
                throw new Win32Exception(result);
            }
        }

        private WlanHostedNetworkReason InitSettings()
        {
            // On success the API's fail reason is returned, and a nonzero result throws instead.
            int result = WlanInterop.WlanHostedNetworkInitSettings(_clientHandle, out WlanHostedNetworkReason failReason, IntPtr.Zero);
            if (result == 0)
            {
                return failReason;
            }
            throw new Win32Exception(result);
        }

        private void OnWlanNotification(ref WlanNotificationData notifyData, nint context)
        {
            if (_noWifiAvailable)
            {
                return;
            }

            // Null when the GUID isn't cached, which makes the null-conditional calls below do
            // nothing.
            WlanInterface wlanInterface;
            lock (_wlanInterfaceDic)
            {
                wlanInterface = _wlanInterfaceDic.GetValueOrDefault(notifyData.interfaceGuid);
            }

            switch (notifyData.notificationSource)
            {
                case WlanNotificationSource.ACM:
                    switch ((WlanNotificationCodeAcm)notifyData.notificationCode)
                    {
                        case WlanNotificationCodeAcm.ScanFail:
                            int dataSize = Marshal.SizeOf(typeof(int));
                            // The ScanFail payload is one int reason code, read only when at least
                            // four bytes are present, and values not defined in WlanReasonCode are
                            // dropped.
                            if (notifyData.dataSize >= dataSize)
                            {
                                int reasonCode = Marshal.ReadInt32(notifyData.dataPtr);
                                if (Enum.IsDefined(typeof(WlanReasonCode), reasonCode))
                                {
                                    wlanInterface?.OnWlanReason(notifyData, (WlanReasonCode)reasonCode);
                                }
                            }

                            break;

                        case WlanNotificationCodeAcm.ConnectionStart:
                        case WlanNotificationCodeAcm.ConnectionComplete:
                        case WlanNotificationCodeAcm.ConnectionAttemptFail:
                        case WlanNotificationCodeAcm.Disconnecting:
                        case WlanNotificationCodeAcm.Disconnected:
                            // Forwarded only when the helper yields parsed connection data.
                            WlanConnectionNotificationData? wlanConnectionData = SimpleWifi.Win32.WlanHelper.ParseWlanConnectionNotification(ref notifyData);
                            if (wlanConnectionData.HasValue)
                            {
                                wlanInterface?.OnWlanConnection(notifyData, wlanConnectionData.Value);
                            }

                            break;
                    }

                    break;
                // These MSM connection and peer codes are parsed by the same helper as the ACM
                // connection codes.
                case WlanNotificationSource.MSM:
                    switch ((WlanNotificationCodeMsm)notifyData.notificationCode)
                    {
                        case WlanNotificationCodeMsm.Associating:
                        case WlanNotificationCodeMsm.Associated:
                        case WlanNotificationCodeMsm.Authenticating:
                        case WlanNotificationCodeMsm.Connected:
                        case WlanNotificationCodeMsm.RoamingStart:
                        case WlanNotificationCodeMsm.RoamingEnd:
                        case WlanNotificationCodeMsm.Disassociating:
                        case WlanNotificationCodeMsm.Disconnected:
                        case WlanNotificationCodeMsm.PeerJoin:
                        case WlanNotificationCodeMsm.PeerLeave:
                        case WlanNotificationCodeMsm.AdapterRemoval:
                            WlanConnectionNotificationData? wlanConnectionData = SimpleWifi.Win32.WlanHelper.ParseWlanConnectionNotification(ref notifyData);
                            if (wlanConnectionData.HasValue)
                            {
                                wlanInterface?.OnWlanConnection(notifyData, wlanConnectionData.Value);
                            }

                            break;
                    }

                    break;
            }

            // Every notification, handled above or not and from any source, is also passed on raw
            // after the specific handlers.
            wlanInterface?.OnWlanNotification(notifyData);
        }
        #endregion

    }
}
