namespace VelvaTo.SQLite.Views.UserControls
{
    partial class FileSelectionSettingsUserControl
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
            this.pTop = new System.Windows.Forms.Panel();
            this.pTopBody = new System.Windows.Forms.Panel();
            this.BSearch = new System.Windows.Forms.Button();
            this.TbFileID = new System.Windows.Forms.TextBox();
            this.pTopRight = new System.Windows.Forms.Panel();
            this.BAdd = new System.Windows.Forms.Button();
            this.pBody = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.pTop.SuspendLayout();
            this.pTopBody.SuspendLayout();
            this.pTopRight.SuspendLayout();
            this.pBody.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Location = new System.Drawing.Point(0, 0);
            this.dataGridView1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersWidth = 51;
            this.dataGridView1.RowTemplate.Height = 24;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.Size = new System.Drawing.Size(552, 226);
            this.dataGridView1.TabIndex = 0;
            this.dataGridView1.TabStop = false;
            this.dataGridView1.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellContentClick);
            // 
            // pTop
            // 
            this.pTop.Controls.Add(this.pTopBody);
            this.pTop.Controls.Add(this.pTopRight);
            this.pTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pTop.Location = new System.Drawing.Point(0, 0);
            this.pTop.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.pTop.Name = "pTop";
            this.pTop.Size = new System.Drawing.Size(552, 52);
            this.pTop.TabIndex = 67;
            // 
            // pTopBody
            // 
            this.pTopBody.Controls.Add(this.BSearch);
            this.pTopBody.Controls.Add(this.TbFileID);
            this.pTopBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pTopBody.Location = new System.Drawing.Point(0, 0);
            this.pTopBody.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.pTopBody.Name = "pTopBody";
            this.pTopBody.Size = new System.Drawing.Size(507, 52);
            this.pTopBody.TabIndex = 138;
            // 
            // BSearch
            // 
            this.BSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.BSearch.BackColor = System.Drawing.SystemColors.ControlLight;
            this.BSearch.FlatAppearance.BorderSize = 0;
            this.BSearch.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.BSearch.Image = global::VelvaTo.SQLite.Properties.Resources.Search_001_161;
            this.BSearch.Location = new System.Drawing.Point(461, 12);
            this.BSearch.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.BSearch.Name = "BSearch";
            this.BSearch.Size = new System.Drawing.Size(36, 25);
            this.BSearch.TabIndex = 1;
            this.BSearch.UseVisualStyleBackColor = false;
            this.BSearch.Click += new System.EventHandler(this.btSearch_Click);
            // 
            // TbFileID
            // 
            this.TbFileID.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.TbFileID.BackColor = System.Drawing.Color.Khaki;
            this.TbFileID.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.TbFileID.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.TbFileID.Location = new System.Drawing.Point(4, 12);
            this.TbFileID.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.TbFileID.Name = "TbFileID";
            this.TbFileID.Size = new System.Drawing.Size(448, 23);
            this.TbFileID.TabIndex = 0;
            this.TbFileID.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TbFileID_KeyDown);
            // 
            // pTopRight
            // 
            this.pTopRight.Controls.Add(this.BAdd);
            this.pTopRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.pTopRight.Location = new System.Drawing.Point(507, 0);
            this.pTopRight.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.pTopRight.Name = "pTopRight";
            this.pTopRight.Size = new System.Drawing.Size(45, 52);
            this.pTopRight.TabIndex = 137;
            // 
            // BAdd
            // 
            this.BAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.BAdd.BackColor = System.Drawing.SystemColors.ControlLight;
            this.BAdd.FlatAppearance.BorderSize = 0;
            this.BAdd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.BAdd.Image = global::VelvaTo.SQLite.Properties.Resources.Add1;
            this.BAdd.Location = new System.Drawing.Point(4, 12);
            this.BAdd.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.BAdd.Name = "BAdd";
            this.BAdd.Size = new System.Drawing.Size(36, 25);
            this.BAdd.TabIndex = 2;
            this.BAdd.UseVisualStyleBackColor = false;
            this.BAdd.Click += new System.EventHandler(this.BAdd_Click);
            // 
            // pBody
            // 
            this.pBody.Controls.Add(this.dataGridView1);
            this.pBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pBody.Location = new System.Drawing.Point(0, 52);
            this.pBody.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.pBody.Name = "pBody";
            this.pBody.Size = new System.Drawing.Size(552, 226);
            this.pBody.TabIndex = 68;
            // 
            // FileSelectionSettingsUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pBody);
            this.Controls.Add(this.pTop);
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Name = "FileSelectionSettingsUserControl";
            this.Size = new System.Drawing.Size(552, 278);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.pTop.ResumeLayout(false);
            this.pTopBody.ResumeLayout(false);
            this.pTopBody.PerformLayout();
            this.pTopRight.ResumeLayout(false);
            this.pBody.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.Panel pTop;
        private System.Windows.Forms.Button BSearch;
        private System.Windows.Forms.TextBox TbFileID;
        private System.Windows.Forms.Button BAdd;
        private System.Windows.Forms.Panel pBody;
        private System.Windows.Forms.Panel pTopRight;
        private System.Windows.Forms.Panel pTopBody;
    }
}
