namespace VelvaTo.SQLite.Views
{
    partial class FormQueryBuilder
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
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle resultHeaderStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormQueryBuilder));
            System.Windows.Forms.DataGridViewCellStyle resultCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle resultRowHeaderStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle mappingHeaderStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle mappingCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle mappingRowHeaderStyle = new System.Windows.Forms.DataGridViewCellStyle();
            this.PTop = new System.Windows.Forms.Panel();
            this.TbSQL = new System.Windows.Forms.TextBox();
            this.PTopBottom = new System.Windows.Forms.Panel();
            this.LMessage = new System.Windows.Forms.Label();
            this.BTest = new System.Windows.Forms.Button();
            this.PBottom = new System.Windows.Forms.Panel();
            this.BCancel = new System.Windows.Forms.Button();
            this.BSave = new System.Windows.Forms.Button();
            this.PBody = new System.Windows.Forms.Panel();
            this.GbResult = new System.Windows.Forms.GroupBox();
            this.GbMappingFields = new System.Windows.Forms.GroupBox();
            this.BDefaultQuery = new System.Windows.Forms.Button();
            this.DgvResult = new VelvaTo.SQLite.Views.Component.DataGridView(this.components);
            this.DgvMappingFields = new VelvaTo.SQLite.Views.Component.DataGridView(this.components);
            this.PTop.SuspendLayout();
            this.PTopBottom.SuspendLayout();
            this.PBottom.SuspendLayout();
            this.PBody.SuspendLayout();
            this.GbResult.SuspendLayout();
            this.GbMappingFields.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DgvResult)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DgvMappingFields)).BeginInit();
            this.SuspendLayout();
            // 
            // PTop
            // 
            this.PTop.Controls.Add(this.TbSQL);
            this.PTop.Controls.Add(this.PTopBottom);
            this.PTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.PTop.Location = new System.Drawing.Point(0, 0);
            this.PTop.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.PTop.Name = "PTop";
            this.PTop.Size = new System.Drawing.Size(1195, 441);
            this.PTop.TabIndex = 114;
            // 
            // TbSQL
            // 
            this.TbSQL.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.TbSQL.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TbSQL.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.TbSQL.Location = new System.Drawing.Point(0, 0);
            this.TbSQL.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.TbSQL.Multiline = true;
            this.TbSQL.Name = "TbSQL";
            this.TbSQL.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.TbSQL.Size = new System.Drawing.Size(1195, 379);
            this.TbSQL.TabIndex = 120;
            // 
            // PTopBottom
            // 
            this.PTopBottom.Controls.Add(this.BDefaultQuery);
            this.PTopBottom.Controls.Add(this.LMessage);
            this.PTopBottom.Controls.Add(this.BTest);
            this.PTopBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.PTopBottom.Location = new System.Drawing.Point(0, 379);
            this.PTopBottom.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.PTopBottom.Name = "PTopBottom";
            this.PTopBottom.Size = new System.Drawing.Size(1195, 62);
            this.PTopBottom.TabIndex = 115;
            // 
            // LMessage
            // 
            this.LMessage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.LMessage.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LMessage.Location = new System.Drawing.Point(16, 17);
            this.LMessage.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.LMessage.Name = "LMessage";
            this.LMessage.Size = new System.Drawing.Size(821, 25);
            this.LMessage.TabIndex = 138;
            this.LMessage.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // BTest
            // 
            this.BTest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.BTest.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BTest.Location = new System.Drawing.Point(1015, 12);
            this.BTest.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.BTest.Name = "BTest";
            this.BTest.Size = new System.Drawing.Size(164, 37);
            this.BTest.TabIndex = 130;
            this.BTest.Text = "&Testar";
            this.BTest.UseVisualStyleBackColor = true;
            this.BTest.Click += new System.EventHandler(this.BTest_Click);
            // 
            // PBottom
            // 
            this.PBottom.BackColor = System.Drawing.SystemColors.Control;
            this.PBottom.Controls.Add(this.BCancel);
            this.PBottom.Controls.Add(this.BSave);
            this.PBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.PBottom.Location = new System.Drawing.Point(0, 704);
            this.PBottom.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.PBottom.Name = "PBottom";
            this.PBottom.Size = new System.Drawing.Size(1195, 52);
            this.PBottom.TabIndex = 116;
            // 
            // BCancel
            // 
            this.BCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.BCancel.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BCancel.Location = new System.Drawing.Point(845, 4);
            this.BCancel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.BCancel.Name = "BCancel";
            this.BCancel.Size = new System.Drawing.Size(163, 38);
            this.BCancel.TabIndex = 135;
            this.BCancel.Text = "&Cancelar";
            this.BCancel.UseVisualStyleBackColor = true;
            this.BCancel.Click += new System.EventHandler(this.BCancel_Click);
            // 
            // BSave
            // 
            this.BSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.BSave.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(41)))), ((int)(((byte)(85)))), ((int)(((byte)(172)))));
            this.BSave.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.BSave.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BSave.ForeColor = System.Drawing.Color.White;
            this.BSave.Location = new System.Drawing.Point(1016, 4);
            this.BSave.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.BSave.Name = "BSave";
            this.BSave.Size = new System.Drawing.Size(163, 38);
            this.BSave.TabIndex = 134;
            this.BSave.Text = "&Aplicar";
            this.BSave.UseVisualStyleBackColor = false;
            this.BSave.Click += new System.EventHandler(this.BSave_Click);
            // 
            // PBody
            // 
            this.PBody.Controls.Add(this.GbResult);
            this.PBody.Controls.Add(this.GbMappingFields);
            this.PBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PBody.Location = new System.Drawing.Point(0, 441);
            this.PBody.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.PBody.Name = "PBody";
            this.PBody.Size = new System.Drawing.Size(1195, 263);
            this.PBody.TabIndex = 117;
            // 
            // GbResult
            // 
            this.GbResult.Controls.Add(this.DgvResult);
            this.GbResult.Dock = System.Windows.Forms.DockStyle.Fill;
            this.GbResult.Location = new System.Drawing.Point(367, 0);
            this.GbResult.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.GbResult.Name = "GbResult";
            this.GbResult.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.GbResult.Size = new System.Drawing.Size(828, 263);
            this.GbResult.TabIndex = 136;
            this.GbResult.TabStop = false;
            this.GbResult.Text = "Resultado";
            // 
            // GbMappingFields
            // 
            this.GbMappingFields.Controls.Add(this.DgvMappingFields);
            this.GbMappingFields.Dock = System.Windows.Forms.DockStyle.Left;
            this.GbMappingFields.Location = new System.Drawing.Point(0, 0);
            this.GbMappingFields.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.GbMappingFields.Name = "GbMappingFields";
            this.GbMappingFields.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.GbMappingFields.Size = new System.Drawing.Size(367, 263);
            this.GbMappingFields.TabIndex = 135;
            this.GbMappingFields.TabStop = false;
            this.GbMappingFields.Text = "Mapeamento de Campos";
            // 
            // BDefaultQuery
            // 
            this.BDefaultQuery.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.BDefaultQuery.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BDefaultQuery.Location = new System.Drawing.Point(845, 12);
            this.BDefaultQuery.Margin = new System.Windows.Forms.Padding(4);
            this.BDefaultQuery.Name = "BDefaultQuery";
            this.BDefaultQuery.Size = new System.Drawing.Size(163, 37);
            this.BDefaultQuery.TabIndex = 139;
            this.BDefaultQuery.Text = "&Restaurar Query";
            this.BDefaultQuery.UseVisualStyleBackColor = true;
            this.BDefaultQuery.Click += new System.EventHandler(this.BDefaultQuery_Click);
            // 
            // DgvResult
            // 
            this.DgvResult.AllowUserToAddRows = false;
            this.DgvResult.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.DgvResult.ChangeColumnTypesToCustom = true;
            resultHeaderStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            resultHeaderStyle.BackColor = System.Drawing.SystemColors.ActiveBorder;
            resultHeaderStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            resultHeaderStyle.ForeColor = System.Drawing.Color.Black;
            resultHeaderStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            resultHeaderStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            resultHeaderStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.DgvResult.ColumnHeadersDefaultCellStyle = resultHeaderStyle;
            this.DgvResult.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.DgvResult.ColumnsNotAvailable = ((System.Collections.Generic.List<string>)(resources.GetObject("DgvResult.ColumnsNotAvailable")));
            this.DgvResult.ColumnsToBold = ((System.Collections.Generic.List<string>)(resources.GetObject("DgvResult.ColumnsToBold")));
            this.DgvResult.ColumnsToHide = ((System.Collections.Generic.List<string>)(resources.GetObject("DgvResult.ColumnsToHide")));
            this.DgvResult.ColumnsToValidateOnlyCurrency = ((System.Collections.Generic.List<string>)(resources.GetObject("DgvResult.ColumnsToValidateOnlyCurrency")));
            this.DgvResult.ColumnsToValidateOnlyNumber = ((System.Collections.Generic.List<string>)(resources.GetObject("DgvResult.ColumnsToValidateOnlyNumber")));
            this.DgvResult.ColumnsToValidateOnlyPercentage = ((System.Collections.Generic.List<string>)(resources.GetObject("DgvResult.ColumnsToValidateOnlyPercentage")));
            this.DgvResult.CustomFormatInfo = ((System.Globalization.NumberFormatInfo)(resources.GetObject("DgvResult.CustomFormatInfo")));
            this.DgvResult.DataGridViewColumnButtonEvents = null;
            resultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            resultCellStyle.BackColor = System.Drawing.SystemColors.Window;
            resultCellStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            resultCellStyle.ForeColor = System.Drawing.SystemColors.ControlText;
            resultCellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            resultCellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            resultCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.DgvResult.DefaultCellStyle = resultCellStyle;
            this.DgvResult.DefaultDataGridViewConfiguration = null;
            this.DgvResult.DefaultDataGridViewConfigurationDetail = null;
            this.DgvResult.DefaultDataGridViewSettings = null;
            this.DgvResult.DefaultDataGridViewSettingsJSON = "";
            this.DgvResult.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DgvResult.EnableRowDetails = false;
            this.DgvResult.GridColor = System.Drawing.SystemColors.Control;
            this.DgvResult.InputValue = "";
            this.DgvResult.Location = new System.Drawing.Point(4, 19);
            this.DgvResult.Margin = new System.Windows.Forms.Padding(4);
            this.DgvResult.Name = "DgvResult";
            this.DgvResult.ReadOnly = true;
            resultRowHeaderStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            resultRowHeaderStyle.BackColor = System.Drawing.SystemColors.Control;
            resultRowHeaderStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            resultRowHeaderStyle.ForeColor = System.Drawing.SystemColors.WindowText;
            resultRowHeaderStyle.Padding = new System.Windows.Forms.Padding(41);
            resultRowHeaderStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            resultRowHeaderStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            resultRowHeaderStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.DgvResult.RowHeadersDefaultCellStyle = resultRowHeaderStyle;
            this.DgvResult.RowHeadersWidth = 51;
            this.DgvResult.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.DgvResult.Size = new System.Drawing.Size(820, 240);
            this.DgvResult.TabIndex = 134;
            this.DgvResult.TopLeftButtonBackColor = System.Drawing.Color.White;
            this.DgvResult.TopLeftButtonFlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.DgvResult.TopLeftButtonImage = ((System.Drawing.Image)(resources.GetObject("DgvResult.TopLeftButtonImage")));
            this.DgvResult.TopLeftButtonVisible = false;
            this.DgvResult.TopLeftButtonWidth = 33;
            this.DgvResult.WorkstationID = 0;
            // 
            // DgvMappingFields
            // 
            this.DgvMappingFields.AllowUserToAddRows = false;
            this.DgvMappingFields.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.DgvMappingFields.ChangeColumnTypesToCustom = true;
            mappingHeaderStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            mappingHeaderStyle.BackColor = System.Drawing.SystemColors.ActiveBorder;
            mappingHeaderStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            mappingHeaderStyle.ForeColor = System.Drawing.Color.Black;
            mappingHeaderStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            mappingHeaderStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            mappingHeaderStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.DgvMappingFields.ColumnHeadersDefaultCellStyle = mappingHeaderStyle;
            this.DgvMappingFields.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.DgvMappingFields.ColumnsNotAvailable = ((System.Collections.Generic.List<string>)(resources.GetObject("DgvMappingFields.ColumnsNotAvailable")));
            this.DgvMappingFields.ColumnsToBold = ((System.Collections.Generic.List<string>)(resources.GetObject("DgvMappingFields.ColumnsToBold")));
            this.DgvMappingFields.ColumnsToHide = ((System.Collections.Generic.List<string>)(resources.GetObject("DgvMappingFields.ColumnsToHide")));
            this.DgvMappingFields.ColumnsToValidateOnlyCurrency = ((System.Collections.Generic.List<string>)(resources.GetObject("DgvMappingFields.ColumnsToValidateOnlyCurrency")));
            this.DgvMappingFields.ColumnsToValidateOnlyNumber = ((System.Collections.Generic.List<string>)(resources.GetObject("DgvMappingFields.ColumnsToValidateOnlyNumber")));
            this.DgvMappingFields.ColumnsToValidateOnlyPercentage = ((System.Collections.Generic.List<string>)(resources.GetObject("DgvMappingFields.ColumnsToValidateOnlyPercentage")));
            this.DgvMappingFields.CustomFormatInfo = ((System.Globalization.NumberFormatInfo)(resources.GetObject("DgvMappingFields.CustomFormatInfo")));
            this.DgvMappingFields.DataGridViewColumnButtonEvents = null;
            mappingCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            mappingCellStyle.BackColor = System.Drawing.SystemColors.Window;
            mappingCellStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            mappingCellStyle.ForeColor = System.Drawing.SystemColors.ControlText;
            mappingCellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            mappingCellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            mappingCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.DgvMappingFields.DefaultCellStyle = mappingCellStyle;
            this.DgvMappingFields.DefaultDataGridViewConfiguration = null;
            this.DgvMappingFields.DefaultDataGridViewConfigurationDetail = null;
            this.DgvMappingFields.DefaultDataGridViewSettings = null;
            this.DgvMappingFields.DefaultDataGridViewSettingsJSON = "";
            this.DgvMappingFields.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DgvMappingFields.EnableRowDetails = false;
            this.DgvMappingFields.GridColor = System.Drawing.SystemColors.Control;
            this.DgvMappingFields.InputValue = "";
            this.DgvMappingFields.Location = new System.Drawing.Point(4, 19);
            this.DgvMappingFields.Margin = new System.Windows.Forms.Padding(4);
            this.DgvMappingFields.Name = "DgvMappingFields";
            this.DgvMappingFields.ReadOnly = true;
            mappingRowHeaderStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            mappingRowHeaderStyle.BackColor = System.Drawing.SystemColors.Control;
            mappingRowHeaderStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            mappingRowHeaderStyle.ForeColor = System.Drawing.SystemColors.WindowText;
            mappingRowHeaderStyle.Padding = new System.Windows.Forms.Padding(41);
            mappingRowHeaderStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            mappingRowHeaderStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            mappingRowHeaderStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.DgvMappingFields.RowHeadersDefaultCellStyle = mappingRowHeaderStyle;
            this.DgvMappingFields.RowHeadersWidth = 51;
            this.DgvMappingFields.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.DgvMappingFields.Size = new System.Drawing.Size(359, 240);
            this.DgvMappingFields.TabIndex = 135;
            this.DgvMappingFields.TopLeftButtonBackColor = System.Drawing.Color.White;
            this.DgvMappingFields.TopLeftButtonFlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.DgvMappingFields.TopLeftButtonImage = ((System.Drawing.Image)(resources.GetObject("DgvMappingFields.TopLeftButtonImage")));
            this.DgvMappingFields.TopLeftButtonVisible = false;
            this.DgvMappingFields.TopLeftButtonWidth = 33;
            this.DgvMappingFields.WorkstationID = 0;
            // 
            // FormQueryBuilder
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1195, 756);
            this.Controls.Add(this.PBody);
            this.Controls.Add(this.PBottom);
            this.Controls.Add(this.PTop);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Name = "FormQueryBuilder";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Query Builder";
            this.Load += new System.EventHandler(this.FormQuery_Load);
            this.PTop.ResumeLayout(false);
            this.PTop.PerformLayout();
            this.PTopBottom.ResumeLayout(false);
            this.PBottom.ResumeLayout(false);
            this.PBody.ResumeLayout(false);
            this.GbResult.ResumeLayout(false);
            this.GbMappingFields.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.DgvResult)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DgvMappingFields)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel PTop;
        private System.Windows.Forms.Panel PTopBottom;
        private System.Windows.Forms.Panel PBottom;
        private System.Windows.Forms.TextBox TbSQL;
        private System.Windows.Forms.Button BTest;
        private System.Windows.Forms.Panel PBody;
        private System.Windows.Forms.Button BCancel;
        private System.Windows.Forms.Button BSave;
        private VelvaTo.SQLite.Views.Component.DataGridView DgvResult;
        private System.Windows.Forms.Label LMessage;
        private System.Windows.Forms.GroupBox GbResult;
        private System.Windows.Forms.GroupBox GbMappingFields;
        private VelvaTo.SQLite.Views.Component.DataGridView DgvMappingFields;
        private System.Windows.Forms.Button BDefaultQuery;
    }
}
