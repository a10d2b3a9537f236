namespace VelvaTo.SQLite.Views.Component
{
    partial class ComboBox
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
            this.SuspendLayout();
            // 
            // ComboBox
            // 
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ComboBox_KeyDown);
            this.ResumeLayout(false);
        }
    }
}
