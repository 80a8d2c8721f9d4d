/*
 * Stand-in for HighlightingSystem's Highlighter: a component that keeps its highlight state (the
 * constant highlight and its colour, forceRender) and draws nothing.
 */
using UnityEngine;

namespace HighlightingSystem
{
    public class Highlighter : MonoBehaviour
    {
        public bool forceRender;

        public bool Constantly { get; private set; }

        public Color ConstantColor { get; private set; }

        public void ConstantOnImmediate(Color color)
        {
            Constantly = true;
            ConstantColor = color;
        }

        public void ConstantOffImmediate()
        {
            Constantly = false;
        }

        /// <summary>
        /// Asks for the renderers to be collected again; there are none to collect here.
        /// </summary>
        public void SetDirty()
        {
        }
    }
}
