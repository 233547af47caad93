using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace DataGridViewProgressBar.Tests
{
    public class DataGridViewProgressBarCellTests
    {
        /// <summary>
        /// The column is 88 pixels wide, so the padded working width is 80: the green part is
        /// value * 80 / 100 pixels wide, and a value of 1 rounds down to 0 and shows a 1-pixel
        /// sliver instead.
        /// </summary>
        [Theory]
        [InlineData(0, 0, " %")]
        [InlineData(1, 1, "1 %")]
        [InlineData(50, 40, "50 %")]
        [InlineData(100, 80, "100 %")]
        public void PaintsGreenPartOverGreyTrackWithText(int value, int greenWidth, string text)
        {
            // The column's default padding on every side.
            const int padding = 4;
            const int workingWidth = 80;

            using (Form form = new Form())
            using (DataGridView grid = new DataGridView())
            {
                form.ClientSize = new Size(200, 100);
                grid.Dock = DockStyle.Fill;
                grid.AllowUserToAddRows = false;
                grid.RowHeadersVisible = false;
                grid.RowTemplate.Height = 40;
                grid.Columns.Add(new DataGridViewProgressBarColumn { Width = workingWidth + 2 * padding });
                form.Controls.Add(grid);
                // The array keeps Add(int) from reading the value as a count of rows.
                grid.Rows.Add(new object[] { value });
                form.Show();

                DataGridViewCell cell = grid.Rows[0].Cells[0];
                Assert.Equal(text, cell.FormattedValue);

                Rectangle bounds = grid.GetCellDisplayRectangle(0, 0, false);
                int left = bounds.X + padding;
                int top = bounds.Y + padding;
                int bottom = bounds.Bottom - padding;

                using (Bitmap bitmap = new Bitmap(grid.Width, grid.Height))
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    grid.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));

                    // The top row of the bar lies above the vertically centred text.
                    int green = 0;
                    int grey = 0;
                    for (int x = left - 1; x <= left + workingWidth; x++)
                    {
                        int argb = bitmap.GetPixel(x, top).ToArgb();
                        green += argb == Color.LimeGreen.ToArgb() ? 1 : 0;
                        grey += argb == Color.LightGray.ToArgb() ? 1 : 0;
                    }

                    Assert.Equal(greenWidth, green);
                    Assert.Equal(workingWidth - greenWidth, grey);

                    // The text is drawn from the left edge of the bar and ends within its own
                    // measured width, which an extra percent sign would overrun.
                    float textWidth = g.MeasureString(text, cell.InheritedStyle.Font).Width;
                    int rightmostDark = -1;
                    for (int y = top; y < bottom; y++)
                    {
                        for (int x = left; x < left + workingWidth; x++)
                        {
                            Color c = bitmap.GetPixel(x, y);
                            if (c.R < 100 && c.G < 100 && c.B < 100 && x > rightmostDark)
                            {
                                rightmostDark = x;
                            }
                        }
                    }

                    Assert.InRange(rightmostDark, left, left + textWidth);
                }
            }
        }

        /// <summary>
        /// A bound table's null paints as an empty bar, and a number of another type as its value.
        /// </summary>
        [Fact]
        public void PaintsDatabaseNullAsEmptyAndOtherNumberTypesByValue()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Progress", typeof(long));
            table.Rows.Add(DBNull.Value);
            table.Rows.Add(50L);

            using (Form form = new Form())
            using (DataGridView grid = new DataGridView())
            {
                form.ClientSize = new Size(200, 150);
                grid.Dock = DockStyle.Fill;
                grid.AllowUserToAddRows = false;
                grid.AutoGenerateColumns = false;
                grid.Columns.Add(new DataGridViewProgressBarColumn { Width = 88, DataPropertyName = "Progress" });
                grid.DataSource = table;
                form.Controls.Add(grid);
                form.Show();

                using (Bitmap bitmap = new Bitmap(grid.Width, grid.Height))
                {
                    grid.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));

                    for (int row = 0; row < 2; row++)
                    {
                        Rectangle bounds = grid.GetCellDisplayRectangle(0, row, false);
                        int green = 0;
                        for (int x = bounds.X; x < bounds.Right; x++)
                        {
                            green += bitmap.GetPixel(x, bounds.Y + 4).ToArgb() == Color.LimeGreen.ToArgb() ? 1 : 0;
                        }
                        Assert.Equal(row * 40, green);
                    }
                }
            }
        }
    }
}
