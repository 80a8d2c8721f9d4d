/*
 * Tracks one web request as a pooled task: Create takes an instance from the reference pool, the
 * framework's success or failure event fills in the result through OnSuccess or OnFailure, and
 * Clear resets it for reuse.
 */
using System;
using GameFramework.WebRequest;
using UnityGameFramework.Runtime;
using GameFramework;
namespace SolraDor
{
    public sealed class WebRequestTaskInfo : TaskInfoBase
    {
        public System.Action<global::UnityGameFramework.Runtime.WebRequestStartEventArgs> OnStart = null;
        public int SerialId { get; private set; }
        public string WebRequestUri { get; private set; }
        public string ErrorMessage { get; private set; }
        public object UserData { get; set; }
        public byte[] WebResponseBytes { get; private set; }

        /// <summary>
        /// Marks the task finished and successful, copying the serial id, address and response
        /// bytes from the event.
        /// </summary>
        public void OnSuccess(UnityGameFramework.Runtime.WebRequestSuccessEventArgs e)
        {
            IsCompleted = true;
            IsSuccess = true;
            SerialId = e.SerialId;
            WebRequestUri = e.WebRequestUri;
            WebResponseBytes = e.GetWebResponseBytes();
        }

        /// <summary>
        /// Marks the task finished but failed; only ErrorMessage is filled here, not
        /// WebResponseBytes.
        /// </summary>
        public void OnFailure(UnityGameFramework.Runtime.WebRequestFailureEventArgs e)
        {
            IsCompleted = true;
            IsSuccess = false;
            SerialId = e.SerialId;
            WebRequestUri = e.WebRequestUri;
            ErrorMessage = e.ErrorMessage;
        }


        /// <summary>
        /// Takes an instance from GameFramework's reference pool instead of allocating one.
        /// </summary>
        public static WebRequestTaskInfo Create()
        {
            return GameFramework.ReferencePool.Acquire<WebRequestTaskInfo>();
        }

        /// <summary>
        /// Resets the completion flags so a reused instance does not appear already finished.
        /// </summary>
        public override void Clear()
        {
            this.IsCompleted = false;
            this.IsSuccess = false;
            this.SerialId = 0;
            this.WebRequestUri = null;
            this.ErrorMessage = null;
            this.UserData = null;
            this.OnStart = null;
        }
    }
    
}
