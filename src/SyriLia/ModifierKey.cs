/*
 * Modifier keys of a shortcut, combinable as flags. The names are the ones the HotKey data table
 * writes (several joined by ", "); each member lists the Unity key codes that count as holding it.
 */
using System;
using UnityEngine;

namespace SyriLia
{
    /// <summary>
    /// 修饰键
    /// </summary>
    [Flags]
    public enum ModifierKey
    {
        None = 0,
        [Modifier((int)KeyCode.LeftShift, (int)KeyCode.RightShift)]
        Shift = 1,
        [Modifier((int)KeyCode.LeftControl, (int)KeyCode.RightControl)]
        Control = 2,
        [Modifier((int)KeyCode.LeftAlt, (int)KeyCode.RightAlt)]
        Alt = 4
    }
}
