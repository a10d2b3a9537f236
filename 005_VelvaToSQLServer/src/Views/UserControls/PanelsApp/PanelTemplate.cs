/*
 * Empty user control that only runs InitializeComponent when it is constructed.
 */
using System.Windows.Forms;

namespace VelvaTo.SQLServer.Views.UserControls.PanelsApp
{
    public partial class PanelTemplate : UserControl
    {
        public PanelTemplate()
        {
            InitializeComponent();
        }
    }
}
