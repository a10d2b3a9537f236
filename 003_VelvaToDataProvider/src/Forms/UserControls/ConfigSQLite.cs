/*
 * SQLite settings of the Config dialog: the path to the database file. LoadInfo fills the field
 * from the INI file; Verify checks the file through the SQLite provider and, when it answers,
 * saves the settings to the INI file so the provider reads them again at its own start.
 */
using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using VelvaTo.Core.Controllers;
using VelvaTo.Core.Enums;
using VelvaTo.Core.Utilities;
using VelvaTo.DataProvider.Interfaces;
using VelvaTo.SQLite.Controllers;

namespace VelvaTo.DataProvider.Forms.UserControls
{
    /// <summary>
    /// GetParameters builds SQLite ConfigParameters, and Verify casts its argument back to that
    /// type, so the two must be used as a pair.
    /// </summary>
    public class ConfigSQLite : UserControl, IConfig
    {
        private System.ComponentModel.IContainer components = null;
        private Label LblPathToDatabase;
        private TextBox TbPathToDatabase;

        public ConfigSQLite()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fill the fields with the saved settings
        /// </summary>
        public void LoadInfo()
        {
            // The null-conditional turns a missing INI controller into a null path instead of an
            // exception.
            var pathToDatabase = IniFileController.GetInstance()?.Read("PathToDatabase");
            // An empty or missing value keeps the designer's default path, so the field is not
            // blank after loading.
            if (!string.IsNullOrEmpty(pathToDatabase))
                TbPathToDatabase.Text = pathToDatabase;
        }

        public Core.Models.ConfigParameters GetParameters()
        {
            // DatabaseType is fixed to SQLite, and the path is passed as typed, with no check here
            // that the file or folder exists.
            return new SQLite.Models.ConfigParameters
            {
                DatabaseType = Enums.DatabaseTypeUniversal.SQLite,
                PathToDatabase = TbPathToDatabase.Text
            };
        }

        public SmartResponse Verify(string appName, Core.Models.ConfigParameters parameters)
        {
            // A direct cast: parameters built by another panel throw InvalidCastException here.
            var sqliteParameters = (SQLite.Models.ConfigParameters)parameters;
            var response = VerifyCore(appName, sqliteParameters);

            // Save the configuration
            if (response.Status == HttpStatusCode.OK)
                ConfigController.SetLocalConfig(sqliteParameters);

            return response;
        }

        /// <summary>
        /// Create the SQLite app with the parameters and check that the database answers
        /// </summary>
        public static SmartResponse VerifyCore(string appName, SQLite.Models.ConfigParameters parameters)
        {
            // The lambda builds a separate SQLite.SmartApp and pairs it with the
            // ConfigController.Verify response. VerifyCore itself writes nothing to the INI file.
            return ConfigVerification.VerifyApp(() =>
            {
                var smartApp = new SQLite.SmartApp
                {
                    _appName = appName,
                    Parameters = parameters
                };
                // Engine takes the app itself, so it is attached after the object initializer and
                // before Verify runs.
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
        /// The path box starts with a default path, which LoadInfo keeps when the INI file has no
        /// value.
        /// </summary>
        private void InitializeComponent()
        {
            this.LblPathToDatabase = new Label();
            this.TbPathToDatabase = new TextBox();
            this.SuspendLayout();
            // 
            // LblPathToDatabase
            // 
            this.LblPathToDatabase.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LblPathToDatabase.Location = new Point(8, 10);
            this.LblPathToDatabase.Name = "LblPathToDatabase";
            this.LblPathToDatabase.Size = new Size(460, 23);
            this.LblPathToDatabase.TabIndex = 0;
            this.LblPathToDatabase.Text = "Caminho para o Ficheiro de Base de Dados";
            this.LblPathToDatabase.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // TbPathToDatabase
            // 
            this.TbPathToDatabase.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.TbPathToDatabase.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.TbPathToDatabase.Location = new Point(8, 36);
            this.TbPathToDatabase.Name = "TbPathToDatabase";
            this.TbPathToDatabase.Size = new Size(460, 23);
            this.TbPathToDatabase.TabIndex = 1;
            this.TbPathToDatabase.Text = "c:\\SmartAPI.db";
            // 
            // ConfigSQLite
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.TbPathToDatabase);
            this.Controls.Add(this.LblPathToDatabase);
            this.Name = "ConfigSQLite";
            this.Size = new Size(476, 70);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
