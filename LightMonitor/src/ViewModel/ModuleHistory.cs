/*
 * A grid that lists history records read from the BMS. The Read button clears the rows, rebuilds
 * the columns from Data and runs the bound ReadHistory delegate on a pool thread. Records come
 * back through the static ParsedProtocol.HistoryEvent, which every instance subscribes to in its
 * constructor and leaves in Dispose. OnHistory turns each record into an object array and hands it
 * to the UI thread with BeginInvoke. On the record flagged ReadFinish it shows the outcome and
 * enables the button again.
 */
using LightMonitor.DataControl;
using LightMonitor.DataModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LightMonitor.ViewModel
{
    /// <summary>
    /// History record viewer: Read starts ReadHistory off the UI thread and each record from
    /// ParsedProtocol.HistoryEvent becomes one grid row.
    /// </summary>
    public class ModuleHistory : UserControl
    {
        internal DataGridView dataGridView1;
        internal Button buttonRead;
        internal Label labelStatus;
        private FlowLayoutPanel panelTop;
        private IContainer components = null;

        /// <summary>Debug groups; ReadHistory needs "BCUInfo" and "ProductInfo".</summary>
        public Dictionary<string, List<BmsInfo>> Dict { get; set; }

        /// <summary>Layout of one history record; also gives the column names.</summary>
        public List<BmsInfo> Data { get; set; }

        /// <summary>Bound by the main window to ParsedProtocol.ReadHistory.</summary>
        public DelegateUniversal<bool> ReadHistory;

        public ModuleHistory()
        {
            InitializeComponent();
            // The event is static, so it keeps this control alive and sends it records from any
            // read until Dispose removes the handler.
            ParsedProtocol.HistoryEvent += OnHistory;
        }

        private void buttonRead_Click(object sender, EventArgs e)
        {
            // Rows are always cleared, but with Data null the old columns stay, so new rows keep
            // the previous layout.
            dataGridView1.Rows.Clear();
            if (Data != null)
            {
                dataGridView1.Columns.Clear();
                foreach (var info in Data)
                {
                    var index = dataGridView1.Columns.Add(info.Name, info.Name);
                    dataGridView1.Columns[index].SortMode = DataGridViewColumnSortMode.NotSortable;
                }
            }
            // The button stays disabled until a record with ReadFinish set arrives.
            labelStatus.Text = "Reading...";
            buttonRead.Enabled = false;
            Task.Run(() => ReadHistory?.Invoke(this, true));
        }

        /// <summary>
        /// Runs on the reading thread. The Data list is refilled for every record, so its values
        /// are copied before marshalling to the UI thread.
        /// </summary>
        private void OnHistory(object sender, HistoryEventArgs e)
        {
            var values = e.Data?.Select(p => (object)p.Value).ToArray();
            // BeginInvoke needs a window handle, so records that arrive before the control has one
            // are dropped.
            if (!IsHandleCreated) return;
            try
            {
                BeginInvoke(new Action(() =>
                {
                    // Records may come from a read started by another instance before this grid
                    // has columns; those rows are skipped.
                    if (values != null && dataGridView1.ColumnCount > 0)
                        dataGridView1.Rows.Add(values);
                    if (e.ReadFinish)
                    {
                        labelStatus.Text = e.ReadFail ? "Read failed" : "Read finished";
                        buttonRead.Enabled = true;
                    }
                }));
            }
            catch (InvalidOperationException)
            {
                // The handle was destroyed after the check; the record is dropped.
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ParsedProtocol.HistoryEvent -= OnHistory;
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            dataGridView1 = new DataGridView();
            panelTop = new FlowLayoutPanel();
            buttonRead = new Button();
            labelStatus = new Label();
            ((ISupportInitialize)dataGridView1).BeginInit();
            panelTop.SuspendLayout();
            SuspendLayout();
            // 
            // dataGridView1
            // 
            dataGridView1.AllowUserToAddRows = false;
            dataGridView1.AllowUserToDeleteRows = false;
            dataGridView1.BackgroundColor = Color.White;
            dataGridView1.Dock = DockStyle.Fill;
            dataGridView1.Location = new Point(0, 36);
            dataGridView1.Name = "dataGridView1";
            dataGridView1.ReadOnly = true;
            dataGridView1.RowHeadersVisible = false;
            dataGridView1.RowTemplate.Height = 23;
            dataGridView1.Size = new Size(758, 389);
            dataGridView1.TabIndex = 1;
            // 
            // panelTop
            // 
            panelTop.Controls.Add(buttonRead);
            panelTop.Controls.Add(labelStatus);
            panelTop.Dock = DockStyle.Top;
            panelTop.Location = new Point(0, 0);
            panelTop.Name = "panelTop";
            panelTop.Size = new Size(758, 36);
            panelTop.TabIndex = 0;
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
            // labelStatus
            // 
            labelStatus.AutoSize = true;
            labelStatus.Margin = new Padding(6, 9, 3, 0);
            labelStatus.Name = "labelStatus";
            labelStatus.TabIndex = 1;
            labelStatus.Text = "";
            // 
            // ModuleHistory
            // 
            AutoScaleDimensions = new SizeF(7F, 17F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(dataGridView1);
            Controls.Add(panelTop);
            Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, 134);
            Margin = new Padding(0);
            Name = "ModuleHistory";
            Size = new Size(758, 425);
            ((ISupportInitialize)dataGridView1).EndInit();
            panelTop.ResumeLayout(false);
            panelTop.PerformLayout();
            ResumeLayout(false);
        }
    }
}
