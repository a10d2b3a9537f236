/*
 * A Windows Forms dialog that edits an app's SQL Server connection settings, its service name and
 * the list of Windows services it depends on. The constructor that takes an ISmartApp fills the
 * fields from the app's current parameters, binds every installed service to the dependency combo
 * box and lists the saved dependencies. Enter or the + button adds the combo's entry, and Delete
 * or the - button removes the selected entries. Verify asks ConfigController to check the entered
 * settings and saves them locally with the service name and dependencies only when the status is
 * OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Net;
using System.ServiceProcess;
using System.Windows.Forms;
using VelvaTo.Core.Localization;
using VelvaTo.Core.Models;
using VelvaTo.Core.Utilities;
using VelvaTo.SQLServer.Controllers;
using VelvaTo.SQLServer.Interfaces;
using VelvaTo.SQLServer.Models;
using VelvaTo.SQLServer.Utilities;
using ConfigParameters = VelvaTo.SQLServer.Models.ConfigParameters;

namespace VelvaTo.SQLServer.Views
{
	public class ConfigView : Form
	{
		/// <summary>
		/// LoadServices preselects the first service whose name starts with this prefix, compared
		/// case-insensitively.
		/// </summary>
		private const string _ServiceHintName = "MSSQL";

		/// <summary>
		/// These two column names are shared by LoadDataTable, the combo box binding and the
		/// display lookup in AddDependency.
		/// </summary>
		private const string _ServiceNameColumn = "ServiceName";

		private const string _ServiceDisplayNameColumn = "DisplayName";

		private ISmartApp SmartApp;

		private IContainer components;

		private Button ButtonVerify;

		private Label lblServer;

		private TextBox TbServer;

		private Label lblDatabase;

		private TextBox TbDatabase;

		private CheckBox CbUseWindowsAuth;

		private CheckBox CbAutoCreateDatabase;

		private Label lblUsername;

		private TextBox TbUsername;

		private Label lblPassword;

		private TextBox TbPassword;

		private Label label4;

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

		public ConfigView()
		{
			InitializeComponent();
			// The button label comes from the localization resources and replaces the designer
			// text.
			ButtonVerify.Text = Global.InfoVerify;
		}

		public ConfigView(ISmartApp smartApp)
			: this()
		{
			SmartApp = smartApp;
			new FormUtility(SmartApp).Init(this);
			Text = SmartApp._appName + " - " + Global.InfoConfig + " API";
			// When Parameters is not a ConfigParameters, the cast gives null, so the text fields
			// receive null and both check boxes stay unchecked.
			ConfigParameters configParameters = SmartApp.Parameters as ConfigParameters;
			TbServer.Text = configParameters?.Server;
			TbDatabase.Text = configParameters?.Database;
			TbUsername.Text = configParameters?.Username;
			TbPassword.Text = configParameters?.Password;
			CbUseWindowsAuth.Checked = configParameters?.UseWindowsAuth ?? false;
			CbAutoCreateDatabase.Checked = configParameters?.AutoCreateDatabase ?? false;
			TbServiceName.Text = SmartApp._serviceName;
			LoadServices();
			LoadDependencies(SmartApp._serviceDependencies);
		}

		private void AddDependency()
		{
			string text = CbServiceDependencies.Text?.Trim();
			if (!string.IsNullOrEmpty(text) && !LbServiceDependencies.Items.Contains(text))
			{
				// With no row selected, SelectedValue is null, so the typed text becomes the
				// service name and its display text gets a "(Not found)" suffix.
				string serviceName = CbServiceDependencies.SelectedValue?.ToString() ?? text;
				string displayName = (CbServiceDependencies.SelectedItem as DataRowView)?[_ServiceDisplayNameColumn].ToString() ?? text + " (Not found)";
				// Duplicates are detected by service name, so one service cannot be listed twice
				// even under different display text.
				if (!string.IsNullOrEmpty(serviceName) && !LbServiceDependencies.Items.Cast<ListItem>().Any(i => i.ServiceName == serviceName))
				{
					LbServiceDependencies.Items.Add(new ListItem(serviceName, displayName));
				}
			}
		}

		private void LoadServices()
		{
			DataTable dataTable = LoadDataTable();
			CbServiceDependencies.DataSource = dataTable;
			CbServiceDependencies.DisplayMember = _ServiceDisplayNameColumn;
			CbServiceDependencies.ValueMember = _ServiceNameColumn;
			// DropDown style lets the user type names that are not in the list, while autocomplete
			// still suggests from the bound rows.
			CbServiceDependencies.DropDownStyle = ComboBoxStyle.DropDown;
			CbServiceDependencies.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
			CbServiceDependencies.AutoCompleteSource = AutoCompleteSource.ListItems;
			// Rows are sorted by display name, so the preselected service is the first prefix
			// match in that order.
			foreach (DataRow row in dataTable.Rows)
			{
				if (((string)row[_ServiceNameColumn]).StartsWith(_ServiceHintName, StringComparison.OrdinalIgnoreCase))
				{
					CbServiceDependencies.SelectedValue = row[_ServiceNameColumn];
					break;
				}
			}
		}

		private void LoadDependencies(IEnumerable<string> deps)
		{
			if (deps == null)
			{
				return;
			}
			// The services are fetched once and each saved name is matched case-insensitively.
			// Names with no matching service stay in the list with a "(Not found)" suffix, so they
			// are still saved.
			ServiceController[] services = ServiceController.GetServices();
			foreach (string dep in deps)
			{
				ServiceController svc = services.FirstOrDefault(s => s.ServiceName.Equals(dep, StringComparison.OrdinalIgnoreCase));
				if (svc != null)
				{
					LbServiceDependencies.Items.Add(new ListItem(svc.ServiceName, svc.ServiceName + " (" + svc.DisplayName + ")"));
				}
				else
				{
					LbServiceDependencies.Items.Add(new ListItem(dep, dep + " (Not found)"));
				}
			}
		}

		private static DataTable LoadDataTable()
		{
			DataTable dataTable = new DataTable();
			dataTable.Columns.Add(_ServiceNameColumn, typeof(string));
			dataTable.Columns.Add(_ServiceDisplayNameColumn, typeof(string));
			ServiceController[] services = ServiceController.GetServices();
			// Each row shows "name (display name)", the same format LoadDependencies uses, so
			// saved and newly added entries look alike.
			foreach (ServiceController serviceController in services.OrderBy(s => s.DisplayName))
			{
				dataTable.Rows.Add(serviceController.ServiceName, serviceController.ServiceName + " (" + serviceController.DisplayName + ")");
			}
			return dataTable;
		}

		private List<string> GetSelectedDependencies()
		{
			// Only service names are saved; the display text exists only for the list box.
			return (from ListItem i in LbServiceDependencies.Items
				select i.ServiceName).ToList();
		}

		private void ButtonVerify_Click(object sender, EventArgs e)
		{
			// The settings are taken straight from the fields, without trimming.
			ConfigParameters configParameters = new ConfigParameters
			{
				Server = TbServer.Text,
				Database = TbDatabase.Text,
				Username = TbUsername.Text,
				Password = TbPassword.Text,
				UseWindowsAuth = CbUseWindowsAuth.Checked,
				AutoCreateDatabase = CbAutoCreateDatabase.Checked
			};
			string serviceName = TbServiceName.Text;
			List<string> deps = GetSelectedDependencies();
			// When the status is not OK, nothing is saved and DialogResult is left unchanged.
			SmartResponse smartResponse = new ConfigController(SmartApp).Verify(configParameters);
			if (smartResponse.Status == HttpStatusCode.OK)
			{
				ConfigController.SetLocalConfig(configParameters, serviceName, deps);
				// Message boxes appear only when the license entry for this app name has EXE set.
				if (LicenseUtility.LicenseSettings.First((LicenseSettings x) => x.AppName == SmartApp._appName).EXE)
				{
					MessageBox.Show(Global.InfoConfigSaveWithSucess, SmartApp._appName);
				}
				DialogResult = DialogResult.OK;
			}
			else if (LicenseUtility.LicenseSettings.First((LicenseSettings x) => x.AppName == SmartApp._appName).EXE)
			{
				MessageBox.Show($"{Global.ErrorConfigInvalid}. Messsage: {smartResponse.Data}", SmartApp._appName);
			}
		}

		private void CbServiceDependencies_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				// Suppressing the key press keeps Enter from also being handled by the combo box
				// itself.
				e.SuppressKeyPress = true;
				AddDependency();
			}
		}

		private void LbServiceDependencies_KeyDown(object sender, KeyEventArgs e)
		{
			// The list uses MultiExtended selection, so Ctrl+A selects every entry.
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
				// Each removal shrinks SelectedItems, so the loop keeps taking index 0 until
				// nothing is selected.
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
			// This is the same removal loop that the Delete key runs in the list box handler.
			while (LbServiceDependencies.SelectedItems.Count > 0)
			{
				LbServiceDependencies.Items.Remove(LbServiceDependencies.SelectedItems[0]);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The Verify button sits in a panel docked to the bottom, and the tab control fills the
		/// rest with the connection tab and the service tab.
		/// </summary>
		private void InitializeComponent()
		{
			this.ButtonVerify = new Button();
			this.lblServer = new Label();
			this.TbServer = new TextBox();
			this.lblDatabase = new Label();
			this.TbDatabase = new TextBox();
			this.CbUseWindowsAuth = new CheckBox();
			this.CbAutoCreateDatabase = new CheckBox();
			this.lblUsername = new Label();
			this.TbUsername = new TextBox();
			this.lblPassword = new Label();
			this.TbPassword = new TextBox();
			this.label4 = new Label();
			this.TbServiceName = new TextBox();
			this.BLbServiceDependenciesRemove = new Button();
			this.BLbServiceDependenciesAdd = new Button();
			this.label5 = new Label();
			this.CbServiceDependencies = new ComboBox();
			this.LbServiceDependencies = new ListBox();
			this.panel1 = new Panel();
			this.TcMain = new TabControl();
			this.TpGeneral = new TabPage();
			this.TpService = new TabPage();
			this.panel1.SuspendLayout();
			this.TcMain.SuspendLayout();
			this.TpGeneral.SuspendLayout();
			this.TpService.SuspendLayout();
			this.SuspendLayout();
			// ButtonVerify
			this.ButtonVerify.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.ButtonVerify.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.ButtonVerify.Location = new Point(12, 14);
			this.ButtonVerify.Name = "ButtonVerify";
			this.ButtonVerify.Size = new Size(509, 30);
			this.ButtonVerify.TabIndex = 0;
			this.ButtonVerify.Text = "Verificar";
			this.ButtonVerify.UseVisualStyleBackColor = true;
			this.ButtonVerify.Click += new EventHandler(this.ButtonVerify_Click);
			// lblServer
			this.lblServer.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.lblServer.Location = new Point(8, 10);
			this.lblServer.Name = "lblServer";
			this.lblServer.Size = new Size(400, 23);
			this.lblServer.TabIndex = 0;
			this.lblServer.Text = "Servidor SQL";
			// TbServer
			this.TbServer.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.TbServer.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.TbServer.Location = new Point(8, 36);
			this.TbServer.Name = "TbServer";
			this.TbServer.Size = new Size(509, 23);
			this.TbServer.TabIndex = 1;
			// lblDatabase
			this.lblDatabase.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.lblDatabase.Location = new Point(8, 68);
			this.lblDatabase.Name = "lblDatabase";
			this.lblDatabase.Size = new Size(400, 23);
			this.lblDatabase.TabIndex = 2;
			this.lblDatabase.Text = "Base de Dados";
			// TbDatabase
			this.TbDatabase.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.TbDatabase.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.TbDatabase.Location = new Point(8, 94);
			this.TbDatabase.Name = "TbDatabase";
			this.TbDatabase.Size = new Size(509, 23);
			this.TbDatabase.TabIndex = 3;
			// CbUseWindowsAuth
			this.CbUseWindowsAuth.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.CbUseWindowsAuth.Location = new Point(8, 128);
			this.CbUseWindowsAuth.Name = "CbUseWindowsAuth";
			this.CbUseWindowsAuth.Size = new Size(220, 23);
			this.CbUseWindowsAuth.TabIndex = 4;
			this.CbUseWindowsAuth.Text = "Autenticação Windows";
			this.CbUseWindowsAuth.UseVisualStyleBackColor = true;
			// CbAutoCreateDatabase
			this.CbAutoCreateDatabase.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.CbAutoCreateDatabase.Location = new Point(234, 128);
			this.CbAutoCreateDatabase.Name = "CbAutoCreateDatabase";
			this.CbAutoCreateDatabase.Size = new Size(283, 23);
			this.CbAutoCreateDatabase.TabIndex = 5;
			this.CbAutoCreateDatabase.Text = "Criar base de dados se não existir";
			this.CbAutoCreateDatabase.UseVisualStyleBackColor = true;
			// lblUsername
			this.lblUsername.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.lblUsername.Location = new Point(8, 158);
			this.lblUsername.Name = "lblUsername";
			this.lblUsername.Size = new Size(400, 23);
			this.lblUsername.TabIndex = 6;
			this.lblUsername.Text = "Username";
			// TbUsername
			this.TbUsername.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.TbUsername.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.TbUsername.Location = new Point(8, 184);
			this.TbUsername.Name = "TbUsername";
			this.TbUsername.Size = new Size(509, 23);
			this.TbUsername.TabIndex = 7;
			// lblPassword
			this.lblPassword.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.lblPassword.Location = new Point(8, 216);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new Size(400, 23);
			this.lblPassword.TabIndex = 8;
			this.lblPassword.Text = "Password";
			// TbPassword
			this.TbPassword.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.TbPassword.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.TbPassword.Location = new Point(8, 242);
			this.TbPassword.Name = "TbPassword";
			this.TbPassword.PasswordChar = '*';
			this.TbPassword.Size = new Size(509, 23);
			this.TbPassword.TabIndex = 9;
			// label4
			this.label4.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.label4.Location = new Point(8, 12);
			this.label4.Name = "label4";
			this.label4.Size = new Size(509, 23);
			this.label4.TabIndex = 9;
			this.label4.Text = "Nome (opcional)";
			this.label4.TextAlign = ContentAlignment.MiddleLeft;
			// TbServiceName
			this.TbServiceName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.TbServiceName.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.TbServiceName.Location = new Point(8, 41);
			this.TbServiceName.MaxLength = 70;
			this.TbServiceName.Name = "TbServiceName";
			this.TbServiceName.Size = new Size(509, 23);
			this.TbServiceName.TabIndex = 8;
			// BLbServiceDependenciesRemove
			this.BLbServiceDependenciesRemove.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.BLbServiceDependenciesRemove.Location = new Point(489, 129);
			this.BLbServiceDependenciesRemove.Name = "BLbServiceDependenciesRemove";
			this.BLbServiceDependenciesRemove.Size = new Size(28, 23);
			this.BLbServiceDependenciesRemove.TabIndex = 14;
			this.BLbServiceDependenciesRemove.Text = "-";
			this.BLbServiceDependenciesRemove.UseVisualStyleBackColor = true;
			this.BLbServiceDependenciesRemove.Click += new EventHandler(this.BLbServiceDependenciesRemove_Click);
			// BLbServiceDependenciesAdd
			this.BLbServiceDependenciesAdd.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.BLbServiceDependenciesAdd.Location = new Point(489, 95);
			this.BLbServiceDependenciesAdd.Name = "BLbServiceDependenciesAdd";
			this.BLbServiceDependenciesAdd.Size = new Size(28, 21);
			this.BLbServiceDependenciesAdd.TabIndex = 13;
			this.BLbServiceDependenciesAdd.Text = "+";
			this.BLbServiceDependenciesAdd.UseVisualStyleBackColor = true;
			this.BLbServiceDependenciesAdd.Click += new EventHandler(this.BLbServiceDependenciesAdd_Click);
			// label5
			this.label5.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.label5.Location = new Point(8, 70);
			this.label5.Name = "label5";
			this.label5.Size = new Size(509, 23);
			this.label5.TabIndex = 12;
			this.label5.Text = "Dependências";
			this.label5.TextAlign = ContentAlignment.MiddleLeft;
			// CbServiceDependencies
			this.CbServiceDependencies.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.CbServiceDependencies.FormattingEnabled = true;
			this.CbServiceDependencies.Location = new Point(8, 96);
			this.CbServiceDependencies.Name = "CbServiceDependencies";
			this.CbServiceDependencies.Size = new Size(475, 21);
			this.CbServiceDependencies.TabIndex = 11;
			this.CbServiceDependencies.KeyDown += new KeyEventHandler(this.CbServiceDependencies_KeyDown);
			// LbServiceDependencies
			this.LbServiceDependencies.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.LbServiceDependencies.FormattingEnabled = true;
			this.LbServiceDependencies.Location = new Point(8, 129);
			this.LbServiceDependencies.Name = "LbServiceDependencies";
			this.LbServiceDependencies.SelectionMode = SelectionMode.MultiExtended;
			this.LbServiceDependencies.Size = new Size(475, 121);
			this.LbServiceDependencies.TabIndex = 10;
			this.LbServiceDependencies.KeyDown += new KeyEventHandler(this.LbServiceDependencies_KeyDown);
			// panel1
			this.panel1.Controls.Add(this.ButtonVerify);
			this.panel1.Dock = DockStyle.Bottom;
			this.panel1.Location = new Point(0, 300);
			this.panel1.Name = "panel1";
			this.panel1.Size = new Size(533, 56);
			this.panel1.TabIndex = 12;
			// TcMain
			this.TcMain.Controls.Add(this.TpGeneral);
			this.TcMain.Controls.Add(this.TpService);
			this.TcMain.Dock = DockStyle.Fill;
			this.TcMain.Location = new Point(0, 0);
			this.TcMain.Name = "TcMain";
			this.TcMain.SelectedIndex = 0;
			this.TcMain.Size = new Size(533, 300);
			this.TcMain.TabIndex = 13;
			// TpGeneral
			this.TpGeneral.Controls.Add(this.lblServer);
			this.TpGeneral.Controls.Add(this.TbServer);
			this.TpGeneral.Controls.Add(this.lblDatabase);
			this.TpGeneral.Controls.Add(this.TbDatabase);
			this.TpGeneral.Controls.Add(this.CbUseWindowsAuth);
			this.TpGeneral.Controls.Add(this.CbAutoCreateDatabase);
			this.TpGeneral.Controls.Add(this.lblUsername);
			this.TpGeneral.Controls.Add(this.TbUsername);
			this.TpGeneral.Controls.Add(this.lblPassword);
			this.TpGeneral.Controls.Add(this.TbPassword);
			this.TpGeneral.Location = new Point(4, 22);
			this.TpGeneral.Name = "TpGeneral";
			this.TpGeneral.Padding = new Padding(3);
			this.TpGeneral.Size = new Size(525, 274);
			this.TpGeneral.TabIndex = 0;
			this.TpGeneral.Text = "Geral";
			this.TpGeneral.UseVisualStyleBackColor = true;
			// TpService
			this.TpService.Controls.Add(this.BLbServiceDependenciesRemove);
			this.TpService.Controls.Add(this.label4);
			this.TpService.Controls.Add(this.BLbServiceDependenciesAdd);
			this.TpService.Controls.Add(this.TbServiceName);
			this.TpService.Controls.Add(this.label5);
			this.TpService.Controls.Add(this.LbServiceDependencies);
			this.TpService.Controls.Add(this.CbServiceDependencies);
			this.TpService.Location = new Point(4, 22);
			this.TpService.Name = "TpService";
			this.TpService.Padding = new Padding(3);
			this.TpService.Size = new Size(525, 274);
			this.TpService.TabIndex = 1;
			this.TpService.Text = "Serviço";
			this.TpService.UseVisualStyleBackColor = true;
			// ConfigView
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(533, 356);
			this.Controls.Add(this.TcMain);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Name = "ConfigView";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "ConfigView";
			this.panel1.ResumeLayout(false);
			this.TcMain.ResumeLayout(false);
			this.TpGeneral.ResumeLayout(false);
			this.TpGeneral.PerformLayout();
			this.TpService.ResumeLayout(false);
			this.TpService.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
