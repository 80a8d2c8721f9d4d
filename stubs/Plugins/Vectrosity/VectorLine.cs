/*
 * Stand-in for Vectrosity's VectorLine: keeps the line's points and colour and owns a
 * GameObject with a RectTransform that the callers move and scale; it draws nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public class VectorLine
    {
        private readonly List<Vector2> _points2;

        public VectorLine(string name, List<Vector2> points, float width)
        {
            _points2 = points;
            rectTransform = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
        }

        public List<Vector2> points2 => _points2;

        public Color color { get; set; } = Color.white;

        public bool alignOddWidthToPixels { get; set; }

        public RectTransform rectTransform { get; }

        /// <summary>
        /// Sets the number of points: new ones are zero, surplus ones are dropped.
        /// </summary>
        public void Resize(int newCount)
        {
            if (newCount < _points2.Count)
            {
                _points2.RemoveRange(newCount, _points2.Count - newCount);
            }

            while (_points2.Count < newCount)
            {
                _points2.Add(Vector2.zero);
            }
        }

        /// <summary>
        /// The line goes under the mask object, which clips it.
        /// </summary>
        public void SetMask(GameObject maskObject)
        {
            rectTransform.SetParent(maskObject.transform, false);
        }

        public void Draw()
        {
        }
    }
}
