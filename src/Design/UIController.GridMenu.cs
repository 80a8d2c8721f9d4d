/*
 * The rest of UIController: the main form's grid menu follows a grid size set directly. A size
 * that matches a grid preset ticks that preset; sizes that match none tick nothing.
 */
namespace SolraDor.Design
{
    public partial class UIController
    {
        /// <summary>
        /// Ticks the grid preset of the new size, if there is one.
        /// </summary>
        public void SelectGridSize(int gridX, int gridZ)
        {
            var gridID = _procedureDesign.DataTableController.GetGridID(gridX, gridZ);
            if (gridID != -1)
            {
                _designMainForm.SetGrid(gridID, true);
            }
        }

        /// <summary>
        /// Clears the tick of the grid preset of the previous size, if there is one.
        /// </summary>
        public void SelectGridID(int preGridX, int preGridZ)
        {
            var preGridID = _procedureDesign.DataTableController.GetGridID(preGridX, preGridZ);
            if (preGridID != -1)
            {
                _designMainForm.SetGrid(preGridID, false);
            }
        }
    }
}
