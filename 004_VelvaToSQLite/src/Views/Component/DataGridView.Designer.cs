namespace VelvaTo.SQLite.Views.Component
{
    partial class DataGridView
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
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // DataGridView
            // 
            this.RowTemplate.Height = 24;
            this.UserSelectedColumns += this.DataGridView_UserChangedColumns;
            this.UserResetColumns += this.DataGridView_UserChangedColumns;
            this.DataSourceChanged += new System.EventHandler(this.DataGridView_DataSourceChanged);
            this.DataBindingComplete += new System.Windows.Forms.DataGridViewBindingCompleteEventHandler(this.DataGridView_DataBindingComplete);
            this.CellParsing += new System.Windows.Forms.DataGridViewCellParsingEventHandler(this.DataGridView_CellParsing);
            this.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.DataGridView_CellValidating);
            this.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.DataGridView_DataError);
            this.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.DataGridView_CellBeginEdit);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
