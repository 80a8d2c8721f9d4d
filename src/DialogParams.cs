/*
 * Describes one dialog request: its type and mode, the message text, an optional callback for each
 * kind of button, and a user data object.
 */
using GameFramework;
using SyriLia.Common;
using UnityEngine;

namespace SolraDor
{
    public class DialogParams
    {
        /// <summary>
        /// Unset callbacks stay null, the default for these delegate fields. yesAction and noAction
        /// are separate from confirmAction and cancelAction.
        /// </summary>
        public DialogType dialogType;
        /// <summary>
        /// 对话框模式
        /// </summary>
        public DialogMode dialogMode;
        /// <summary>
        /// 对话框文本内容
        /// </summary>
        public string content;
        /// <summary>
        /// 点击“确认”按钮的回调
        /// </summary>
        public GameFrameworkAction<object> confirmAction;
        /// <summary>
        /// 点击“取消”按钮的回调
        /// </summary>
        public GameFrameworkAction<object> cancelAction;
        /// <summary>
        /// 点击“重试”按钮的回调
        /// </summary>
        public GameFrameworkAction<object> retryAction;
        /// <summary>
        /// 点击“确认”按钮的回调
        /// </summary>
        public GameFrameworkAction<object> yesAction;
        /// <summary>
        /// 点击“取消”按钮的回调
        /// </summary>
        public GameFrameworkAction<object> noAction;
        /// <summary>
        /// 用户自定义数据
        /// </summary>
        public object userData;
    }
}
