/*
 * A two-label status row built from one BmsInfo: the name is fixed at construction, and the value
 * is shown with the unit captured then and refreshed through RefreshData. A double-click on either
 * label raises LabelDoubleClick with no arguments.
 */
using LightMonitor.DataModel;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LightMonitor.ViewModel
{
    /// <summary>
    /// One reading in the status panel: its name on the left, value and unit on the right.
    /// </summary>
    public class MyLabelStatus : UserControl
    {
        private readonly string _unit;
        private Label labelName;
        internal Label labelValue;
        private IContainer components = null;

        /// <summary>Raised when either label is double-clicked.</summary>
        public event Action LabelDoubleClick;

        public MyLabelStatus(BmsInfo info)
        {
            InitializeComponent();
            _unit = info.Unit;
            labelName.Text = info.Name;
            // For value 3.65 and unit V this shows "3.65 V"; an empty unit leaves a trailing
            // space.
            labelValue.Text = info.Value + " " + _unit;
        }

        /// <summary>
        /// Sets the text only when it changes, so unchanged labels are not repainted.
        /// </summary>
        public void RefreshData(string value)
        {
            // Built the same way as in the constructor, so the comparison below matches an
            // unchanged reading.
            var text = value + " " + _unit;
            if (labelValue.Text != text) labelValue.Text = text;
        }

        private void label_DoubleClick(object sender, EventArgs e)
        {
            LabelDoubleClick?.Invoke();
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
            labelName = new Label();
            labelValue = new Label();
            SuspendLayout();
            // 
            // labelName
            // 
            labelName.Dock = DockStyle.Left;
            labelName.Location = new Point(0, 0);
            labelName.Name = "labelName";
            labelName.Size = new Size(130, 26);
            labelName.TabIndex = 0;
            labelName.TextAlign = ContentAlignment.MiddleLeft;
            labelName.DoubleClick += label_DoubleClick;
            // 
            // labelValue
            // 
            labelValue.Dock = DockStyle.Fill;
            labelValue.Location = new Point(130, 0);
            labelValue.Name = "labelValue";
            labelValue.Size = new Size(110, 26);
            labelValue.TabIndex = 1;
            labelValue.TextAlign = ContentAlignment.MiddleLeft;
            labelValue.DoubleClick += label_DoubleClick;
            // 
            // MyLabelStatus
            // 
            AutoScaleDimensions = new SizeF(7F, 17F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.Transparent;
            Controls.Add(labelValue);
            Controls.Add(labelName);
            Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, 134);
            Margin = new Padding(3);
            Name = "MyLabelStatus";
            Size = new Size(240, 26);
            ResumeLayout(false);
        }
    }
}
