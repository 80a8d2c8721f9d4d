/*
 * Stand-in for HighlightingSystem's Highlighter: a component that draws nothing.
 */
using UnityEngine;

namespace HighlightingSystem
{
    public class Highlighter : MonoBehaviour
    {
        public bool forceRender;

        public void ConstantOnImmediate(Color color)
        {
        }

        public void ConstantOffImmediate()
        {
        }

        /// <summary>
        /// Asks for the renderers to be collected again; there are none to collect here.
        /// </summary>
        public void SetDirty()
        {
        }
    }
}
