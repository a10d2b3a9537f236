/*
 * Lets the user choose SQLite or SQL Server, fill in the matching user control and verify it. A
 * successful verification keeps the returned app and closes the dialog with OK. Both controls
 * share one scrolling panel. The radio-button handlers show one control, load its saved values,
 * resize the form and record DatabaseType, which the Verify button then uses to pick the control
 * through GetConfig.
 */
using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using VelvaTo.Core.Enums;
using VelvaTo.Core.Interfaces;
using VelvaTo.Core.Localization;
using VelvaTo.Core.Models;
using VelvaTo.Core.Utilities;
using VelvaTo.DataProvider.Forms.UserControls;
using VelvaTo.DataProvider.Interfaces;

namespace VelvaTo.DataProvider.Forms
{
    public class Config : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Button ButtonVerify;
        private Panel PTop;
        private RadioButton RbSQLServer;
        private RadioButton RbSQLite;
        private Label label1;
        private GroupBox GbConfiguration;
        private Panel PBottom;
        private UserControls.ConfigSQLite ConfigSQLite;
        private UserControls.ConfigSQLServer ConfigSQLServer;
        private Panel GbConfigurationPanel;

        /// <summary>
        /// Form sizes applied when each provider is selected; the SQL Server one is taller.
        /// </summary>
        public Size SizeSQLServer { get; set; } = new Size(504, 411);
        public Size SizeSQLLite { get; set; } = new Size(504, 264);

        /// <summary>
        /// Set only by a successful verification and cleared whenever the provider changes, so a
        /// dialog closed with OK always carries the app for the provider on screen.
        /// </summary>
        public ISmartApp SmartApp { get; set; }

        private SmartAppInitParameters SmartAppInitParameters { get; set; }

        // Default
        public Enums.DatabaseTypeUniversal DatabaseType { get; set; }

        public Config()
        {
            InitializeComponent();

            ButtonVerify.Text = Global.InfoVerify;
            // RbSQLite is checked inside InitializeComponent before its handler is attached, so
            // the handler is called here to apply the initial SQLite layout.
            RbSQLite_CheckedChanged(null, null);
        }

        public Config(SmartAppInitParameters smartAppInitParameters) : this()
        {
            Text = smartAppInitParameters.AppName + " - " + Global.InfoConfig + " API";
            SmartAppInitParameters = smartAppInitParameters;
        }

