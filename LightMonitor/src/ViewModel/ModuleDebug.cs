/*
 * Edits one list of BmsInfo entries in a Name, Value and Unit grid, matching rows to entries by
 * index. Read raises DebugReadMessage so a handler can fill the values, then copies them into the
 * grid. Write copies the grid back into Data and raises DebugSendMessage. Rows are built only in
 * the constructor, so a Data set later should keep the same order and count.
 */
using LightMonitor.DataModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LightMonitor.ViewModel
{
    /// <summary>
    /// One debug parameter group: a Name/Value/Unit grid with Read and Write buttons.
    /// </summary>
    public class ModuleDebug : UserControl
    {
        internal DataGridView dataGridView1;
        internal Button buttonRead;
        internal Button buttonWrite;
        private DataGridViewTextBoxColumn columnName;
        private DataGridViewTextBoxColumn columnValue;
        private DataGridViewTextBoxColumn columnUnit;
        private FlowLayoutPanel panelBottom;
        private IContainer components = null;

        public List<BmsInfo> Data { get; set; }

        /// <summary>Raised by Read; the handler fills each entry's Value.</summary>
        public event DebugReadMessage DebugReadMessage;

        /// <summary>Raised by Write after the grid values are copied into Data.</summary>
        public event DebugSendMessage DebugSendMessage;

        public ModuleDebug(List<BmsInfo> data)
        {
            InitializeComponent();
            Data = data;
            CreateRows();
        }

        /// <summary>
        /// One row per entry; the Value cell is locked for read-only entries.
        /// </summary>
        private void CreateRows()
        {
            dataGridView1.Rows.Clear();
            // Null Data leaves the grid empty, though Read still raises its event with null.
            if (Data == null) return;
            foreach (var info in Data)
            {
                var index = dataGridView1.Rows.Add(info.Name, info.Value, info.Unit);
                // A locked cell only blocks editing. Write still copies that cell's text back into
                // Data.
                if (info.ReadOnly) dataGridView1.Rows[index].Cells[1].ReadOnly = true;
            }
        }

        /// <summary>
        /// Shows every entry's current Value; rows and entries are matched by position.
        /// </summary>
        public void RefreshData()
        {
            if (Data == null) return;
            // The loop stops at the shorter of Data and the rows, so entries added after
            // construction are never shown.
            for (var i = 0; i < Data.Count && i < dataGridView1.Rows.Count; i++)
            {
                var cell = dataGridView1.Rows[i].Cells[1];
                // The comparison is done as text, and only cells whose text differs are
                // reassigned.
                if (cell.Value?.ToString() != Data[i].Value) cell.Value = Data[i].Value;
            }
        }

        private void buttonRead_Click(object sender, EventArgs e)
        {
            DebugReadMessage?.Invoke(this, Data);
            RefreshData();
        }

        private void buttonWrite_Click(object sender, EventArgs e)
        {
            if (Data == null) return;
            // Commits a cell still being edited so its text is copied too.
            dataGridView1.EndEdit();
            for (var i = 0; i < Data.Count && i < dataGridView1.Rows.Count; i++)
            {
                // An empty cell becomes an empty string in Value, never null.
                Data[i].Value = dataGridView1.Rows[i].Cells[1].Value?.ToString() ?? "";
            }
            DebugSendMessage?.Invoke(this, Data);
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
            dataGridView1 = new DataGridView();
            columnName = new DataGridViewTextBoxColumn();
            columnValue = new DataGridViewTextBoxColumn();
            columnUnit = new DataGridViewTextBoxColumn();
            panelBottom = new FlowLayoutPanel();
            buttonRead = new Button();
            buttonWrite = new Button();
            ((ISupportInitialize)dataGridView1).BeginInit();
            panelBottom.SuspendLayout();
            SuspendLayout();
            // 
            // columns
            // 
            columnName.HeaderText = "Name";
            columnName.Name = "Name";
            columnName.ReadOnly = true;
            columnName.SortMode = DataGridViewColumnSortMode.NotSortable;
            columnName.Width = 200;
            columnValue.HeaderText = "Value";
            columnValue.Name = "Value";
            columnValue.SortMode = DataGridViewColumnSortMode.NotSortable;
            columnValue.Width = 150;
            columnUnit.HeaderText = "Unit";
            columnUnit.Name = "Unit";
            columnUnit.ReadOnly = true;
            columnUnit.SortMode = DataGridViewColumnSortMode.NotSortable;
            columnUnit.Width = 80;
            // 
            // dataGridView1
            // 
            dataGridView1.AllowUserToAddRows = false;
            dataGridView1.AllowUserToDeleteRows = false;
            dataGridView1.BackgroundColor = Color.White;
            dataGridView1.Columns.AddRange(columnName, columnValue, columnUnit);
            dataGridView1.Dock = DockStyle.Fill;
            dataGridView1.Location = new Point(0, 0);
            dataGridView1.Name = "dataGridView1";
            dataGridView1.RowHeadersVisible = false;
            dataGridView1.RowTemplate.Height = 23;
            dataGridView1.Size = new Size(758, 389);
            dataGridView1.TabIndex = 0;
            // 
            // panelBottom
            // 
            panelBottom.Controls.Add(buttonRead);
            panelBottom.Controls.Add(buttonWrite);
            panelBottom.Dock = DockStyle.Bottom;
            panelBottom.Location = new Point(0, 389);
            panelBottom.Name = "panelBottom";
            panelBottom.Size = new Size(758, 36);
            panelBottom.TabIndex = 1;
            // 
            // buttonRead
            // 
            buttonRead.Name = "buttonRead";
            buttonRead.Size = new Size(80, 28);
            buttonRead.TabIndex = 0;
            buttonRead.Text = "Read";
            buttonRead.UseVisualStyleBackColor = true;
            buttonRead.Click += buttonRead_Click;
            // 
            // buttonWrite
            // 
            buttonWrite.Name = "buttonWrite";
            buttonWrite.Size = new Size(80, 28);
            buttonWrite.TabIndex = 1;
            buttonWrite.Text = "Write";
            buttonWrite.UseVisualStyleBackColor = true;
            buttonWrite.Click += buttonWrite_Click;
            // 
            // ModuleDebug
            // 
            AutoScaleDimensions = new SizeF(7F, 17F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(dataGridView1);
            Controls.Add(panelBottom);
            Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, 134);
            Margin = new Padding(0);
            Name = "ModuleDebug";
            Size = new Size(758, 425);
            ((ISupportInitialize)dataGridView1).EndInit();
            panelBottom.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
