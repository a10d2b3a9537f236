namespace VelvaTo.SQLite.Views.UserControls
{
    partial class UserControlLoader
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.tbStatus = new System.Windows.Forms.TextBox();
            this.pTop = new System.Windows.Forms.Panel();
            this.lStatus = new System.Windows.Forms.Label();
            this.pBody = new System.Windows.Forms.Panel();
            this.pTop.SuspendLayout();
            this.pBody.SuspendLayout();
            this.SuspendLayout();
            // 
            // tbStatus
            // 
            this.tbStatus.BackColor = System.Drawing.Color.White;
            this.tbStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbStatus.Location = new System.Drawing.Point(0, 0);
            this.tbStatus.Multiline = true;
            this.tbStatus.Name = "tbStatus";
            this.tbStatus.ReadOnly = true;
            this.tbStatus.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tbStatus.Size = new System.Drawing.Size(556, 65);
            this.tbStatus.TabIndex = 11;
            // 
            // pTop
            // 
            this.pTop.Controls.Add(this.lStatus);
            this.pTop.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pTop.Location = new System.Drawing.Point(0, 0);
            this.pTop.Name = "pTop";
            this.pTop.Size = new System.Drawing.Size(556, 65);
            this.pTop.TabIndex = 12;
            // 
            // lStatus
            // 
            this.lStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lStatus.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lStatus.Location = new System.Drawing.Point(0, 0);
            this.lStatus.Name = "lStatus";
            this.lStatus.Size = new System.Drawing.Size(445, 52);
            this.lStatus.TabIndex = 1;
            this.lStatus.Text = "A carregar";
            this.lStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lStatus.AutoSize = false;
            // 
            // pBody
            // 
            this.pBody.Controls.Add(this.tbStatus);
            this.pBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pBody.Location = new System.Drawing.Point(0, 0);
            this.pBody.Name = "pBody";
            this.pBody.Size = new System.Drawing.Size(556, 65);
            this.pBody.TabIndex = 13;
            // 
            // UserControlLoader
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pTop);
            this.Controls.Add(this.pBody);
            this.Name = "UserControlLoader";
            this.Size = new System.Drawing.Size(556, 65);
            this.Load += new System.EventHandler(this.UserControlLoader_Load);
            this.pTop.ResumeLayout(false);
            this.pBody.ResumeLayout(false);
            this.pBody.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TextBox tbStatus;
        private System.Windows.Forms.Panel pTop;
        private System.Windows.Forms.Label lStatus;
        private System.Windows.Forms.Panel pBody;
    }
}
