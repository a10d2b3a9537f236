/*
 * A Windows Forms dialog for editing the SQLite database path, the service name and the list of
 * service dependencies. The ISmartApp constructor fills the fields from SmartApp, binds the
 * combobox to a table of installed Windows services, and loads the saved dependencies into the
 * list box as ListItem entries. The verify button builds ConfigParameters from the path box and
 * passes it to ConfigController.Verify. Only on an OK status does it save the parameters, service
 * name and dependency names and set DialogResult. Message boxes appear only when the matching
 * license setting has its EXE flag set.
 */
using VelvaTo.Core.Localization;
using VelvaTo.SQLite.Controllers;
using VelvaTo.SQLite.Models;
using VelvaTo.SQLite.Interfaces;
using VelvaTo.SQLite.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.ServiceProcess;
using System.Windows.Forms;

namespace VelvaTo.SQLite.Views
{
    public class ConfigView : Form
    {
        #region Properties

        /// <summary>
        /// These column names are created by LoadDataTable and read by LoadServices and
        /// AddDependency, so renaming one means changing all three uses.
        /// </summary>
        private const string _ServiceNameColumn = "ServiceName";
        private const string _ServiceDisplayNameColumn = "DisplayName";

        /// <summary>
        /// Only the ISmartApp constructor assigns this, so with the parameterless constructor it
        /// stays null when ButtonVerify_Click passes it to ConfigController.
        /// </summary>
        private ISmartApp SmartApp;

        #endregion

        #region Controls

        private System.ComponentModel.IContainer components;
        private Button ButtonVerify;
        private Label label4;
        private TextBox TbPathToDatabase;
        private Label labelService;
        private TextBox TbServiceName;
        private Label label5;
        private ComboBox CbServiceDependencies;
        private ListBox LbServiceDependencies;
        private Button BLbServiceDependenciesRemove;
        private Button BLbServiceDependenciesAdd;
        private Panel panel1;
        private TabControl TcMain;
        private TabPage TpGeneral;
        private TabPage TpService;

        #endregion

        #region Constructors

        /// <summary>
        /// Builds the controls and localizes the button text; the ISmartApp overload chains here so
        /// every control exists before it is filled.
        /// </summary>
        public ConfigView()
        {
            InitializeComponent();
            ButtonVerify.Text = VelvaTo.Core.Localization.Global.InfoVerify;
        }

        public ConfigView(ISmartApp smartApp) : this()
        {
            SmartApp = smartApp;

            new FormUtility(SmartApp).Init(this);

            // form title
            Text = SmartApp._appName + " - " + VelvaTo.Core.Localization.Global.InfoConfig + " API";

            // parameters
            var configParameters = SmartApp.Parameters as ConfigParameters;
            // If Parameters is not a ConfigParameters, the null-conditional assigns null, which
            // leaves the box empty instead of the designer's default path.
            TbPathToDatabase.Text = configParameters?.PathToDatabase;

            // service
            TbServiceName.Text = SmartApp._serviceName;
            // Each of these calls queries the installed services on its own.
            LoadServices();
            LoadDependencies(SmartApp._serviceDependencies);
        }

        #endregion

        #region Methods

        /// <summary>
        /// The values are read from the controls once, before verifying, so exactly the values that
        /// were checked are the ones saved.
        /// </summary>
        private void ButtonVerify_Click(object sender, EventArgs e)
        {
            // get internal state for verification
            ConfigParameters configParameters = new ConfigParameters
            {
                PathToDatabase = TbPathToDatabase.Text
            };

            // try to get UI state before verification
            string serviceName = TbServiceName.Text;
            // Holds the names of every entry in the list, not only the highlighted ones.
            List<string> dependencies = GetSelectedDependencies();

            // verify configurations
            var response = new ConfigController(SmartApp).Verify(configParameters);

            // success
            if (response.Status == System.Net.HttpStatusCode.OK)
            {
                // save configurations (reuse in-memory state)
                ConfigController.SetLocalConfig(configParameters, serviceName, dependencies);

                // show message
                if (LicenseUtility.LicenseSettings.First(x => x.AppName == SmartApp._appName).EXE)
                {
                    // Success is reported only when the license entry for this app has EXE set;
                    // First throws if no entry matches the app name.
                    MessageBox.Show(VelvaTo.Core.Localization.Global.InfoConfigSaveWithSucess, SmartApp._appName);
                }

                // Setting DialogResult closes the form when it was opened with ShowDialog; on
                // failure the form stays open so the user can correct the values.
                DialogResult = DialogResult.OK;
            }
            else
            {
                // show message
                if (LicenseUtility.LicenseSettings.First(x => x.AppName == SmartApp._appName).EXE)
                {
                    MessageBox.Show(VelvaTo.Core.Localization.Global.ErrorConfigInvalid + ". Messsage: " + response.Data, SmartApp._appName);
                }
            }
        }

