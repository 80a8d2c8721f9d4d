/*
 * Builds HotKey objects from the DataRowHotKey table and formats them for display. Each
 * Get...HotKeys method walks every HotKeyID value and keeps those whose enum name starts with its
 * group prefix. It then reads the row whose ID is that enum's numeric value and converts the row
 * with ToHotKey. Clone copies a hot key so the copy can be edited apart from the stored one, and
 * GetString turns a hot key into a label such as "Ctrl + Shift + S".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GameFramework.DataTable;
using SyriLia;
using SyriLia.Common;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    public static class HotKeyUtility
    {
        /// <summary>
        /// The prefixes are compared against HotKeyID enum names, not against table data, so an ID
        /// joins a group only by how it is spelled.
        /// </summary>
        public const string DESIGN_PREFIX = "Design_";
        public const string CAMERA_PREFIX = "Camera_";
        public const string PREVIEW_PREFIX = "Preview_";

        public static List<HotKey> GetDesignHotKeys()
        {
            var dataTable = GameEntry.DataTableComponent.GetDataTable<DataRowHotKey>();
            var hotKeys = new List<HotKey>();

            var allHotKeyID = Enum.GetValues(typeof(HotKeyID));
            foreach (HotKeyID hotKeyID in allHotKeyID)
            {
                if (!hotKeyID.ToString().StartsWith(DESIGN_PREFIX))
                    continue;

                var dataRow = dataTable.GetDataRow((int)hotKeyID);
                // One missing row makes the whole group return null rather than a partial list;
                // the log names the ID that was missing.
                if (dataRow == null)
                {
                    Log.Error("Can not get hot key '{0}' from data table.", hotKeyID);
                    return null;
                }

                hotKeys.Add(ToHotKey(dataRow));
            }

            return hotKeys;
        }

        /// <summary>
        /// Same walk as GetDesignHotKeys, filtered by CAMERA_PREFIX.
        /// </summary>
        public static List<HotKey> GetCameraHotKeys()
        {
            var dataTable = GameEntry.DataTableComponent.GetDataTable<DataRowHotKey>();
            var hotKeys = new List<HotKey>();

            var allHotKeyID = Enum.GetValues(typeof(HotKeyID));
            foreach (HotKeyID hotKeyID in allHotKeyID)
            {
                if (!hotKeyID.ToString().StartsWith(CAMERA_PREFIX))
                    continue;

                var dataRow = dataTable.GetDataRow((int)hotKeyID);
                if (dataRow == null)
                {
                    Log.Error("Can not get hot key '{0}' from data table.", hotKeyID);
                    return null;
                }

                hotKeys.Add(ToHotKey(dataRow));
            }

            return hotKeys;
        }

        /// <summary>
        /// Same walk as GetDesignHotKeys, filtered by PREVIEW_PREFIX.
        /// </summary>
        public static List<HotKey> GetPreviewHotKeys()
        {
            var dataTable = GameEntry.DataTableComponent.GetDataTable<DataRowHotKey>();
            var hotKeys = new List<HotKey>();

            var allHotKeyID = Enum.GetValues(typeof(HotKeyID));
            foreach (HotKeyID hotKeyID in allHotKeyID)
            {
                if (!hotKeyID.ToString().StartsWith(PREVIEW_PREFIX))
                    continue;

                var dataRow = dataTable.GetDataRow((int)hotKeyID);
                if (dataRow == null)
                {
                    Log.Error("Can not get hot key '{0}' from data table.", hotKeyID);
                    return null;
                }

                hotKeys.Add(ToHotKey(dataRow));
            }

            return hotKeys;
        }

        public static HotKey Clone(HotKey hotKey)
        {
            // KeyCodes is copied into a new array, so changing the clone's keys leaves the
            // original's array untouched; a null array stays null.
            var clone = new HotKey()
            {
                HotKeyName = hotKey.HotKeyName,
                ModifierKey = hotKey.ModifierKey,
                MouseButton = hotKey.MouseButton,
                OverUI = hotKey.OverUI,
                IsEnable = hotKey.IsEnable,
                KeyCodes = hotKey.KeyCodes?.Select(k => k).ToArray()
            };

            return clone;
        }

        /// <summary>
        /// The label order is mouse button, then modifiers, then keys, joined by " + ". Example:
        /// MouseButton None, ModifierKey Control and Shift, and keys S, None, None give "Ctrl +
        /// Shift + S".
        /// </summary>
        public static string GetString(HotKey hotKey)
        {
            var sb = new StringBuilder();

            // 指定了鼠标按键时先添加鼠标按键
            if (hotKey.MouseButton != MouseButton.None)
            {
                sb.Append(hotKey.MouseButton);
            }

            // 添加修饰键
            AppendModifierKey(sb, hotKey.ModifierKey);

            // 添加键码
            hotKey.KeyCodes?.ForEach(keyCode =>
            {
                // None slots are skipped, so unused key positions add neither a name nor a
                // separator.
                if (keyCode == KeyCode.None) return;

                // A separator is added only when something already precedes it, so the label never
                // starts with " + ".
                if (sb.Length != 0)
                {
                    sb.Append(" + ");
                }

                sb.Append(keyCode);
            });

            return sb.ToString();
        }

        private static HotKey ToHotKey(DataRowHotKey dataRow)
        {
            // Enum.Parse is case-sensitive and throws on a name it does not know, so one bad cell
            // stops the whole group from loading. A ModifierKey cell may list several names
            // separated by commas; they combine into the value that AppendModifierKey tests with
            // HasFlag.
            var modifierKey = (ModifierKey)Enum.Parse(typeof(ModifierKey), dataRow.ModifierKey);
            var mouseButton = (MouseButton)Enum.Parse(typeof(MouseButton), dataRow.MouseButton);
            var keyCode0 = (KeyCode)Enum.Parse(typeof(KeyCode), dataRow.KeyCode0);
            var keyCode1 = (KeyCode)Enum.Parse(typeof(KeyCode), dataRow.KeyCode1);
            var keyCode2 = (KeyCode)Enum.Parse(typeof(KeyCode), dataRow.KeyCode2);
            // There are always exactly three slots, in column order KeyCode0, KeyCode1, KeyCode2.
            var keyCodes = new[] { keyCode0, keyCode1, keyCode2 };
            var hotKey = new HotKey()
            {
                HotKeyName = dataRow.HotKeyName,
                ModifierKey = modifierKey,
                MouseButton = mouseButton,
                OverUI = dataRow.ActiveOverUI,
                IsEnable = true,
                KeyCodes = keyCodes
            };
            return hotKey;
        }

        /// <summary>
        /// Modifiers are always written in the order Alt, Ctrl, Shift, whatever order the flags
        /// were combined in. Each name gets a " + " prefix when text such as a mouse button is
        /// already present.
        /// </summary>
        private static void AppendModifierKey(StringBuilder sb, ModifierKey modifierKey)
        {
            if (modifierKey == ModifierKey.None)
                return;

            if (modifierKey.HasFlag(ModifierKey.Alt))
            {
                sb.Append(sb.Length != 0 ? " + Alt" : "Alt");
            }

            if (modifierKey.HasFlag(ModifierKey.Control))
            {
                sb.Append(sb.Length != 0 ? " + Ctrl" : "Ctrl");
            }

            if (modifierKey.HasFlag(ModifierKey.Shift))
            {
                sb.Append(sb.Length != 0 ? " + Shift" : "Shift");
            }
        }
    }
}
