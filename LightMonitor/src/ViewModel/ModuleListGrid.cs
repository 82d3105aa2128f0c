/*
 * Shows a list of BmsInfo lists as a read-only grid, one column per inner list and one row per
 * item position. CreateControls rebuilds the columns, rows and row headers from scratch.
 * RefreshData later rewrites only cell values, so it relies on the layout from the last
 * CreateControls call having the same shape as the new data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BmsUpgrade;
using LightMonitor.DataModel;
using MetroFramework.Controls;
using System.Data;

namespace LightMonitor.ViewModel
{
    public class ModuleListGrid : UserControl, ITableControl, IUserControl<List<BmsInfo>>
    {
        private MetroGrid dataGridView1;
        private IContainer components = null;

        public string TableName { get; set; }

        public List<List<BmsInfo>> TData { get; set; }
        public DataTable Dt { get; set; } = new DataTable();

        public ModuleListGrid()
        {
            InitializeComponent();
        }

        public ModuleListGrid(List<List<BmsInfo>> bmsInfos)
        {
            TData = bmsInfos;
            InitializeComponent();
            for (var i = 0; i < dataGridView1.Columns.Count; i++)
            {
                dataGridView1.Columns[i].SortMode = DataGridViewColumnSortMode.NotSortable;
                dataGridView1.Columns[i].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            }
            if (TData != null)
                CreateControls(TData);

        }

        /// <summary>
        /// Builds one column per inner list (BMU0, BMU1 and so on) and one row per item of the
        /// first list. For three lists of five items it gives columns BMU0 to BMU2 and five rows,
        /// and the cell at row 2, column 1 holds data[1][2].Value. data must hold at least one
        /// list, and each list at least as many items as the first.
        /// </summary>
        public void CreateControls(List<List<BmsInfo>> data)
        {
            dataGridView1.Columns.Clear();
            dataGridView1.Rows.Clear();
            for (var i = 0; i < data.Count; i++)
            {
                dataGridView1.Columns.Add(string.Format("BMU{0}", i), string.Format("BMU{0}", i));
            }
            for (var i = 0; i < data[0].Count; i++)
            {
                var index = this.dataGridView1.Rows.Add();
                for (var j = 0; j < data.Count; j++)
                {
                    dataGridView1.Rows[index].Cells[j].Value = data[j][i].Value;
                }
            }

            // Replaces the fixed header width set in InitializeComponent, so the row headers widen
            // to fit the names written below.
            dataGridView1.RowHeadersWidthSizeMode =
                DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
            dataGridView1.RowHeadersVisible = true;
            for (var i = 0; i < dataGridView1.Rows.Count; i++)
            {
                // Row names come only from the first list, so items at the same position in the
                // other lists are shown under that name.
                dataGridView1.Rows[i].HeaderCell.Value = data[0][i].Name;
            }
            for (var i = 0; i < dataGridView1.Columns.Count; i++)
            {
                dataGridView1.Columns[i].SortMode = DataGridViewColumnSortMode.NotSortable;
                dataGridView1.Columns[i].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            }
        }
        public void RefreshData(List<List<BmsInfo>> data)
        {
            TData = data;
            RefreshData();
        }
        public void RefreshData()
        {
            try
            {
                for (var i = 0; i < TData[0].Count; i++)
                {
                    for (var j = 0; j < TData.Count; j++)
                    {
                        // A cell is written only when its text differs, so unchanged cells are
                        // left alone. An empty cell or a shape mismatch throws, which ends this
                        // pass early and leaves the remaining cells as they were.
                        if (dataGridView1.Rows[i].Cells[j].Value.ToString() != TData[j][i].Value)
                            dataGridView1.Rows[i].Cells[j].Value = TData[j][i].Value;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("RefreshData", ex);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var columnHeaderStyle = new DataGridViewCellStyle();
            var cellStyle = new DataGridViewCellStyle();
            var rowHeaderStyle = new DataGridViewCellStyle();
            dataGridView1 = new MetroGrid();
            ((ISupportInitialize)dataGridView1).BeginInit();
            SuspendLayout();
            // 
            // dataGridView1
            // 
            dataGridView1.AllowUserToAddRows = false;
            dataGridView1.AllowUserToDeleteRows = false;
            dataGridView1.AllowUserToResizeColumns = false;
            dataGridView1.AllowUserToResizeRows = false;
            dataGridView1.BackgroundColor = Color.FromArgb(206, 230, 255);
            dataGridView1.BorderStyle = BorderStyle.None;
            dataGridView1.CellBorderStyle = DataGridViewCellBorderStyle.None;
            dataGridView1.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            columnHeaderStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            columnHeaderStyle.BackColor = Color.FromArgb(0, 174, 219);
            columnHeaderStyle.Font = new Font("微软雅黑", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            columnHeaderStyle.ForeColor = Color.White;
            columnHeaderStyle.SelectionBackColor = Color.FromArgb(0, 198, 247);
            columnHeaderStyle.SelectionForeColor = Color.FromArgb(17, 17, 17);
            columnHeaderStyle.WrapMode = DataGridViewTriState.True;
            dataGridView1.ColumnHeadersDefaultCellStyle = columnHeaderStyle;
            dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            cellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            cellStyle.BackColor = Color.FromArgb(206, 230, 255);
            cellStyle.Font = new Font("微软雅黑", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            cellStyle.ForeColor = Color.FromArgb(64, 64, 64);
            cellStyle.SelectionBackColor = Color.FromArgb(0, 120, 215);
            cellStyle.SelectionForeColor = Color.White;
            cellStyle.WrapMode = DataGridViewTriState.False;
            dataGridView1.DefaultCellStyle = cellStyle;
            dataGridView1.Dock = DockStyle.Fill;
            dataGridView1.EnableHeadersVisualStyles = false;
            dataGridView1.Font = new Font("Segoe UI", 11F, FontStyle.Regular, GraphicsUnit.Pixel);
            dataGridView1.GridColor = Color.FromArgb(255, 255, 255);
            dataGridView1.Location = new Point(0, 0);
            dataGridView1.Name = "dataGridView1";
            dataGridView1.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            rowHeaderStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            rowHeaderStyle.BackColor = Color.FromArgb(206, 230, 255);
            rowHeaderStyle.Font = new Font("微软雅黑", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            rowHeaderStyle.ForeColor = Color.Black;
            rowHeaderStyle.SelectionBackColor = Color.FromArgb(0, 120, 215);
            rowHeaderStyle.SelectionForeColor = Color.White;
            rowHeaderStyle.WrapMode = DataGridViewTriState.True;
            dataGridView1.RowHeadersDefaultCellStyle = rowHeaderStyle;
            dataGridView1.RowHeadersWidth = 120;
            dataGridView1.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dataGridView1.RowTemplate.Height = 23;
            dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dataGridView1.Size = new Size(758, 425);
            dataGridView1.TabIndex = 0;
            // 
            // ModuleListGrid
            // 
            AutoScaleDimensions = new SizeF(6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.Transparent;
            Controls.Add(dataGridView1);
            DoubleBuffered = true;
            Margin = new Padding(0);
            Name = "ModuleListGrid";
            Size = new Size(758, 425);
            ((ISupportInitialize)dataGridView1).EndInit();
            ResumeLayout(false);
        }
    }
}
