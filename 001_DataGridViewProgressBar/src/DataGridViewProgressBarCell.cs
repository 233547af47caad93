using System;
using System.Drawing;
using System.Windows.Forms;

namespace DataGridViewProgressBar
{
    /// <summary>
    /// Class used to draw the progress bar in a DataGridView.
    /// </summary>
    public class DataGridViewProgressBarCell : DataGridViewTextBoxCell
    {
        /// <summary>
        /// These are the column's default padding and the fallback the cell uses when it has no
        /// style.
        /// </summary>
        internal const int STANDARD_HORIZONTAL_MARGIN = 4;
        internal const int STANDARD_VERTICAL_MARGIN = 4;

        /// <summary>
        /// DataGridViewProgressBarCell initializator.
        /// </summary>
        public DataGridViewProgressBarCell()
        {
            // The cell expects an int; Paint converts any other number to one.
            this.ValueType = typeof(int);
        }

        /// <summary>
        /// Draws the cell representation in DataGridView.
        /// </summary>
        /// <param name="g">Graphics object</param>
        /// <param name="clipBounds">Bounds in this cell to clip</param>
        /// <param name="cellBounds">Bounds representing the position of this cell in DataGridView</param>
        /// <param name="rowIndex">Index of row that this cell belongs to</param>
        /// <param name="cellState">State of this cell</param>
        /// <param name="value">Value of the cell that will be formatted to display</param>
        /// <param name="formattedValue">Value of the cell to display</param>
        /// <param name="errorText">Error message that indicates to the user that a problem occured</param>
        /// <param name="cellStyle">Style of the cell</param>
        /// <param name="advancedBorderStyle">Advanced border style</param>
        /// <param name="paintParts">Parts of the cell that need to be painted</param>
        protected override void Paint(Graphics g , Rectangle clipBounds , Rectangle cellBounds ,
            int rowIndex , DataGridViewElementStates cellState , object value ,
            object formattedValue , string errorText , DataGridViewCellStyle cellStyle ,
            DataGridViewAdvancedBorderStyle advancedBorderStyle , DataGridViewPaintParts paintParts)
        {
            int cellRightPadding = STANDARD_HORIZONTAL_MARGIN;
            int cellLeftPadding = STANDARD_HORIZONTAL_MARGIN;
            int cellTopPadding = STANDARD_VERTICAL_MARGIN;
            int cellBottomPadding = STANDARD_VERTICAL_MARGIN;

            int cellWorkingHeight = 1;
            int cellWorkingWidth = 1;
            int percentageWidth = 1;

            PointF valuePoint = new PointF(0.0f , 0.0f);

            // A null or database null value paints as an empty bar. Any other value is converted
            // to int.
            int progressValue = value != null && value != DBNull.Value ? Convert.ToInt32(value) : 0;

            // Base painting runs first so the bar and text drawn below end up on top. Content
            // background is left out because the grey track replaces it.
            base.Paint(g , clipBounds , cellBounds , rowIndex , cellState , value ,
                    formattedValue , errorText , cellStyle , advancedBorderStyle ,
                    paintParts & ~DataGridViewPaintParts.ContentBackground);

            // When a style is present, its padding overrides the standard margins, so a wider
            // padding shrinks the bar.
            if (cellStyle != null)
            {
                cellLeftPadding = cellStyle.Padding.Left;
                cellRightPadding = cellStyle.Padding.Right;
                cellTopPadding = cellStyle.Padding.Top;
                cellBottomPadding = cellStyle.Padding.Bottom;
            }

            cellWorkingHeight = cellBounds.Bottom - cellBounds.Top - (cellTopPadding + cellBottomPadding);
            cellWorkingWidth = cellBounds.Right - cellBounds.Left - (cellLeftPadding + cellRightPadding);

            // Padding larger than the cell would make the size zero or negative. Clamping to 1
            // keeps the rectangles and the measuring area valid.
            if (cellWorkingWidth <= 0)
            {
                cellWorkingWidth = 1;
            }

            if (cellWorkingHeight <= 0)
            {
                cellWorkingHeight = 1;
            }

            // This is integer arithmetic, so the result truncates. For example, a working width of
            // 92 at value 50 gives 46 pixels, and at value 1 it gives 0.
            percentageWidth = cellWorkingWidth * progressValue / 100;

            if (percentageWidth <= 0)
            {
                // A positive value that rounds down to 0 still shows a 1-pixel sliver. A value of
                // zero or less draws no green part.
                percentageWidth = progressValue > 0 ? 1 : 0;
            }

            if (formattedValue != null)
            {
                // The text is measured within the padded working area, so wrapping and placement
                // use the same box as the bar.
                SizeF requestedSize = new SizeF(cellWorkingWidth, cellWorkingHeight);

                SizeF calculatedStringSize = g.MeasureString(formattedValue.ToString(),
                    cellStyle.Font,
                    requestedSize);

                if (cellStyle == null)
                {
                    valuePoint.Y = cellBounds.Y + cellTopPadding +
                        (cellWorkingHeight - calculatedStringSize.Height) / 2;
                    valuePoint.X = cellBounds.X + cellLeftPadding +
                        (cellWorkingWidth - calculatedStringSize.Width) / 2;
                }
                else
                {
                    // TOP ALIGNMENTS
                    if (cellStyle.Alignment == DataGridViewContentAlignment.TopLeft ||
                        cellStyle.Alignment == DataGridViewContentAlignment.TopCenter ||
                        cellStyle.Alignment == DataGridViewContentAlignment.TopRight)
                    {
                        valuePoint.Y = cellBounds.Y + cellTopPadding;
                    }

                    // BOTTOM ALIGNMENTS
                    else if (cellStyle.Alignment == DataGridViewContentAlignment.BottomLeft ||
                        cellStyle.Alignment == DataGridViewContentAlignment.BottomCenter ||
                        cellStyle.Alignment == DataGridViewContentAlignment.BottomRight)
                    {
                        // The bottom of the text sits on the bottom edge of the working area.
                        valuePoint.Y = cellBounds.Y + cellTopPadding + cellWorkingHeight -
                            calculatedStringSize.Height;
                    }

                    // MIDDLE ALIGNMENTS
                    else
                    {
                        valuePoint.Y = cellBounds.Y + cellTopPadding +
                            (cellWorkingHeight - calculatedStringSize.Height) / 2;
                    }

                    // LEFT ALIGNMENTS
                    if (cellStyle.Alignment == DataGridViewContentAlignment.TopLeft ||
                        cellStyle.Alignment == DataGridViewContentAlignment.MiddleLeft ||
                        cellStyle.Alignment == DataGridViewContentAlignment.BottomLeft)
                    {
                        valuePoint.X = cellBounds.X + cellLeftPadding;
                    }

                    // RIGHT ALIGNMENTS
                    else if (cellStyle.Alignment == DataGridViewContentAlignment.TopRight ||
                        cellStyle.Alignment == DataGridViewContentAlignment.MiddleRight ||
                        cellStyle.Alignment == DataGridViewContentAlignment.BottomRight)
                    {
                        // The right edge of the text lines up with the right edge of the working
                        // area.
                        valuePoint.X = cellBounds.X + cellLeftPadding +
                            cellWorkingWidth - calculatedStringSize.Width;
                    }

                    // CENTER ALIGNMENTS
                    else
                    {
                        // Any alignment that is not left or right, including NotSet, centres the
                        // text.
                        valuePoint.X = cellBounds.X + cellLeftPadding +
                            (cellWorkingWidth - calculatedStringSize.Width) / 2;
                    }
                }
            }

            // The track covers the whole padded area. It is filled before the green part and the
            // text so that each later layer is drawn over it.
            Rectangle rectangle = new Rectangle(cellBounds.X + cellLeftPadding,
                cellBounds.Y + cellTopPadding,
                cellWorkingWidth,
                cellWorkingHeight);

            using (SolidBrush brush = new SolidBrush(Color.FromKnownColor(KnownColor.LightGray)))
            {
                g.FillRectangle(brush, rectangle);
            }

            if (percentageWidth > 0)
            {
                // The green part starts at the same left edge and height as the track, and only
                // its width changes with the value.
                Rectangle percentageRectangle = new Rectangle(cellBounds.X + cellLeftPadding,
                    cellBounds.Y + cellTopPadding,
                    percentageWidth,
                    cellWorkingHeight);

                using (SolidBrush percentageBrush = new SolidBrush(Color.FromKnownColor(KnownColor.LimeGreen)))
                {
                    g.FillRectangle(percentageBrush, percentageRectangle);
                }
            }

            // The text is drawn last so it stays readable above both fills. It uses the style's
            // fore colour.
            if (formattedValue != null && cellStyle != null)
            {
                using (SolidBrush brush = new SolidBrush(cellStyle.ForeColor))
                {
                    g.DrawString(formattedValue.ToString(), cellStyle.Font,
                        brush, valuePoint);
                }
            }
        }
    }
}
