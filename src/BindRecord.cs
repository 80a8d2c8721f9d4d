/*
 * Serializable record pairing a caseID string with an integer orderType.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace SolraDor
{
    [Serializable]
    public class BindRecord
    {
        public string caseID;
        public int orderType;
    }
}
