/*
 * Gives the app's forms the same look: the app icon, centred on the screen, and the app name as
 * title until the form sets its own.
 */
using System.Windows.Forms;
using VelvaTo.SQLite.Interfaces;

namespace VelvaTo.SQLite.Utilities
{
    public class FormUtility
    {
        private readonly ISmartApp SmartApp;

        public FormUtility(ISmartApp smartApp)
        {
            SmartApp = smartApp;
        }

        public void Init(Form form)
        {
            form.Icon = Properties.Resources.sd_ico;
            form.StartPosition = FormStartPosition.CenterScreen;

            if (string.IsNullOrEmpty(form.Text))
                form.Text = SmartApp?._appName;
        }
    }
}
