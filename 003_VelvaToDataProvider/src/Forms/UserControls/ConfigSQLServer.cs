/*
 * SQL Server settings of the Config dialog: server, database, Windows authentication or username
 * and password, and whether to create the database. LoadInfo fills the fields from the INI file;
 * Verify checks the connection through the SQL Server provider and, when the server answers, saves
 * the settings to the INI file so the provider reads them again at its own start.
 */
using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using VelvaTo.Core.Controllers;
using VelvaTo.Core.Enums;
using VelvaTo.Core.Utilities;
using VelvaTo.DataProvider.Interfaces;
using VelvaTo.SQLServer.Controllers;

namespace VelvaTo.DataProvider.Forms.UserControls
{
    /// <summary>
    /// GetParameters builds SQLServer ConfigParameters from the controls, and Verify casts its
    /// argument back to that type, so the two must be used as a pair.
    /// </summary>
    public class ConfigSQLServer : UserControl, IConfig
    {
        private System.ComponentModel.IContainer components = null;
        private Label LblServer;
        private TextBox TbServer;
        private Label LblDatabase;
        private TextBox TbDatabase;
        private CheckBox CbUseWindowsAuth;
        private CheckBox CbAutoCreateDatabase;
        private Label LblUsername;
        private TextBox TbUsername;
        private Label LblPassword;
        private TextBox TbPassword;

        public ConfigSQLServer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fill the fields with the saved settings
        /// </summary>
        public void LoadInfo()
        {
            // With no INI controller, the fields keep their designer defaults, which are empty for
            // every field here.
            var iniFileController = IniFileController.GetInstance();
            if (iniFileController == null)
                return;

            TbServer.Text = iniFileController.Read("Server");
            TbDatabase.Text = iniFileController.Read("Database");
            // A missing or unparsable value reads as false, because TryParse fails and &&
            // short-circuits. TryParse ignores case, so "TRUE" and "true" both check the box.
            CbUseWindowsAuth.Checked = bool.TryParse(iniFileController.Read("UseWindowsAuth"), out bool useWindowsAuth) && useWindowsAuth;
            CbAutoCreateDatabase.Checked = bool.TryParse(iniFileController.Read("AutoCreateDatabase"), out bool autoCreateDatabase) && autoCreateDatabase;
            TbUsername.Text = iniFileController.Read("Username");
            TbPassword.Text = iniFileController.Read("Password");
        }

        /// <summary>
        /// DatabaseType is fixed to SQLServer. The texts are taken exactly as typed, with no
        /// trimming or validation, so an empty server name reaches Verify.
        /// </summary>
        public Core.Models.ConfigParameters GetParameters()
        {
            return new SQLServer.Models.ConfigParameters
            {
                DatabaseType = Enums.DatabaseTypeUniversal.SQLServer,
                Server = TbServer.Text,
                Database = TbDatabase.Text,
                UseWindowsAuth = CbUseWindowsAuth.Checked,
                Username = TbUsername.Text,
                Password = TbPassword.Text,
                AutoCreateDatabase = CbAutoCreateDatabase.Checked
            };
        }

        public SmartResponse Verify(string appName, Core.Models.ConfigParameters parameters)
        {
            // A direct cast: parameters built by another panel throw InvalidCastException here.
            var sqlServerParameters = (SQLServer.Models.ConfigParameters)parameters;
            // VerifyCore is static and does no saving, so it can check parameters without a panel
            // instance and without writing the INI file.
            var response = VerifyCore(appName, sqlServerParameters);

            // Save the configuration
            if (response.Status == HttpStatusCode.OK)
                ConfigController.SetLocalConfig(sqlServerParameters);

            return response;
        }

