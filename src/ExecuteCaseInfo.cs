/*
 * Serializable record of a run case: its name, its ID and a tick count.
 */
using System;

namespace SolraDor
{
    [Serializable]
    public class ExecuteCaseInfo
    {
        public string caseName;
        public string caseID;
        public long lastTimeTicks;
    }
}
