/*
 * Base of the project's user controls: a UserControl that reaches the running SmartApp the way the
 * project's components do, through UnityController.
 */
using VelvaTo.SQLite.Controllers;
using VelvaTo.SQLite.Interfaces;
using System.Windows.Forms;

namespace VelvaTo.SQLite.Views.UserControls.Abstract
{
    public class SmartAppUserControl : UserControl
    {
        public ISmartApp SmartApp { get { return UnityController.SmartApp; } }
    }
}
