namespace LightMonitor.ViewModel
{
    partial class ModuleCustom
    {
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TextBox textBoxQmax;
        private System.Windows.Forms.Button buttonSetQmax;
        private System.Windows.Forms.TextBox textBoxCycleNum;
        private System.Windows.Forms.Button buttonSetCycleCount;
        private System.Windows.Forms.TextBox textBoxBarcode;
        private System.Windows.Forms.Button buttonBarcode;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码
        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.textBoxQmax = new System.Windows.Forms.TextBox();
            this.buttonSetQmax = new System.Windows.Forms.Button();
            this.textBoxCycleNum = new System.Windows.Forms.TextBox();
            this.buttonSetCycleCount = new System.Windows.Forms.Button();
            this.textBoxBarcode = new System.Windows.Forms.TextBox();
            this.buttonBarcode = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // textBoxQmax
            // 
            this.textBoxQmax.BackColor = System.Drawing.Color.White;
            this.textBoxQmax.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.textBoxQmax.ForeColor = System.Drawing.Color.Black;
            this.textBoxQmax.Location = new System.Drawing.Point(97, 310);
            this.textBoxQmax.Margin = new System.Windows.Forms.Padding(4);
            this.textBoxQmax.Multiline = true;
            this.textBoxQmax.Name = "textBoxQmax";
            this.textBoxQmax.Size = new System.Drawing.Size(99, 27);
            this.textBoxQmax.TabIndex = 21;
            this.textBoxQmax.Text = "0";
            this.textBoxQmax.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.textBoxQmax.Visible = false;
            // 
            // buttonSetQmax
            // 
            this.buttonSetQmax.AutoSize = true;
            this.buttonSetQmax.BackColor = System.Drawing.Color.Transparent;
            this.buttonSetQmax.FlatAppearance.BorderSize = 0;
            this.buttonSetQmax.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.buttonSetQmax.ForeColor = System.Drawing.Color.Black;
            this.buttonSetQmax.Location = new System.Drawing.Point(204, 310);
            this.buttonSetQmax.Margin = new System.Windows.Forms.Padding(4);
            this.buttonSetQmax.Name = "buttonSetQmax";
            this.buttonSetQmax.Size = new System.Drawing.Size(104, 27);
            this.buttonSetQmax.TabIndex = 20;
            this.buttonSetQmax.Text = "Set Capacity";
            this.buttonSetQmax.UseVisualStyleBackColor = false;
            this.buttonSetQmax.Visible = false;
            this.buttonSetQmax.Click += new System.EventHandler(this.buttonSetQmax_Click);
            // 
            // textBoxCycleNum
            // 
            this.textBoxCycleNum.BackColor = System.Drawing.Color.White;
            this.textBoxCycleNum.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.textBoxCycleNum.ForeColor = System.Drawing.Color.Black;
            this.textBoxCycleNum.Location = new System.Drawing.Point(82, 119);
            this.textBoxCycleNum.Margin = new System.Windows.Forms.Padding(4);
            this.textBoxCycleNum.Multiline = true;
            this.textBoxCycleNum.Name = "textBoxCycleNum";
            this.textBoxCycleNum.Size = new System.Drawing.Size(398, 27);
            this.textBoxCycleNum.TabIndex = 27;
            this.textBoxCycleNum.Text = "0";
            this.textBoxCycleNum.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // buttonSetCycleCount
            // 
            this.buttonSetCycleCount.AutoSize = true;
            this.buttonSetCycleCount.BackColor = System.Drawing.Color.Transparent;
            this.buttonSetCycleCount.FlatAppearance.BorderSize = 0;
            this.buttonSetCycleCount.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.buttonSetCycleCount.ForeColor = System.Drawing.Color.Black;
            this.buttonSetCycleCount.Location = new System.Drawing.Point(509, 119);
            this.buttonSetCycleCount.Margin = new System.Windows.Forms.Padding(4);
            this.buttonSetCycleCount.Name = "buttonSetCycleCount";
            this.buttonSetCycleCount.Size = new System.Drawing.Size(108, 27);
            this.buttonSetCycleCount.TabIndex = 26;
            this.buttonSetCycleCount.Text = "Set Cycle Count";
            this.buttonSetCycleCount.UseVisualStyleBackColor = false;
            this.buttonSetCycleCount.Click += new System.EventHandler(this.buttonSetCycleNum_Click);
            // 
            // textBoxBarcode
            // 
            this.textBoxBarcode.BackColor = System.Drawing.Color.White;
            this.textBoxBarcode.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.textBoxBarcode.ForeColor = System.Drawing.Color.Black;
            this.textBoxBarcode.Location = new System.Drawing.Point(82, 61);
            this.textBoxBarcode.Margin = new System.Windows.Forms.Padding(4);
            this.textBoxBarcode.Multiline = true;
            this.textBoxBarcode.Name = "textBoxBarcode";
            this.textBoxBarcode.Size = new System.Drawing.Size(398, 27);
            this.textBoxBarcode.TabIndex = 29;
            this.textBoxBarcode.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // buttonBarcode
            // 
            this.buttonBarcode.AutoSize = true;
            this.buttonBarcode.BackColor = System.Drawing.Color.Transparent;
            this.buttonBarcode.FlatAppearance.BorderSize = 0;
            this.buttonBarcode.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.buttonBarcode.ForeColor = System.Drawing.Color.Black;
            this.buttonBarcode.Location = new System.Drawing.Point(509, 61);
            this.buttonBarcode.Margin = new System.Windows.Forms.Padding(4);
            this.buttonBarcode.Name = "buttonBarcode";
            this.buttonBarcode.Size = new System.Drawing.Size(108, 27);
            this.buttonBarcode.TabIndex = 28;
            this.buttonBarcode.Text = "SetBarcode";
            this.buttonBarcode.UseVisualStyleBackColor = false;
            this.buttonBarcode.Click += new System.EventHandler(this.buttonBarcode_Click);
            // 
            // ModuleCustom
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.textBoxBarcode);
            this.Controls.Add(this.buttonBarcode);
            this.Controls.Add(this.textBoxCycleNum);
            this.Controls.Add(this.buttonSetCycleCount);
            this.Controls.Add(this.textBoxQmax);
            this.Controls.Add(this.buttonSetQmax);
            this.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "ModuleCustom";
            this.Size = new System.Drawing.Size(727, 492);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
