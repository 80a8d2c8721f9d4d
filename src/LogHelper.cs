/*
 * Sends framework log calls to the Unity console with a timestamp prefix and grey text for debug.
 * It throws instead of logging for fatal or unknown levels.
 */
using System;
using GameFramework;
using SyriLia.Common;
using UnityEngine;

namespace SolraDor
{
    /// <summary>
    /// 日志工具
    /// </summary>
    public class LogHelper : GameFrameworkLog.ILogHelper
    {
        public void Log(GameFrameworkLogLevel level, object message)
        {
            // The timestamp is added before the switch, so every level carries it, including the
            // ones that throw.
            message = $"{DateTime.Now.ToFullLongDateString()}: {message}";
            switch (level)
            {
                case GameFrameworkLogLevel.Debug:
                    Debug.Log(Utility.Text.Format("<color=#888888>{0}</color>", message));
                    break;

                case GameFrameworkLogLevel.Info:
                    Debug.Log(message.ToString());
                    break;

                case GameFrameworkLogLevel.Warning:
                    Debug.LogWarning(message.ToString());
                    break;

                case GameFrameworkLogLevel.Error:
                    Debug.LogError(message.ToString());
                    break;

                case GameFrameworkLogLevel.Fatal:
                    // Fatal and any unrecognised level raise an exception that carries the
                    // message.
                    throw new GameFrameworkException(message.ToString());

                default:
                    throw new GameFrameworkException(message.ToString());
            }
        }
    }
}