        /// <summary>
        /// Create the SQL Server app with the parameters and check that the database answers
        /// </summary>
        public static SmartResponse VerifyCore(string appName, SQLServer.Models.ConfigParameters parameters)
        {
            // The lambda builds a separate SQLServer.SmartApp from the parameters and returns it
            // paired with the response from ConfigController.Verify.
            return ConfigVerification.VerifyApp(() =>
            {
                var smartApp = new SQLServer.SmartApp
                {
                    _appName = appName,
                    Parameters = parameters
                };
                // Engine takes the app itself, so it is attached after the object initializer and
                // before ConfigController runs Verify.
                smartApp.Engine = new Engine(smartApp);
                return Tuple.Create<object, SmartResponse>(smartApp, new ConfigController(smartApp).Verify(parameters));
            });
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
        /// The controls are stacked vertically at x=8. The text boxes are anchored left and right
        /// so they stretch with the panel, and TbPassword masks its input with '*'.
        /// </summary>
        private void InitializeComponent()
        {
            this.LblServer = new Label();
            this.TbServer = new TextBox();
            this.LblDatabase = new Label();
            this.TbDatabase = new TextBox();
            this.CbUseWindowsAuth = new CheckBox();
            this.CbAutoCreateDatabase = new CheckBox();
            this.LblUsername = new Label();
            this.TbUsername = new TextBox();
            this.LblPassword = new Label();
            this.TbPassword = new TextBox();
            this.SuspendLayout();
            // 
            // LblServer
            // 
            this.LblServer.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LblServer.Location = new Point(8, 6);
            this.LblServer.Name = "LblServer";
            this.LblServer.Size = new Size(400, 20);
            this.LblServer.TabIndex = 0;
            this.LblServer.Text = "Servidor SQL";
            // 
            // TbServer
            // 
            this.TbServer.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.TbServer.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.TbServer.Location = new Point(8, 28);
            this.TbServer.Name = "TbServer";
            this.TbServer.Size = new Size(460, 23);
            this.TbServer.TabIndex = 1;
            // 
            // LblDatabase
            // 
            this.LblDatabase.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LblDatabase.Location = new Point(8, 56);
            this.LblDatabase.Name = "LblDatabase";
            this.LblDatabase.Size = new Size(400, 20);
            this.LblDatabase.TabIndex = 2;
            this.LblDatabase.Text = "Base de Dados";
            // 
            // TbDatabase
            // 
            this.TbDatabase.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.TbDatabase.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.TbDatabase.Location = new Point(8, 78);
            this.TbDatabase.Name = "TbDatabase";
            this.TbDatabase.Size = new Size(460, 23);
            this.TbDatabase.TabIndex = 3;
            // 
            // CbUseWindowsAuth
            // 
            this.CbUseWindowsAuth.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.CbUseWindowsAuth.Location = new Point(8, 106);
            this.CbUseWindowsAuth.Name = "CbUseWindowsAuth";
            this.CbUseWindowsAuth.Size = new Size(460, 23);
            this.CbUseWindowsAuth.TabIndex = 4;
            this.CbUseWindowsAuth.Text = "Autenticação Windows";
            this.CbUseWindowsAuth.UseVisualStyleBackColor = true;
            // 
            // CbAutoCreateDatabase
            // 
            this.CbAutoCreateDatabase.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.CbAutoCreateDatabase.Location = new Point(8, 130);
            this.CbAutoCreateDatabase.Name = "CbAutoCreateDatabase";
            this.CbAutoCreateDatabase.Size = new Size(460, 23);
            this.CbAutoCreateDatabase.TabIndex = 5;
            this.CbAutoCreateDatabase.Text = "Criar base de dados se não existir";
            this.CbAutoCreateDatabase.UseVisualStyleBackColor = true;
            // 
            // LblUsername
            // 
            this.LblUsername.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LblUsername.Location = new Point(8, 158);
            this.LblUsername.Name = "LblUsername";
            this.LblUsername.Size = new Size(400, 20);
            this.LblUsername.TabIndex = 6;
            this.LblUsername.Text = "Username";
            // 
            // TbUsername
            // 
            this.TbUsername.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.TbUsername.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.TbUsername.Location = new Point(8, 180);
            this.TbUsername.Name = "TbUsername";
            this.TbUsername.Size = new Size(460, 23);
            this.TbUsername.TabIndex = 7;
            // 
            // LblPassword
            // 
            this.LblPassword.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LblPassword.Location = new Point(8, 208);
            this.LblPassword.Name = "LblPassword";
            this.LblPassword.Size = new Size(400, 20);
            this.LblPassword.TabIndex = 8;
            this.LblPassword.Text = "Password";
            // 
            // TbPassword
            // 
            this.TbPassword.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.TbPassword.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.TbPassword.Location = new Point(8, 230);
            this.TbPassword.Name = "TbPassword";
            this.TbPassword.PasswordChar = '*';
            this.TbPassword.Size = new Size(460, 23);
            this.TbPassword.TabIndex = 9;
            // 
            // ConfigSQLServer
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.TbPassword);
            this.Controls.Add(this.LblPassword);
            this.Controls.Add(this.TbUsername);
            this.Controls.Add(this.LblUsername);
            this.Controls.Add(this.CbAutoCreateDatabase);
            this.Controls.Add(this.CbUseWindowsAuth);
            this.Controls.Add(this.TbDatabase);
            this.Controls.Add(this.LblDatabase);
            this.Controls.Add(this.TbServer);
            this.Controls.Add(this.LblServer);
            this.Name = "ConfigSQLServer";
            this.Size = new Size(476, 260);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
