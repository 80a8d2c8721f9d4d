/*
 * Holds a pack's name. Clone copies the name into a new instance, and IsEquals compares names with
 * ordinal string equality, treating two null names as equal.
 */
namespace SolraDor.Design
{
    /// <summary>
    /// 指令包关联的数据
    /// </summary>
    public sealed class PackData
    {
        private string _packName;

        public string PackName
        {
            get => _packName;
            set => _packName = value;
        }

        public PackData(string packName)
        {
            _packName = packName;
        }

        public PackData Clone()
        {
            return new PackData(_packName);
        }

        /// <summary>
        /// Throws NullReferenceException when packData is null.
        /// </summary>
        public bool IsEquals(PackData packData)
        {
            return _packName == packData.PackName;
        }
    }
}
