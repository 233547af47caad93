using System.Windows.Forms;

namespace DataGridViewProgressBar
{
    /// <summary>
    /// DataGridView column that displays a progress bar inside a cell. Column needs to have
    /// a type of int.
    /// </summary>
    public class DataGridViewProgressBarColumn : DataGridViewTextBoxColumn
    {
        /// <summary>
        /// DataGridViewProgressBarColumn initializator.
        /// </summary>
        public DataGridViewProgressBarColumn()
        {
            // Every cell added to this column is cloned from this template, so all of them paint
            // as progress bars.
            this.CellTemplate = new DataGridViewProgressBarCell();

            Padding margins = new Padding(DataGridViewProgressBarCell.STANDARD_HORIZONTAL_MARGIN,
                    DataGridViewProgressBarCell.STANDARD_VERTICAL_MARGIN, DataGridViewProgressBarCell.STANDARD_HORIZONTAL_MARGIN,
                    DataGridViewProgressBarCell.STANDARD_VERTICAL_MARGIN);

            // The cell reads this padding when it paints, so it sets the gap between the cell
            // border and the bar.
            this.DefaultCellStyle.Padding = margins;
            // The escaped percent sign is printed as text, so the value is not multiplied by 100.
            this.DefaultCellStyle.Format = "## \\%";
        }
    }
}
