/*
 * Serializable record pairing a droneID with an itemIndex.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace SolraDor
{
    [Serializable]
    public class Record
    {
        public int droneID;
        public int itemIndex;
    }
}
