/*
 * Abstract base for per-entity data. It holds an ID and type ID fixed at construction, a position,
 * and separate self and group active flags that callers can read and set.
 */
using UnityEngine;

namespace SolraDor
{
    public abstract class EntityData
    {
        protected readonly int _id;
        protected readonly int _typeID;
        protected Vector3 _entityPos;

        protected bool _selfActive;
        protected bool _groupActive;

        public int ID { get { return _id; } }

        public int TypeID { get { return _typeID; } }
        
        public Vector3 EntityPos { get { return _entityPos; } set { _entityPos = value; } }
        public bool SelfActive { get { return _selfActive; } set { _selfActive = value; } }
        public bool GroupActive { get { return _groupActive; } set { _groupActive = value; } }
        
        protected EntityData(int id, int typeID)
        {
            _id = id;
            _typeID = typeID;
        }
    }
}