        /// <summary>
        /// Get the user control that implements the method
        /// </summary>
        private IConfig GetConfig(Enums.DatabaseTypeUniversal databaseType)
        {
            switch (databaseType)
            {
                // SQLite
                case Enums.DatabaseTypeUniversal.SQLite:
                    return ConfigSQLite;

                // SQL Server
                case Enums.DatabaseTypeUniversal.SQLServer:
                    return ConfigSQLServer;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Verify that the config is working
        /// </summary>
        private SmartResponse Verify(Enums.DatabaseTypeUniversal databaseType)
        {
            var config = GetConfig(databaseType);

            // The selected control passes the parameters entered in it to its own Verify.
            return config.Verify(SmartAppInitParameters.AppName, config.GetParameters());
        }

        /// <summary>
        /// Verify the database
        /// </summary>
        private void ButtonVerify_Click(object sender, EventArgs e)
        {
            var result = Verify(DatabaseType);
            // The message is shown for every outcome, success or failure.
            MessageBox.Show(result.Message ?? "", SmartAppInitParameters.AppName);

            // Ok
            if (result?.Status == HttpStatusCode.OK)
            {
                SmartApp = (ISmartApp)result.Data;
                // Setting DialogResult on a modal form closes it and makes ShowDialog return OK.
                DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Show SQLite configurations
        /// </summary>
        private void RbSQLite_CheckedChanged(object sender, EventArgs e)
        {
            //Invalid config
            SmartApp = null;

            // Switching radio buttons raises CheckedChanged on both buttons, so each handler shows
            // its own control when checked and hides it when unchecked.
            if (RbSQLite.Checked)
            {
                ConfigSQLite.LoadInfo();
                ConfigSQLite.Visible = true;
                ConfigSQLite.Dock = DockStyle.Fill;
                ConfigSQLite.BringToFront();
                Size = SizeSQLLite;
                DatabaseType = Enums.DatabaseTypeUniversal.SQLite;
            }
            else
                ConfigSQLite.Visible = false;
        }

        /// <summary>
        /// Show SQL Server configurations
        /// </summary>
        private void RbSQLServer_CheckedChanged(object sender, EventArgs e)
        {
            //Invalid config
            SmartApp = null;

            if (RbSQLServer.Checked)
            {
                ConfigSQLServer.LoadInfo();
                ConfigSQLServer.Visible = true;
                ConfigSQLServer.Dock = DockStyle.Fill;
                ConfigSQLServer.BringToFront();
                Size = SizeSQLServer;
                DatabaseType = Enums.DatabaseTypeUniversal.SQLServer;
            }
            else
                ConfigSQLServer.Visible = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: PTop, docked at the top, holds the provider choice; PBottom, docked at
        /// the bottom, holds the Verify button; the group box fills the rest with both user
        /// controls in one panel. The controls' set positions are overridden by Dock = Fill when
        /// each one is shown.
        /// </summary>
        private void InitializeComponent()
        {
            this.ButtonVerify = new Button();
            this.PTop = new Panel();
            this.RbSQLServer = new RadioButton();
            this.RbSQLite = new RadioButton();
            this.label1 = new Label();
            this.GbConfiguration = new GroupBox();
            this.GbConfigurationPanel = new Panel();
            this.ConfigSQLite = new UserControls.ConfigSQLite();
            this.ConfigSQLServer = new UserControls.ConfigSQLServer();
            this.PBottom = new Panel();
            this.PTop.SuspendLayout();
            this.GbConfiguration.SuspendLayout();
            this.GbConfigurationPanel.SuspendLayout();
            this.PBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // ButtonVerify
            // 
            this.ButtonVerify.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.ButtonVerify.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonVerify.Location = new Point(15, 15);
            this.ButtonVerify.Margin = new Padding(4);
            this.ButtonVerify.Name = "ButtonVerify";
            this.ButtonVerify.Size = new Size(621, 37);
            this.ButtonVerify.TabIndex = 2;
            this.ButtonVerify.Text = "Verificar";
            this.ButtonVerify.UseVisualStyleBackColor = true;
            this.ButtonVerify.Click += new EventHandler(this.ButtonVerify_Click);
            // 
            // PTop
            // 
            this.PTop.Controls.Add(this.RbSQLServer);
            this.PTop.Controls.Add(this.RbSQLite);
            this.PTop.Controls.Add(this.label1);
            this.PTop.Dock = DockStyle.Top;
            this.PTop.Location = new Point(0, 0);
            this.PTop.Margin = new Padding(4);
            this.PTop.Name = "PTop";
            this.PTop.Size = new Size(651, 82);
            this.PTop.TabIndex = 10;
            // 
            // RbSQLServer
            // 
            this.RbSQLServer.AutoSize = true;
            this.RbSQLServer.Location = new Point(100, 43);
            this.RbSQLServer.Margin = new Padding(4);
            this.RbSQLServer.Name = "RbSQLServer";
            this.RbSQLServer.Size = new Size(97, 20);
            this.RbSQLServer.TabIndex = 10;
            this.RbSQLServer.Text = "SQL Server";
            this.RbSQLServer.UseVisualStyleBackColor = true;
            this.RbSQLServer.CheckedChanged += new EventHandler(this.RbSQLServer_CheckedChanged);
            // 
            // RbSQLite
            // 
            this.RbSQLite.AutoSize = true;
            this.RbSQLite.Checked = true;
            this.RbSQLite.Location = new Point(16, 43);
            this.RbSQLite.Margin = new Padding(4);
            this.RbSQLite.Name = "RbSQLite";
            this.RbSQLite.Size = new Size(68, 20);
            this.RbSQLite.TabIndex = 0;
            this.RbSQLite.TabStop = true;
            this.RbSQLite.Text = "SQLite";
            this.RbSQLite.UseVisualStyleBackColor = true;
            this.RbSQLite.CheckedChanged += new EventHandler(this.RbSQLite_CheckedChanged);
            // 
            // label1
            // 
            this.label1.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.label1.Location = new Point(16, 11);
            this.label1.Margin = new Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(620, 28);
            this.label1.TabIndex = 9;
            this.label1.Text = "Provider";
            this.label1.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // GbConfiguration
            // 
            this.GbConfiguration.Controls.Add(this.GbConfigurationPanel);
            this.GbConfiguration.Dock = DockStyle.Fill;
            this.GbConfiguration.Location = new Point(0, 82);
            this.GbConfiguration.Margin = new Padding(4);
            this.GbConfiguration.Name = "GbConfiguration";
            this.GbConfiguration.Padding = new Padding(4);
            this.GbConfiguration.Size = new Size(651, 149);
            this.GbConfiguration.TabIndex = 11;
            this.GbConfiguration.TabStop = false;
            this.GbConfiguration.Text = "Configurações";
            // 
            // GbConfigurationPanel
            // 
            this.GbConfigurationPanel.AutoScroll = true;
            this.GbConfigurationPanel.Controls.Add(this.ConfigSQLite);
            this.GbConfigurationPanel.Controls.Add(this.ConfigSQLServer);
            this.GbConfigurationPanel.Dock = DockStyle.Fill;
            this.GbConfigurationPanel.Location = new Point(4, 19);
            this.GbConfigurationPanel.Margin = new Padding(4);
            this.GbConfigurationPanel.Name = "GbConfigurationPanel";
            this.GbConfigurationPanel.Size = new Size(643, 126);
            this.GbConfigurationPanel.TabIndex = 2;
            // 
            // ConfigSQLite
            // 
            this.ConfigSQLite.Location = new Point(352, 23);
            this.ConfigSQLite.Margin = new Padding(5);
            this.ConfigSQLite.Name = "ConfigSQLite";
            this.ConfigSQLite.Size = new Size(217, 80);
            this.ConfigSQLite.TabIndex = 0;
            // 
            // ConfigSQLServer
            // 
            this.ConfigSQLServer.Location = new Point(96, 28);
            this.ConfigSQLServer.Margin = new Padding(4);
            this.ConfigSQLServer.Name = "ConfigSQLServer";
            this.ConfigSQLServer.Size = new Size(71, 75);
            this.ConfigSQLServer.TabIndex = 1;
            // 
            // PBottom
            // 
            this.PBottom.Controls.Add(this.ButtonVerify);
            this.PBottom.Dock = DockStyle.Bottom;
            this.PBottom.Location = new Point(0, 231);
            this.PBottom.Margin = new Padding(4);
            this.PBottom.Name = "PBottom";
            this.PBottom.Size = new Size(651, 64);
            this.PBottom.TabIndex = 12;
            // 
            // Config
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(651, 295);
            this.Controls.Add(this.GbConfiguration);
            this.Controls.Add(this.PBottom);
            this.Controls.Add(this.PTop);
            this.Margin = new Padding(4);
            this.Name = "Config";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "ConfigView";
            this.PTop.ResumeLayout(false);
            this.PTop.PerformLayout();
            this.GbConfiguration.ResumeLayout(false);
            this.GbConfigurationPanel.ResumeLayout(false);
            this.PBottom.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
