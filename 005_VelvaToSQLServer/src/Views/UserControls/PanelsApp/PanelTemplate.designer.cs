namespace VelvaTo.SQLServer.Views.UserControls.PanelsApp
{
    partial class PanelTemplate
    {
        /// <summary>
        /// Método necessário para suporte ao Designer - não modifique 
        /// o conteúdo deste método com o editor de código.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // PanelTemplate
            // 
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Name = "PanelTemplate";
            Size = new System.Drawing.Size(693, 343);
            ResumeLayout(false);
        }
    }
}
