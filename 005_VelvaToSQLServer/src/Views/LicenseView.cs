/*
 * The licence-key dialog that the licence check opens when the app has no key or its licence is
 * refused. The key typed in is stored for the app; when checkLicense is set it is also checked with
 * the licence server, and a refusal is reported and keeps the dialog open.
 */
using VelvaTo.SQLServer.Controllers;
using VelvaTo.SQLServer.Interfaces;
using VelvaTo.SQLServer.Utilities;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VelvaTo.SQLServer.Views
{
    /// <summary>
    /// Builds a fixed-size dialog with a key box and one button, then fills the box with the key
    /// LicensingController has stored for the app. A click stores the trimmed key before any check.
    /// A blank key, or a key that Verify refuses while CheckLicense is set, shows a message and
    /// leaves DialogResult unset, so the dialog stays open. Otherwise DialogResult becomes OK. The
    /// click handler relies on SmartApp, which only the two-argument constructor sets.
    /// </summary>
    public class LicenseView : Form
    {
        #region Properties

        private ISmartApp SmartApp;

        private bool CheckLicense;

        #endregion

        #region Controls

        private Label LabelLicenseKey;
        private TextBox TbLicenseKey;
        private Button ButtonVerify;

        #endregion

        #region Constructors

        public LicenseView()
        {
            InitializeComponent();
            ButtonVerify.Text = VelvaTo.Core.Localization.Global.InfoVerify;
            LabelLicenseKey.Text = VelvaTo.Core.Localization.Global.InfoLicense;
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the controls exist before the title
        /// and key box are filled.
        /// </summary>
        public LicenseView(bool checkLicense, ISmartApp smartApp) : this()
        {
            SmartApp = smartApp;
            CheckLicense = checkLicense;

            new FormUtility(SmartApp).Init(this);

            // form title
            Text = SmartApp._appName + " - " + VelvaTo.Core.Localization.Global.InfoLicense;

            TbLicenseKey.Text = new LicensingController(SmartApp, false).GetLocalLicenseKey(SmartApp._appName);
        }

        #endregion

        #region Methods

        private void ButtonVerify_Click(object sender, EventArgs e)
        {
            var licenseKey = TbLicenseKey.Text.Trim();
            if (string.IsNullOrEmpty(licenseKey))
            {
                MessageBox.Show(VelvaTo.Core.Localization.Global.InfoLicenseNotValid, SmartApp._appName);
                return;
            }

            var licensing = new LicensingController(SmartApp, false);
            // Stored before verification, so a refused key is still kept and prefills the box next
            // time the dialog opens.
            licensing.SetLocalLicenseKey(SmartApp._appName, licenseKey);

            if (CheckLicense)
            {
                // Item1 tells whether the key was accepted; Item2 holds the reason appended to the
                // message.
                var verification = licensing.Verify(SmartApp._appName, licenseKey);
                if (!verification.Item1)
                {
                    MessageBox.Show(VelvaTo.Core.Localization.Global.InfoLicenseNotValid + ". " + verification.Item2, SmartApp._appName);
                    return;
                }
            }

            // On a form shown with ShowDialog, this closes it and returns OK to the caller.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// The AcceptButton set here lets Enter in the key box run the same click handler.
        /// </summary>
        private void InitializeComponent()
        {
            LabelLicenseKey = new Label();
            TbLicenseKey = new TextBox();
            ButtonVerify = new Button();
            SuspendLayout();
            // 
            // LabelLicenseKey
            // 
            LabelLicenseKey.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelLicenseKey.Location = new Point(12, 10);
            LabelLicenseKey.Name = "LabelLicenseKey";
            LabelLicenseKey.Size = new Size(509, 23);
            LabelLicenseKey.TabIndex = 0;
            LabelLicenseKey.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // TbLicenseKey
            // 
            TbLicenseKey.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            TbLicenseKey.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TbLicenseKey.Location = new Point(12, 36);
            TbLicenseKey.Name = "TbLicenseKey";
            TbLicenseKey.Size = new Size(509, 23);
            TbLicenseKey.TabIndex = 1;
            // 
            // ButtonVerify
            // 
            ButtonVerify.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            ButtonVerify.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonVerify.Location = new Point(12, 72);
            ButtonVerify.Name = "ButtonVerify";
            ButtonVerify.Size = new Size(509, 30);
            ButtonVerify.TabIndex = 2;
            ButtonVerify.UseVisualStyleBackColor = true;
            ButtonVerify.Click += new EventHandler(ButtonVerify_Click);
            // 
            // LicenseView
            // 
            AcceptButton = ButtonVerify;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(533, 114);
            Controls.Add(ButtonVerify);
            Controls.Add(TbLicenseKey);
            Controls.Add(LabelLicenseKey);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "LicenseView";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
