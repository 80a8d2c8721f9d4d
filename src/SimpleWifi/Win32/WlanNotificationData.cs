/*
 * Mirrors the native notification record that the callback receives by reference, so the
 * sequential layout and field order must match the native struct for each field to line up.
 * NotificationCode reinterprets the raw code as the enum that matches its source.
 */
using System;
using System.Runtime.InteropServices;

namespace SimpleWifi.Win32
{
    /// <summary>
    /// Contains information about the notification.
    /// </summary>
    /// <remarks>
    /// https://learn.microsoft.com/en-us/windows/win32/api/wlanapi/ns-wlanapi-wlan_notification_data
    /// 
    /// typedef struct _WLAN_NOTIFICATION_DATA {
    ///   DWORD NotificationSource;
    ///   DWORD NotificationCode;
    ///   GUID  InterfaceGuid;
    ///   DWORD dwDataSize;
    ///   PVOID pData;
    /// } WLAN_NOTIFICATION_DATA, *PWLAN_NOTIFICATION_DATA;
    /// </remarks>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct WlanNotificationData
    {
        /// <summary>
        /// Specifies where the notification comes from.
        /// </summary>
        public WlanNotificationSource notificationSource;

        /// <summary>
        /// A value that indicates the notification code. This value can be from the ONEX_NOTIFICATION_TYPE enumeration or from the WLAN_NOTIFICATION_ACM or WLAN_NOTIFICATION_MSM enumerations.
        /// </summary>
        public int notificationCode;

        /// <summary>
        /// The GUID of the interface for which the notification is posted. This parameter can be NULL.
        /// </summary>
        public Guid interfaceGuid;

        /// <summary>
        /// The size, in bytes, of the data that is pointed to by pData.
        /// </summary>
        public int dataSize;

        /// <summary>
        /// A pointer to additional data needed for the notification, if any. This member can be NULL.
        /// </summary>
        public IntPtr dataPtr;


        /// <summary>
        /// Returns a boxed value, so callers must type-test it; for example, an MSM source with
        /// code 7 yields a boxed WlanNotificationCodeMsm, not an int.
        /// </summary>
        public object NotificationCode
        {
            get
            {
                // The casts never fail, because an undefined code simply becomes an enum value
                // with no named member.
                switch (notificationSource)
                {
                    case WlanNotificationSource.ACM:
                        return (WlanNotificationCodeAcm)notificationCode;
                    case WlanNotificationSource.MSM:
                        return (WlanNotificationCodeMsm)notificationCode;
                    default:
                        // Any source other than ACM or MSM returns the raw code as a boxed int.
                        return notificationCode;
                }
            }
        }


    }
}
