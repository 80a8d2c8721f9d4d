// Stand-in for Unity's UnityEngine.UI.ToggleGroup: its enabled toggles stand one on at a time. A toggle
// switched on switches the others off; the one that is on cannot be switched off (see Toggle.Set).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ToggleGroup : UIBehaviour
    {
        /// <summary>The toggles naming it as their group while they are enabled (they join in OnEnable).</summary>
        [NonSerialized]
        private readonly List<Toggle> m_Toggles = new List<Toggle>();

        internal void RegisterToggle(Toggle toggle)
        {
            if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle);
        }

        internal void UnregisterToggle(Toggle toggle) => m_Toggles.Remove(toggle);

        internal bool AnyTogglesOn() => m_Toggles.Exists(t => t.isOn);

        /// <summary>Switches every other toggle off, with or without its onValueChanged.</summary>
        internal void NotifyToggleOn(Toggle toggle, bool sendCallback)
        {
            foreach (Toggle other in m_Toggles.ToArray())
            {
                if (other == toggle) continue;
                if (sendCallback) other.isOn = false;
                else other.SetIsOnWithoutNotify(false);
            }
        }
    }
}
