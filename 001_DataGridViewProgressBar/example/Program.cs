using System;
using System.Windows.Forms;
using DataGridViewProgressBar;

namespace DataGridViewProgressBarExample
{
    /// <summary>
    /// Shows a grid with a progress-bar column and a few rows.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();

            Form form = new Form();
            form.Text = "DataGridViewProgressBar example";
            form.Width = 420;
            form.Height = 260;

            DataGridView grid = new DataGridView();
            grid.Dock = DockStyle.Fill;
            grid.AllowUserToAddRows = false;
            grid.RowHeadersVisible = false;

            grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Task", Width = 150 });
            grid.Columns.Add(new DataGridViewProgressBarColumn { HeaderText = "Progress", Width = 200 });

            grid.Rows.Add("Download", 0);
            grid.Rows.Add("Unpack", 1);
            grid.Rows.Add("Copy", 35);
            grid.Rows.Add("Index", 50);
            grid.Rows.Add("Verify", 80);
            grid.Rows.Add("Finish", 100);

            form.Controls.Add(grid);
            Application.Run(form);
        }
    }
}
