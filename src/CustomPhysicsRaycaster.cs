/*
 * Turns a pointer position into physics hits for the event system. A ray from the event camera is
 * cast against colliders in finalEventMask, and the hits are sorted nearest first. Each hit
 * becomes a RaycastResult appended after whatever the list already holds. Reorder first lets a hit
 * on the command layer swap places with a shape-layer hit lying directly in front of it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SolraDor
{
    public class CustomPhysicsRaycaster : PhysicsRaycaster
    {

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            // Without an event camera nothing is appended, so this raycaster adds no hits.
            if(eventCamera==null)
            {
                return;
            }

            Ray ray = eventCamera.ScreenPointToRay(eventData.position);
            // ScreenPointToRay starts the ray at the near plane, so this length reaches the far
            // clip plane.
            float dist =  eventCamera.farClipPlane - eventCamera.nearClipPlane;

            RaycastHit[] hits=Physics.RaycastAll(ray,dist,finalEventMask);
            if (hits.Length>1)
            {
                Reorder(hits);
            }
            if (hits.Length!=0)
            {
                for (var index = 0; index < hits.Length; index++)
                {
                    var hit = hits[index];
                    // index continues from the list's current count, so results already in the
                    // list keep their own indices.
                    RaycastResult result = new RaycastResult {
                        gameObject=hit.collider.gameObject,
                        module=this,
                        distance=hit.distance,
                        worldPosition=hit.point,
                        worldNormal=hit.normal,
                        screenPosition=eventData.position,
                        index=resultAppendList.Count,
                        sortingLayer=0,
                        sortingOrder=0
                    };
                    resultAppendList.Add(result);
                }
            }
            
        }

        private void Reorder(RaycastHit[] hits)
        {
            Array.Sort(hits, (r1, r2) => r1.distance.CompareTo(r2.distance));

            RaycastHit tmp = new RaycastHit();

            bool isCmd = false;
            for (int i = hits.Length - 1; i >= 0; i--)
            {
                if (!isCmd)
                {
                    if (hits[i].transform.gameObject.layer== Constant.Layer.CmdLayerID)
                    {
                        tmp = hits[i];
                        isCmd = true;
                    }
                }
                else
                {
                    if (hits[i].transform.gameObject.layer == Constant.Layer.ShapeLayerID)
                    {
                        RaycastHit rayHit = hits[i];
                        // Example: sorted hits [shape at 2.0, cmd at 2.5] become [cmd at 2.0,
                        // shape at 2.0]; copying the shape's distance keeps the distances in
                        // ascending order.
                        tmp.distance = rayHit.distance;
                        hits[i] = tmp;
                        hits[i+1] = rayHit;
                    }
                    else if (hits[i].transform.gameObject.layer == Constant.Layer.CmdLayerID)
                    {
                        tmp = hits[i];
                        continue;
                    }
                    // Only the hit directly nearer than a command hit is checked; a shape further
                    // in front stays where it is.
                    isCmd = false;
                }
            }
        }
    }
}
