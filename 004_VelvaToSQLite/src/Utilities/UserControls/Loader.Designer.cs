namespace VelvaTo.SQLite.Utilities.UserControls
{
    partial class Loader
    {
        /// <summary> 
        /// Variável de designer necessária.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Limpar os recursos que estão sendo usados.
        /// </summary>
        /// <param name="disposing">true se for necessário descartar os recursos gerenciados; caso contrário, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Código gerado pelo Designer de Componentes

        /// <summary> 
        /// Método necessário para suporte ao Designer - não modifique 
        /// o conteúdo deste método com o editor de código.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.myLabel = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // myLabel
            // 
            this.myLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.myLabel.Location = new System.Drawing.Point(0, 0);
            this.myLabel.Name = "myLabel";
            this.myLabel.Size = new System.Drawing.Size(693, 328);
            this.myLabel.TabIndex = 0;
            this.myLabel.Text = myLabelBaseText;
            this.myLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            // 
            // Loader
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.myLabel);
            this.Name = "Loader";
            this.Size = new System.Drawing.Size(693, 328);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label myLabel;
        private System.Windows.Forms.Timer timer1;
    }
}
