/*
 * Serializable grid cell with an id, a label and integer X and Z coordinates.
 */
using System;

namespace SolraDor.Design
{
    /// <summary>
    /// 特殊的格子-自动关卡
    /// </summary>
    [Serializable]
    public class GridData
    {
        public int id;
        public string label;
        public int gridX;
        public int gridZ;

        /// <summary>
        /// 元组解构
        /// </summary>
        /// <param name="outGridX"></param>
        /// <param name="outGridZ"></param>
        public void Deconstruct(out int outGridX, out int outGridZ)
        {
            outGridX = gridX;
            outGridZ = gridZ;
        }
    }
}
