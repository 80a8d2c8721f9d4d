/*
 * Passes pointer enter, exit and press on its object to whatever delegates the owning row
 * assigned.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SolraDor.CmdTreeViewItem
{
    /// <summary>
    /// Public fields rather than events, so an owner can replace every earlier handler with one
    /// assignment; unset handlers are skipped.
    /// </summary>
    public class ColorItemComponent : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
    {
        public Action<PointerEventData> OnPointerEnterHandler;
        public Action<PointerEventData> OnPointerExitHandler;
        public Action<PointerEventData> OnPointerDownHandler;

        public void OnPointerEnter(PointerEventData eventData)
        {
            OnPointerEnterHandler?.Invoke(eventData);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            OnPointerExitHandler?.Invoke(eventData);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            OnPointerDownHandler?.Invoke(eventData);
        }
    }
}
