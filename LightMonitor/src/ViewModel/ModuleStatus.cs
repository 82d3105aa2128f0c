/*
 * Shows one MyLabelStatus per BmsInfo in a scrolling flow panel, and can move that panel into a
 * separate FormPop window. CreateControls builds the labels and keeps them in LabelStatuses in the
 * same order as TData, and RefreshData walks that list by index to push new values. A double-click
 * on the panel or on any label moves the panel into the pop-up, and closing the pop-up moves it
 * back.
 */
using LightMonitor.DataModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace LightMonitor.ViewModel
{
    /// <summary>
    /// BMS数据界面
    /// </summary>
    public class ModuleStatus : UserControl, IUserControl<BmsInfo>
    {
        /// <summary>
        /// True while the panel sits in the pop-up window, so a second pop-up is not opened.
        /// </summary>
        private bool _isExpand;
        private FlowLayoutPanel flowLayoutPanel1;
        private IContainer components = null;

        public readonly List<MyLabelStatus> LabelStatuses = new List<MyLabelStatus>();

        public ModuleStatus()
        {
            InitializeComponent();
        }

        public ModuleStatus(List<BmsInfo> bmsInfo)
        {
            InitializeComponent();
            CreateControls(bmsInfo);
        }
        public void CreateControls(List<BmsInfo> bmsInfo)
        {
            flowLayoutPanel1.Controls.Clear();
            // Old labels are removed and disposed before new ones are made, so repeated calls do
            // not pile up controls.
            LabelStatuses.ForEach(p => p.Dispose());
            LabelStatuses.Clear();
            TData = bmsInfo;
            foreach (var info in TData)
            {
                var labelStatus = new MyLabelStatus(info);

                labelStatus.DoubleClick += (sender, args) =>
                {
                    flowLayoutPanel1_DoubleClick(this, new EventArgs());

                };

                labelStatus.LabelDoubleClick += DoubleClickExpand;
                flowLayoutPanel1.Controls.Add(labelStatus);
                LabelStatuses.Add(labelStatus);
            }
        }
        public void RefreshData(List<BmsInfo> bmsInfo)
        {
            TData = bmsInfo;
            RefreshData();
        }
        public void RefreshData()
        {
            // Values are matched to labels by position, so TData may hold no more items than the
            // labels made by the last CreateControls call.
            for (var i = 0; i < TData.Count; i++)
            {
                LabelStatuses[i].RefreshData(TData[i].Value);
            }
        }

        protected void flowLayoutPanel1_DoubleClick(object sender, EventArgs e)
        {
            DoubleClickExpand();
        }

        private void DoubleClickExpand()
        {
            if (_isExpand) return;
            var form = new FormPop()
            {
                Height = Height,
                Width = Width,
                Text = "Balance"
            };
            // A control has only one parent, so adding the panel to the form below takes it out of
            // this control. This handler adds it back when the form closes.
            form.Closing += (sender, args) =>
            {
                Controls.Add(flowLayoutPanel1);
                _isExpand = false;
            };

            form.Controls.Add(flowLayoutPanel1);
            flowLayoutPanel1.Dock = DockStyle.Fill;
            form.Show();
            _isExpand = true;
        }

        public List<BmsInfo> TData { get; set; }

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
            flowLayoutPanel1 = new FlowLayoutPanel();
            SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            flowLayoutPanel1.AutoScroll = true;
            flowLayoutPanel1.BackColor = Color.Transparent;
            flowLayoutPanel1.BorderStyle = BorderStyle.FixedSingle;
            flowLayoutPanel1.Dock = DockStyle.Fill;
            flowLayoutPanel1.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, 134);
            flowLayoutPanel1.Location = new Point(0, 0);
            flowLayoutPanel1.Margin = new Padding(0);
            flowLayoutPanel1.Name = "flowLayoutPanel1";
            flowLayoutPanel1.Padding = new Padding(3);
            flowLayoutPanel1.Size = new Size(758, 425);
            flowLayoutPanel1.TabIndex = 0;
            flowLayoutPanel1.DoubleClick += flowLayoutPanel1_DoubleClick;
            // 
            // ModuleStatus
            // 
            AutoScaleDimensions = new SizeF(7F, 17F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.Transparent;
            Controls.Add(flowLayoutPanel1);
            Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, 134);
            Margin = new Padding(0);
            Name = "ModuleStatus";
            Size = new Size(758, 425);
            ResumeLayout(false);
        }
    }
}
