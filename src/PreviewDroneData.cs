/*
 * Serializable data for one previewed drone: identity number, index, position, colour, collide
 * range and the two display switches, stored in Unity-serialized fields.
 */
using System;
using UnityEngine;

namespace SolraDor
{
    [Serializable]
    public class PreviewDroneData : EntityData
    {
        [SerializeField]
        private int _identity;
        [SerializeField]
        private int _index;
        [SerializeField]
        private Vector3 _position;
        [SerializeField]
        private Color32 _color;
        [SerializeField]
        private float _collideRange;
        [SerializeField]
        private bool _showRange;
        [SerializeField]
        private bool _showNum;

        public int Identity { get => _identity; set => _identity = value; }
        public int Index { get => _index; set => _index = value; }
        /// <summary>
        /// Setting Position also updates the base EntityPos, but setting EntityPos directly leaves
        /// Position unchanged.
        /// </summary>
        public Vector3 Position { get => _position; set { _position = value; _entityPos = value; } }
        public Color32 Color { get => _color; set => _color = value; }
        /// <summary>
        /// PreviewDroneLogic scales the range object to ten times this value.
        /// </summary>
        public float CollideRange { get => _collideRange; set => _collideRange = value; }
        public bool ShowRange { get => _showRange; set => _showRange = value; }
        public bool ShowNum { get => _showNum; set => _showNum = value; }

        public PreviewDroneData(int id, int typeId): base(id, typeId){}
    }
}
