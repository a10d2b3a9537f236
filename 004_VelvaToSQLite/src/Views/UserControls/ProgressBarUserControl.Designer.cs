namespace VelvaTo.SQLite.Views.UserControls
{
    partial class ProgressBarUserControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tbStatus = new System.Windows.Forms.TextBox();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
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
            this.tbStatus.Margin = new System.Windows.Forms.Padding(4);
            this.tbStatus.Multiline = true;
            this.tbStatus.Name = "tbStatus";
            this.tbStatus.ReadOnly = true;
            this.tbStatus.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tbStatus.Size = new System.Drawing.Size(741, 80);
            this.tbStatus.TabIndex = 11;
            // 
            // progressBar1
            // 
            this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar1.Location = new System.Drawing.Point(4, 40);
            this.progressBar1.Margin = new System.Windows.Forms.Padding(4);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(733, 28);
            this.progressBar1.TabIndex = 13;
            // 
            // pTop
            // 
            this.pTop.Controls.Add(this.progressBar1);
            this.pTop.Controls.Add(this.lStatus);
            this.pTop.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pTop.Location = new System.Drawing.Point(0, 0);
            this.pTop.Margin = new System.Windows.Forms.Padding(4);
            this.pTop.Name = "pTop";
            this.pTop.Size = new System.Drawing.Size(741, 80);
            this.pTop.TabIndex = 12;
            // 
            // lStatus
            // 
            this.lStatus.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lStatus.Location = new System.Drawing.Point(4, 11);
            this.lStatus.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lStatus.Name = "lStatus";
            this.lStatus.Size = new System.Drawing.Size(733, 25);
            this.lStatus.TabIndex = 1;
            this.lStatus.Text = "Processo iniciado.";
            // 
            // pBody
            // 
            this.pBody.Controls.Add(this.tbStatus);
            this.pBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pBody.Location = new System.Drawing.Point(0, 0);
            this.pBody.Margin = new System.Windows.Forms.Padding(4);
            this.pBody.Name = "pBody";
            this.pBody.Size = new System.Drawing.Size(741, 80);
            this.pBody.TabIndex = 13;
            // 
            // ProgressBarUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pTop);
            this.Controls.Add(this.pBody);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "ProgressBarUserControl";
            this.Size = new System.Drawing.Size(741, 80);
            this.pTop.ResumeLayout(false);
            this.pBody.ResumeLayout(false);
            this.pBody.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TextBox tbStatus;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Panel pTop;
        private System.Windows.Forms.Label lStatus;
        private System.Windows.Forms.Panel pBody;
    }
}
