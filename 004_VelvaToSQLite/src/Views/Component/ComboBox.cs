/*
 * Base drop-down that fills itself through the virtual Load, which subclasses override. Load runs
 * from the constructor when the shared SmartApp already exists and LoadOnInitialize is true. It
 * runs again whenever EventManagerController raises SmartAppReady, even when LoadOnInitialize is
 * false, until the control is disposed. An override can therefore run more than once on the same
 * control.
 */
using VelvaTo.Core.Controllers;
using VelvaTo.Core.Interfaces;
using VelvaTo.SQLite.Controllers;
using System;
using System.Windows.Forms;

namespace VelvaTo.SQLite.Views.Component
{
    public partial class ComboBox : System.Windows.Forms.ComboBox, ISmartAppComponent
    {
        protected const string _valueMember = "Value";
        protected const string _displayMember = "Text";

        private bool _loadOnInitialize = true;

        // SmartApp
        public ISmartApp SmartApp { get { return UnityController.SmartApp; } }

        // Load first line
        public bool AddEmptyLine { get; set; }
        public object AddEmptyLineValue { get; set; } = -1;
        public string AddEmptyLineText { get; set; } = string.Empty;
        public virtual bool LoadOnInitialize { get { return _loadOnInitialize; } set { _loadOnInitialize = value; } }
     
        public ComboBox()
        {
            InitializeComponent();

            // Subscribe event
            EventManagerController.SmartAppReady += SmartAppReady;
            Disposed += (s, e) => EventManagerController.SmartAppReady -= SmartAppReady;

            // Because Load and LoadOnInitialize are virtual, this reaches a subclass override
            // before that subclass's own constructor body has run.
            if (SmartApp != null && LoadOnInitialize)
            {
                Load();
            }
        }

        public ComboBox(System.ComponentModel.IContainer container) : this()
        {
            container.Add(this);
        }

        public virtual void Load() { }

        private void SmartAppReady(object sender, EventArgs e)
        {
            Load();
        }

        /// <summary>
        /// Enter moves focus to the next tab-stop control in the parent, wrapping to the first, as
        /// Tab would.
        /// </summary>
        private void ComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                this.Parent.SelectNextControl((Control)sender, true, true, true, true);
            }
        }
    }
}
