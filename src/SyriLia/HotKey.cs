/*
 * Defines shortcuts made of modifier keys, mouse buttons and keyboard keys, and tests them against
 * Unity's Input state. HotKey stores the combination and an enable switch. Its two checks reject
 * disabled or empty shortcuts, then ask HotKeyUtility to test modifiers, mouse buttons and keys in
 * that order, stopping at the first failure. ModifierKey and MouseButton members are mapped by
 * reflection to Unity key codes and button indices through ModifierAttribute and MouseAttribute.
 * The modifier and mouse tests are exact, so a held modifier or button that is not part of the
 * shortcut makes it fail.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using SyriLia.Common;
using UnityEngine;

namespace SyriLia
{
    /// <summary>
    /// Placed on ModifierKey members to hold Unity key codes as ints; the modifier counts as held
    /// when any one of these keys is held.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class ModifierAttribute : Attribute
    {
        internal int[] KeyCodes => _keyCodes;
        
        private readonly int[] _keyCodes;

        internal ModifierAttribute(params int[] keyCodes)
        {
            _keyCodes = keyCodes;
        }
    }

    /// <summary>
    /// Placed on MouseButton members to hold the button index that is passed to
    /// Input.GetMouseButton.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class MouseAttribute : Attribute
    {
        internal int Button => _button;
        
        private readonly int _button;
        
        internal MouseAttribute(int button)
        {
            _button = button;
        }
    }
    
    [Serializable]
    public sealed class HotKey : IHotKeyAction
    {
        public string HotKeyName
        {
            get => _hotKeyName;
            set => _hotKeyName = value;
        }
        
        public ModifierKey ModifierKey
        {
            get => _modifierKey;
            set => _modifierKey = value;
        }
        
        public KeyCode[] KeyCodes 
        {
            get => _keyCodes;
            set => _keyCodes = value;
        }

        public MouseButton MouseButton
        {
            get => _mouseButton;
            set => _mouseButton = value;
        }

        public bool OverUI
        {
            get => _overUI;
            set => _overUI = value;
        }
        
        public bool IsEnable
        {
            get => _isEnable;
            set => _isEnable = value;
        }
        
        [SerializeField] [ReadOnly] 
        private string _hotKeyName;
        
        [SerializeField] [ReadOnly]
        private ModifierKey _modifierKey;
        
        [SerializeField] [ReadOnly] 
        private MouseButton _mouseButton;
        
        [SerializeField] [ReadOnly] 
        private bool _overUI;
        
        [SerializeField] [ReadOnly]
        private KeyCode[] _keyCodes;
        
        [SerializeField] [ReadOnly]
        private bool _isEnable = true;

        public bool IsActive()
        {
            if(!_isEnable) return false;
            if(HotKeyUtility.IsEmpty(this)) return false;
            
            return IsActiveInternal();
        }

        /// <summary>
        /// Uses the same guards as IsActive, but the keyboard part needs a key pressed down this
        /// frame rather than merely held.
        /// </summary>
        public bool IsActiveInFrame()
        {
            if(!_isEnable) return false;
            if(HotKeyUtility.IsEmpty(this)) return false;
            
            return IsActiveInFrameInternal();
        }
        
        private bool IsActiveInternal()
        {
            if (!HotKeyUtility.IsModifierKeyPress(_modifierKey))
                return false;
            if(!HotKeyUtility.IsMouseButtonPress(_mouseButton))
                return false;
            if(!HotKeyUtility.IsKeyCodesPress(_keyCodes))
                return false;

            return true;
        }

        private bool IsActiveInFrameInternal()
        {
            if (!HotKeyUtility.IsModifierKeyPress(_modifierKey)) 
                return false;
            if(!HotKeyUtility.IsMouseButtonPress(_mouseButton))
                return false;
            if(!HotKeyUtility.IsKeyCodesDown(_keyCodes)) 
                return false;

            return true;
        }
    }

    internal static class HotKeyUtility
    {
        /// <summary>
        /// A shortcut is empty when it has no modifier, no mouse button and only None entries in
        /// KeyCodes; an empty array also counts as empty. KeyCodes must not be null, because Any is
        /// called on it.
        /// </summary>
        public static bool IsEmpty([NotNull] HotKey hotKey)
        {
            if(hotKey.ModifierKey != ModifierKey.None) return false;
            if(hotKey.MouseButton != MouseButton.None) return false;
            if(hotKey.KeyCodes.Any(keyCode => keyCode != KeyCode.None)) return false;
            
            return true;
        }
        
        /// <summary>
        /// Requires exactly the flagged modifiers: every flagged member must have one of its keys
        /// held, and every unflagged member must have none held. For example, with one modifier
        /// flagged, holding a second modifier as well makes this return false.
        /// </summary>
        internal static bool IsModifierKeyPress(ModifierKey modifierKey)
        {
            if (modifierKey == ModifierKey.None && IsAnyModifierKeyPress()) 
                return false;

            foreach (ModifierKey value in Enum.GetValues(typeof(ModifierKey)))
            {
                if (value == ModifierKey.None)
                    continue;

                var codes = GetKeyCodes(value.ToString());
                if (modifierKey.HasFlag(value))
                {
                    if (codes.Any(code => Input.GetKey((KeyCode) code)))
                        continue;
                    return false;
                }

                if (codes.Any(code => Input.GetKey((KeyCode) code)))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Applies the same exact rule to mouse buttons: flagged buttons must be held and every
        /// other non-None button must be up. Each non-None member must carry MouseAttribute,
        /// because GetButton casts and reads it without a null check.
        /// </summary>
        internal static bool IsMouseButtonPress(MouseButton mouseButton)
        {
            foreach (MouseButton value in Enum.GetValues(typeof(MouseButton)))
            {
                if(value == MouseButton.None)
                    continue;

                var button = GetButton(value.ToString());
                if (mouseButton.HasFlag(value))
                {
                    if(Input.GetMouseButton(button))
                        continue;
                    return false;
                }
                
                if(Input.GetMouseButton(button))
                    return false;
            }
            return true;
        }
        
        /// <summary>
        /// None entries are ignored and an all-None or empty array passes, so shortcuts built only
        /// from modifiers or mouse buttons can still activate.
        /// </summary>
        internal static bool IsKeyCodesPress([NotNull] KeyCode[] keyCodes)
        {
            if (keyCodes.All(keyCode => keyCode == KeyCode.None))
                return true;
            
            return keyCodes.All(keyCode => keyCode == KeyCode.None || Input.GetKey(keyCode));
        }
        
        /// <summary>
        /// True when at least one listed key went down this frame and OtherKeyCodes accepts that
        /// key against every entry in the list; an all-None list passes, as in IsKeyCodesPress.
        /// </summary>
        internal static bool IsKeyCodesDown([NotNull] KeyCode[] keyCodes)
        {
            if (keyCodes.All(keyCode => keyCode == KeyCode.None))
                return true;
            
            return keyCodes.Any(keyCode => 
                Input.GetKeyDown(keyCode) && 
                keyCodes.All(other => OtherKeyCodes(keyCode, other)));
        }

        private static bool IsAnyModifierKeyPress()
        {
            foreach (ModifierKey value in Enum.GetValues(typeof(ModifierKey)))
            {
                if (value == ModifierKey.None) 
                    continue;

                if (GetKeyCodes(value.ToString()).Any(code => Input.GetKey((KeyCode) code)))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Finds the enum field by name and returns its ModifierAttribute codes, or null when the
        /// field has no such attribute, in which case the callers' Any calls throw.
        /// </summary>
        private static int[] GetKeyCodes(string enumName)
        {
            return (Attribute.GetCustomAttribute(typeof(ModifierKey).GetField(enumName), 
                typeof(ModifierAttribute)) as ModifierAttribute)?.KeyCodes;
        }

        private static int GetButton(string enumName)
        {
            return ((MouseAttribute) Attribute.GetCustomAttribute(typeof(MouseButton).GetField(enumName), 
                typeof(MouseAttribute))).Button;
        }
        
        /// <summary>
        /// True when both arguments are equal or the second is None; otherwise returns whether the
        /// second key is currently held.
        /// </summary>
        private static bool OtherKeyCodes(KeyCode keyCode, KeyCode other)
        {
            if(other == keyCode || other == KeyCode.None)
                return true;
            
            return Input.GetKey(other);
        }
    }
}
