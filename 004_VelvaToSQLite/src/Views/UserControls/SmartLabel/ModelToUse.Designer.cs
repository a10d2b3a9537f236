namespace VelvaTo.SQLite.Views.UserControls.SmartLabel
{
    partial class ModelToUse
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
            this.cbLayoutToUse = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // cbLayoutToUse
            // 
            this.cbLayoutToUse.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbLayoutToUse.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbLayoutToUse.FormattingEnabled = true;
            this.cbLayoutToUse.Location = new System.Drawing.Point(167, 8);
            this.cbLayoutToUse.Margin = new System.Windows.Forms.Padding(4);
            this.cbLayoutToUse.Name = "cbLayoutToUse";
            this.cbLayoutToUse.Size = new System.Drawing.Size(417, 24);
            this.cbLayoutToUse.TabIndex = 92;
            this.cbLayoutToUse.SelectionChangeCommitted += new System.EventHandler(this.cbLayoutToUse_SelectionChangeCommitted);
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(3, 12);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(157, 17);
            this.label7.TabIndex = 91;
            this.label7.Text = "Modelo a usar";
            // 
            // ModelToUse
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cbLayoutToUse);
            this.Controls.Add(this.label7);
            this.Name = "ModelToUse";
            this.Size = new System.Drawing.Size(645, 48);
            this.Load += new System.EventHandler(this.ModelToUse_Load);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.ComboBox cbLayoutToUse;
        private System.Windows.Forms.Label label7;
    }
}
