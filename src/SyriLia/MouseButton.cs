/*
 * Mouse buttons of a shortcut, combinable as flags. The names are the ones the HotKey data table
 * writes; each member carries the button index that Input.GetMouseButton takes. The flag value is
 * not that index: read it through MouseAttribute.
 */
using System;

namespace SyriLia
{
    /// <summary>
    /// 鼠标按键
    /// </summary>
    [Flags]
    public enum MouseButton
    {
        None = 0,
        [Mouse(0)]
        LeftMouse = 1,
        [Mouse(1)]
        RightMouse = 2,
        [Mouse(2)]
        MiddleMouse = 4
    }
}