        /// <summary>
        /// Enter adds the typed or picked service, and SuppressKeyPress keeps the key from being
        /// processed further by the combobox.
        /// </summary>
        private void CbServiceDependencies_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                e.SuppressKeyPress = true;
                AddDependency();
            }
        }

        /// <summary>
        /// Ctrl+A selects every entry and Delete removes every selected one; multi-selection works
        /// because the list uses MultiExtended mode.
        /// </summary>
        private void LbServiceDependencies_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.A)
            {
                for (int i = 0; i < LbServiceDependencies.Items.Count; i++)
                {
                    LbServiceDependencies.SetSelected(i, true);
                }
                e.SuppressKeyPress = true;
            }

            if (e.KeyCode == Keys.Delete)
            {
                // This removes the first selected item until none remain, instead of looping over
                // SelectedItems, because each removal changes that collection.
                while (LbServiceDependencies.SelectedItems.Count > 0)
                {
                    LbServiceDependencies.Items.Remove(LbServiceDependencies.SelectedItems[0]);
                }
                e.SuppressKeyPress = true;
            }
        }

        private void BLbServiceDependenciesAdd_Click(object sender, EventArgs e)
        {
            AddDependency();
        }

        private void BLbServiceDependenciesRemove_Click(object sender, EventArgs e)
        {
            while (LbServiceDependencies.SelectedItems.Count > 0)
            {
                LbServiceDependencies.Items.Remove(LbServiceDependencies.SelectedItems[0]);
            }
        }

        /// <summary>
        /// When a row is selected, such as "MySvc (My Service)", SelectedValue gives "MySvc" and
        /// the display text comes from the row. With no selected row both are null, so typed text
        /// such as "Other" becomes the name and is shown as "Other (Not found)".
        /// </summary>
        private void AddDependency()
        {
            var txt = CbServiceDependencies.Text?.Trim();
            if (!string.IsNullOrEmpty(txt) && !LbServiceDependencies.Items.Contains(txt))
            {
                // extract internal value (name) from combobox, else the typed name (custom service)
                string serviceName = CbServiceDependencies.SelectedValue?.ToString() ?? txt;

                // extract display name from row view
                string displayName = (CbServiceDependencies.SelectedItem as DataRowView)?[_ServiceDisplayNameColumn]?.ToString() ?? $"{txt} (Not found)";

                // The duplicate check compares ServiceName, so a service already in the list is
                // never added a second time.
                if (!string.IsNullOrEmpty(serviceName) && !LbServiceDependencies.Items.Cast<ListItem>().Any(i => i.ServiceName == serviceName))
                {
                    LbServiceDependencies.Items.Add(new ListItem(serviceName, displayName));
                }
            }
        }

        /// <summary>
        /// DropDown style with list-item autocomplete lets the user either pick an installed
        /// service or type a name that is not registered.
        /// </summary>
        private void LoadServices()
        {
            // load from local cache
            DataTable dt = LoadDataTable();

            // bind to combobox
            CbServiceDependencies.DataSource = dt;
            CbServiceDependencies.DisplayMember = _ServiceDisplayNameColumn;
            CbServiceDependencies.ValueMember = _ServiceNameColumn;
            CbServiceDependencies.DropDownStyle = ComboBoxStyle.DropDown;
            CbServiceDependencies.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            CbServiceDependencies.AutoCompleteSource = AutoCompleteSource.ListItems;
        }

        /// <summary>
        /// Each saved name is matched against the installed services case-insensitively. A match is
        /// added with the installed casing and the same "Name (Display)" text as the combobox rows.
        /// Names with no match get "(Not found)", and a null list loads nothing.
        /// </summary>
        private void LoadDependencies(IEnumerable<string> deps)
        {
            if (deps == null)
            {
                return;
            }

            var services = ServiceController.GetServices();

            foreach (var dep in deps)
            {
                // catch all services to see if they match dependencies (or by default, just name)
                var svc = services.FirstOrDefault(s => s.ServiceName.Equals(dep, StringComparison.OrdinalIgnoreCase));
                if (svc != null)
                {
                    // found service match
                    LbServiceDependencies.Items.Add(
                        new ListItem(svc.ServiceName, $"{svc.ServiceName} ({svc.DisplayName})")
                    );
                }
                else
                {
                    // custom service (name not registered on current machine)
                    LbServiceDependencies.Items.Add(
                        new ListItem(dep, $"{dep} (Not found)")
                    );
                }
            }
        }


        /// <summary>
        /// The rows are sorted by display name, and the second column holds "ServiceName
        /// (DisplayName)" text, for example "MySvc (My Service)".
        /// </summary>
        private static DataTable LoadDataTable()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add(_ServiceNameColumn, typeof(string));
            dt.Columns.Add(_ServiceDisplayNameColumn, typeof(string));

            var services = ServiceController.GetServices().OrderBy(s => s.DisplayName);
            foreach (var s in services)
            {
                dt.Rows.Add(
                    s.ServiceName,
                    s.ServiceName + " (" + s.DisplayName + ")"
                );
            }

            return dt;
        }

        /// <summary>
        /// Returns the ServiceName of each list entry in list order; these names are what
        /// SetLocalConfig stores.
        /// </summary>
        private List<string> GetSelectedDependencies()
        {
            var res = new List<string>();

            foreach (var selectedDep in LbServiceDependencies.Items.Cast<ListItem>().Select(i => i.ServiceName))
            {
                res.Add(selectedDep);
            }

            return res;
        }

        #endregion

        #region Designer

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The designer texts for ButtonVerify and TbPathToDatabase are defaults that both
        /// constructors overwrite.
        /// </summary>
        private void InitializeComponent()
        {
            ButtonVerify = new Button();
            label4 = new Label();
            TbPathToDatabase = new TextBox();
            TbServiceName = new TextBox();
            labelService = new Label();
            BLbServiceDependenciesRemove = new Button();
            BLbServiceDependenciesAdd = new Button();
            label5 = new Label();
            CbServiceDependencies = new ComboBox();
            LbServiceDependencies = new ListBox();
            panel1 = new Panel();
            TcMain = new TabControl();
            TpGeneral = new TabPage();
            TpService = new TabPage();
            panel1.SuspendLayout();
            TcMain.SuspendLayout();
            TpGeneral.SuspendLayout();
            TpService.SuspendLayout();
            SuspendLayout();
            // 
            // ButtonVerify
            // 
            ButtonVerify.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            ButtonVerify.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonVerify.Location = new Point(12, 14);
            ButtonVerify.Name = "ButtonVerify";
            ButtonVerify.Size = new Size(509, 30);
            ButtonVerify.TabIndex = 0;
            ButtonVerify.Text = "Verificar";
            ButtonVerify.UseVisualStyleBackColor = true;
            ButtonVerify.Click += new EventHandler(ButtonVerify_Click);
            // 
            // label4
            // 
            label4.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label4.Location = new Point(8, 10);
            label4.Name = "label4";
            label4.Size = new Size(509, 23);
            label4.TabIndex = 0;
            label4.Text = "Caminho para o Ficheiro de Base de Dados";
            label4.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // TbPathToDatabase
            // 
            TbPathToDatabase.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            TbPathToDatabase.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TbPathToDatabase.Location = new Point(8, 36);
            TbPathToDatabase.Name = "TbPathToDatabase";
            TbPathToDatabase.Size = new Size(509, 23);
            TbPathToDatabase.TabIndex = 1;
            TbPathToDatabase.Text = "c:\\SmartAPI.db";
            // 
            // labelService
            // 
            labelService.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            labelService.Location = new Point(8, 12);
            labelService.Name = "labelService";
            labelService.Size = new Size(509, 23);
            labelService.TabIndex = 9;
            labelService.Text = "Nome (opcional)";
            labelService.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // TbServiceName
            // 
            TbServiceName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            TbServiceName.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TbServiceName.Location = new Point(8, 41);
            TbServiceName.MaxLength = 70;
            TbServiceName.Name = "TbServiceName";
            TbServiceName.Size = new Size(509, 23);
            TbServiceName.TabIndex = 8;
            // 
            // BLbServiceDependenciesRemove
            // 
            BLbServiceDependenciesRemove.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            BLbServiceDependenciesRemove.Location = new Point(489, 129);
            BLbServiceDependenciesRemove.Name = "BLbServiceDependenciesRemove";
            BLbServiceDependenciesRemove.Size = new Size(28, 23);
            BLbServiceDependenciesRemove.TabIndex = 14;
            BLbServiceDependenciesRemove.Text = "-";
            BLbServiceDependenciesRemove.UseVisualStyleBackColor = true;
            BLbServiceDependenciesRemove.Click += new EventHandler(BLbServiceDependenciesRemove_Click);
            // 
            // BLbServiceDependenciesAdd
            // 
            BLbServiceDependenciesAdd.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            BLbServiceDependenciesAdd.Location = new Point(489, 95);
            BLbServiceDependenciesAdd.Name = "BLbServiceDependenciesAdd";
            BLbServiceDependenciesAdd.Size = new Size(28, 21);
            BLbServiceDependenciesAdd.TabIndex = 13;
            BLbServiceDependenciesAdd.Text = "+";
            BLbServiceDependenciesAdd.UseVisualStyleBackColor = true;
            BLbServiceDependenciesAdd.Click += new EventHandler(BLbServiceDependenciesAdd_Click);
            // 
            // label5
            // 
            label5.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label5.Location = new Point(8, 70);
            label5.Name = "label5";
            label5.Size = new Size(509, 23);
            label5.TabIndex = 12;
            label5.Text = "Dependências";
            label5.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // CbServiceDependencies
            // 
            CbServiceDependencies.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            CbServiceDependencies.FormattingEnabled = true;
            CbServiceDependencies.Location = new Point(8, 96);
            CbServiceDependencies.Name = "CbServiceDependencies";
            CbServiceDependencies.Size = new Size(475, 21);
            CbServiceDependencies.TabIndex = 11;
            CbServiceDependencies.KeyDown += new KeyEventHandler(CbServiceDependencies_KeyDown);
            // 
            // LbServiceDependencies
            // 
            LbServiceDependencies.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            LbServiceDependencies.FormattingEnabled = true;
            LbServiceDependencies.Location = new Point(8, 129);
            LbServiceDependencies.Name = "LbServiceDependencies";
            LbServiceDependencies.SelectionMode = SelectionMode.MultiExtended;
            LbServiceDependencies.Size = new Size(475, 121);
            LbServiceDependencies.TabIndex = 10;
            LbServiceDependencies.KeyDown += new KeyEventHandler(LbServiceDependencies_KeyDown);
            // 
            // panel1
            // 
            panel1.Controls.Add(ButtonVerify);
            panel1.Dock = DockStyle.Bottom;
            panel1.Location = new Point(0, 300);
            panel1.Name = "panel1";
            panel1.Size = new Size(533, 56);
            panel1.TabIndex = 12;
            // 
            // TcMain
            // 
            TcMain.Controls.Add(TpGeneral);
            TcMain.Controls.Add(TpService);
            TcMain.Dock = DockStyle.Fill;
            TcMain.Location = new Point(0, 0);
            TcMain.Name = "TcMain";
            TcMain.SelectedIndex = 0;
            TcMain.Size = new Size(533, 300);
            TcMain.TabIndex = 13;
            // 
            // TpGeneral
            // 
            TpGeneral.Controls.Add(label4);
            TpGeneral.Controls.Add(TbPathToDatabase);
            TpGeneral.Location = new Point(4, 22);
            TpGeneral.Name = "TpGeneral";
            TpGeneral.Padding = new Padding(3);
            TpGeneral.Size = new Size(525, 274);
            TpGeneral.TabIndex = 0;
            TpGeneral.Text = "Geral";
            TpGeneral.UseVisualStyleBackColor = true;
            // 
            // TpService
            // 
            TpService.Controls.Add(BLbServiceDependenciesRemove);
            TpService.Controls.Add(labelService);
            TpService.Controls.Add(BLbServiceDependenciesAdd);
            TpService.Controls.Add(TbServiceName);
            TpService.Controls.Add(label5);
            TpService.Controls.Add(LbServiceDependencies);
            TpService.Controls.Add(CbServiceDependencies);
            TpService.Location = new Point(4, 22);
            TpService.Name = "TpService";
            TpService.Padding = new Padding(3);
            TpService.Size = new Size(525, 274);
            TpService.TabIndex = 1;
            TpService.Text = "Serviço";
            TpService.UseVisualStyleBackColor = true;
            // 
            // ConfigView
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(533, 356);
            Controls.Add(TcMain);
            Controls.Add(panel1);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            Name = "ConfigView";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "ConfigView";
            panel1.ResumeLayout(false);
            TcMain.ResumeLayout(false);
            TpGeneral.ResumeLayout(false);
            TpGeneral.PerformLayout();
            TpService.ResumeLayout(false);
            TpService.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
