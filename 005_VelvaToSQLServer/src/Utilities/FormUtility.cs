/*
 * Gives the app's forms the same look: centred on the screen, and the app name as title until the
 * form sets its own. (This provider carries no app icon.)
 */
using System.Windows.Forms;
using VelvaTo.SQLServer.Interfaces;

namespace VelvaTo.SQLServer.Utilities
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
            form.StartPosition = FormStartPosition.CenterScreen;

            if (string.IsNullOrEmpty(form.Text))
                form.Text = SmartApp?._appName;
        }
    }
}
