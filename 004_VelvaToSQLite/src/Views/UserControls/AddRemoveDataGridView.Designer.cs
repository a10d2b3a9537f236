namespace VelvaTo.SQLite.Views.UserControls
{
    partial class AddRemoveDataGridView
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
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.pAddRemoveCostSharing = new System.Windows.Forms.Panel();
            this.bRemove = new System.Windows.Forms.Button();
            this.bAdd = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.pAddRemoveCostSharing.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Location = new System.Drawing.Point(0, 0);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.Size = new System.Drawing.Size(494, 309);
            this.dataGridView1.TabIndex = 2;
            // 
            // pAddRemoveCostSharing
            // 
            this.pAddRemoveCostSharing.Controls.Add(this.bRemove);
            this.pAddRemoveCostSharing.Controls.Add(this.bAdd);
            this.pAddRemoveCostSharing.Dock = System.Windows.Forms.DockStyle.Right;
            this.pAddRemoveCostSharing.Location = new System.Drawing.Point(494, 0);
            this.pAddRemoveCostSharing.Name = "pAddRemoveCostSharing";
            this.pAddRemoveCostSharing.Size = new System.Drawing.Size(59, 309);
            this.pAddRemoveCostSharing.TabIndex = 1;
            // 
            // bRemove
            // 
            this.bRemove.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.bRemove.Location = new System.Drawing.Point(6, 41);
            this.bRemove.Name = "bRemove";
            this.bRemove.Size = new System.Drawing.Size(50, 23);
            this.bRemove.TabIndex = 1;
            this.bRemove.Text = "-";
            this.bRemove.UseVisualStyleBackColor = true;
            // 
            // bAdd
            // 
            this.bAdd.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.bAdd.Location = new System.Drawing.Point(6, 12);
            this.bAdd.Name = "bAdd";
            this.bAdd.Size = new System.Drawing.Size(50, 23);
            this.bAdd.TabIndex = 0;
            this.bAdd.Text = "+";
            this.bAdd.UseVisualStyleBackColor = true;
            // 
            // AddRemoveDataGridView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.pAddRemoveCostSharing);
            this.Name = "AddRemoveDataGridView";
            this.Size = new System.Drawing.Size(553, 309);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.pAddRemoveCostSharing.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel pAddRemoveCostSharing;
        private System.Windows.Forms.Button bRemove;
        private System.Windows.Forms.Button bAdd;
        public System.Windows.Forms.DataGridView dataGridView1;
    }
}
