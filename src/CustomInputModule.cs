/*
 * The event system's input module: the standalone mouse handling, plus the object the pointer is
 * over now, which the UI checks read to tell whether a click lands on a form or in the 3D view.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace SolraDor
{
    public class CustomInputModule : StandaloneInputModule
    {
        /// <summary>
        /// The object the mouse pointer is over, from the last processed frame; null when it is over
        /// nothing or no frame has been processed yet.
        /// </summary>
        public GameObject CurrentFocusedGameObject =>
            GetLastPointerEventData(kMouseLeftId)?.pointerEnter;
    }
}
