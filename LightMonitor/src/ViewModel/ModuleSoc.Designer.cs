namespace LightMonitor.ViewModel
{
    partial class ModuleSoc
    {
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button buttonClearPartSOC;
        private System.Windows.Forms.Button buttonClearAllSOC;
        private System.Windows.Forms.Button buttonSetRSOC;
        private System.Windows.Forms.Button buttonSetASOC;
        private System.Windows.Forms.Button buttonSetQmax;
        private System.Windows.Forms.TextBox textBoxRSOC;
        private System.Windows.Forms.TextBox textBoxASOC;
        private System.Windows.Forms.TextBox textBoxQmax;
        private System.Windows.Forms.TextBox textBoxCycleNum;
        private System.Windows.Forms.Button buttonSetCycleNum;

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
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonClearPartSOC = new System.Windows.Forms.Button();
            this.buttonClearAllSOC = new System.Windows.Forms.Button();
            this.buttonSetRSOC = new System.Windows.Forms.Button();
            this.buttonSetASOC = new System.Windows.Forms.Button();
            this.buttonSetQmax = new System.Windows.Forms.Button();
            this.textBoxRSOC = new System.Windows.Forms.TextBox();
            this.textBoxASOC = new System.Windows.Forms.TextBox();
            this.textBoxQmax = new System.Windows.Forms.TextBox();
            this.textBoxCycleNum = new System.Windows.Forms.TextBox();
            this.buttonSetCycleNum = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // buttonClearPartSOC
            // 
            this.buttonClearPartSOC.AutoSize = true;
            this.buttonClearPartSOC.BackColor = System.Drawing.Color.Transparent;
            this.buttonClearPartSOC.FlatAppearance.BorderSize = 0;
            this.buttonClearPartSOC.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.buttonClearPartSOC.ForeColor = System.Drawing.Color.Black;
            this.buttonClearPartSOC.Location = new System.Drawing.Point(36, 105);
            this.buttonClearPartSOC.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.buttonClearPartSOC.Name = "buttonClearPartSOC";
            this.buttonClearPartSOC.Size = new System.Drawing.Size(114, 30);
            this.buttonClearPartSOC.TabIndex = 11;
            this.buttonClearPartSOC.Text = "ClearPartSOC";
            this.buttonClearPartSOC.UseVisualStyleBackColor = false;
            this.buttonClearPartSOC.Click += new System.EventHandler(this.buttonClearPartSOC_Click);
            // 
            // buttonClearAllSOC
            // 
            this.buttonClearAllSOC.AutoSize = true;
            this.buttonClearAllSOC.BackColor = System.Drawing.Color.Transparent;
            this.buttonClearAllSOC.FlatAppearance.BorderSize = 0;
            this.buttonClearAllSOC.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.buttonClearAllSOC.ForeColor = System.Drawing.Color.Black;
            this.buttonClearAllSOC.Location = new System.Drawing.Point(36, 44);
            this.buttonClearAllSOC.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.buttonClearAllSOC.Name = "buttonClearAllSOC";
            this.buttonClearAllSOC.Size = new System.Drawing.Size(114, 30);
            this.buttonClearAllSOC.TabIndex = 10;
            this.buttonClearAllSOC.Text = "ClearAllSOC";
            this.buttonClearAllSOC.UseVisualStyleBackColor = false;
            this.buttonClearAllSOC.Click += new System.EventHandler(this.buttonClearAllSOC_Click);
            // 
            // buttonSetRSOC
            // 
            this.buttonSetRSOC.AutoSize = true;
            this.buttonSetRSOC.BackColor = System.Drawing.Color.Transparent;
            this.buttonSetRSOC.FlatAppearance.BorderSize = 0;
            this.buttonSetRSOC.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.buttonSetRSOC.ForeColor = System.Drawing.Color.Black;
            this.buttonSetRSOC.Location = new System.Drawing.Point(195, 46);
            this.buttonSetRSOC.Name = "buttonSetRSOC";
            this.buttonSetRSOC.Size = new System.Drawing.Size(138, 30);
            this.buttonSetRSOC.TabIndex = 14;
            this.buttonSetRSOC.Text = "SetRSOC";
            this.buttonSetRSOC.UseVisualStyleBackColor = false;
            this.buttonSetRSOC.Click += new System.EventHandler(this.buttonSetRSOC_Click);
            // 
            // buttonSetASOC
            // 
            this.buttonSetASOC.AutoSize = true;
            this.buttonSetASOC.BackColor = System.Drawing.Color.Transparent;
            this.buttonSetASOC.FlatAppearance.BorderSize = 0;
            this.buttonSetASOC.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.buttonSetASOC.ForeColor = System.Drawing.Color.Black;
            this.buttonSetASOC.Location = new System.Drawing.Point(195, 107);
            this.buttonSetASOC.Name = "buttonSetASOC";
            this.buttonSetASOC.Size = new System.Drawing.Size(138, 30);
            this.buttonSetASOC.TabIndex = 15;
            this.buttonSetASOC.Text = "SetASOC";
            this.buttonSetASOC.UseVisualStyleBackColor = false;
            this.buttonSetASOC.Click += new System.EventHandler(this.buttonSetASOC_Click);
            // 
            // buttonSetQmax
            // 
            this.buttonSetQmax.AutoSize = true;
            this.buttonSetQmax.BackColor = System.Drawing.Color.Transparent;
            this.buttonSetQmax.FlatAppearance.BorderSize = 0;
            this.buttonSetQmax.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.buttonSetQmax.ForeColor = System.Drawing.Color.Black;
            this.buttonSetQmax.Location = new System.Drawing.Point(195, 168);
            this.buttonSetQmax.Name = "buttonSetQmax";
            this.buttonSetQmax.Size = new System.Drawing.Size(138, 30);
            this.buttonSetQmax.TabIndex = 16;
            this.buttonSetQmax.Text = "SetQmax";
            this.buttonSetQmax.UseVisualStyleBackColor = false;
            this.buttonSetQmax.Click += new System.EventHandler(this.buttonSetQmax_Click);
            // 
            // textBoxRSOC
            // 
            this.textBoxRSOC.BackColor = System.Drawing.Color.White;
            this.textBoxRSOC.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.textBoxRSOC.ForeColor = System.Drawing.Color.Black;
            this.textBoxRSOC.Location = new System.Drawing.Point(364, 48);
            this.textBoxRSOC.Multiline = true;
            this.textBoxRSOC.Name = "textBoxRSOC";
            this.textBoxRSOC.Size = new System.Drawing.Size(100, 28);
            this.textBoxRSOC.TabIndex = 17;
            this.textBoxRSOC.Text = "0";
            this.textBoxRSOC.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // textBoxASOC
            // 
            this.textBoxASOC.BackColor = System.Drawing.Color.White;
            this.textBoxASOC.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.textBoxASOC.ForeColor = System.Drawing.Color.Black;
            this.textBoxASOC.Location = new System.Drawing.Point(364, 109);
            this.textBoxASOC.Multiline = true;
            this.textBoxASOC.Name = "textBoxASOC";
            this.textBoxASOC.Size = new System.Drawing.Size(100, 28);
            this.textBoxASOC.TabIndex = 18;
            this.textBoxASOC.Text = "0";
            this.textBoxASOC.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // textBoxQmax
            // 
            this.textBoxQmax.BackColor = System.Drawing.Color.White;
            this.textBoxQmax.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.textBoxQmax.ForeColor = System.Drawing.Color.Black;
            this.textBoxQmax.Location = new System.Drawing.Point(364, 170);
            this.textBoxQmax.Multiline = true;
            this.textBoxQmax.Name = "textBoxQmax";
            this.textBoxQmax.Size = new System.Drawing.Size(100, 28);
            this.textBoxQmax.TabIndex = 19;
            this.textBoxQmax.Text = "0";
            this.textBoxQmax.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // textBoxCycleNum
            // 
            this.textBoxCycleNum.BackColor = System.Drawing.Color.White;
            this.textBoxCycleNum.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.textBoxCycleNum.ForeColor = System.Drawing.Color.Black;
            this.textBoxCycleNum.Location = new System.Drawing.Point(364, 226);
            this.textBoxCycleNum.Multiline = true;
            this.textBoxCycleNum.Name = "textBoxCycleNum";
            this.textBoxCycleNum.Size = new System.Drawing.Size(100, 28);
            this.textBoxCycleNum.TabIndex = 25;
            this.textBoxCycleNum.Text = "0";
            this.textBoxCycleNum.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // buttonSetCycleNum
            // 
            this.buttonSetCycleNum.AutoSize = true;
            this.buttonSetCycleNum.BackColor = System.Drawing.Color.Transparent;
            this.buttonSetCycleNum.FlatAppearance.BorderSize = 0;
            this.buttonSetCycleNum.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.buttonSetCycleNum.ForeColor = System.Drawing.Color.Black;
            this.buttonSetCycleNum.Location = new System.Drawing.Point(195, 224);
            this.buttonSetCycleNum.Name = "buttonSetCycleNum";
            this.buttonSetCycleNum.Size = new System.Drawing.Size(138, 30);
            this.buttonSetCycleNum.TabIndex = 22;
            this.buttonSetCycleNum.Text = "SetCycleNum";
            this.buttonSetCycleNum.UseVisualStyleBackColor = false;
            this.buttonSetCycleNum.Click += new System.EventHandler(this.buttonSetCycleNum_Click);
            // 
            // ModuleSoc
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.textBoxCycleNum);
            this.Controls.Add(this.buttonSetCycleNum);
            this.Controls.Add(this.textBoxQmax);
            this.Controls.Add(this.textBoxASOC);
            this.Controls.Add(this.textBoxRSOC);
            this.Controls.Add(this.buttonSetQmax);
            this.Controls.Add(this.buttonSetASOC);
            this.Controls.Add(this.buttonSetRSOC);
            this.Controls.Add(this.buttonClearPartSOC);
            this.Controls.Add(this.buttonClearAllSOC);
            this.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(122)))), ((int)(((byte)(224)))));
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "ModuleSoc";
            this.Size = new System.Drawing.Size(600, 315);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}
