/*
 * An empty form that opens centered on its parent and disposes only its components container.
 * Whoever shows it adds its content.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LightMonitor.ViewModel
{
    /// <summary>
    /// Plain window that ModuleStatus moves its panel into when expanded.
    /// </summary>
    public class FormPop : Form
    {
        private IContainer components = null;

        public FormPop()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets only the size, font scaling and start position; it adds no controls.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // FormPop
            // 
            AutoScaleDimensions = new SizeF(7F, 17F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(758, 425);
            Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, 134);
            Name = "FormPop";
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);
        }
    }
}
