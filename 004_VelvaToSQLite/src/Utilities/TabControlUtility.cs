/*
 * Moves every panel of a user control onto a new page of a tab control, using the panel's
 * AccessibleName as the tab title. It also shows or hides that tab control.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace VelvaTo.SQLite.Utilities
{
    public static class TabControlUtility
    {
        public static void AddTabFromUC(ref TabControl tabControl, ref UserControl onFormUserControl)
        {
            List<Control> controlsPanel = new List<Control>();
            // Copied first because adding a panel to a tab page removes it from the user control's
            // Controls, which would break a loop over that collection.
            controlsPanel.AddRange(onFormUserControl.Controls.OfType<Control>());
            // Each direct child must be a Panel, or the cast in foreach throws
            // InvalidCastException.
            foreach (Panel loopPanel in controlsPanel)
            {
                tabControl.TabPages.Add(loopPanel.AccessibleName);
                tabControl.TabPages[tabControl.TabPages.Count - 1].BackColor = Color.White;
                tabControl.TabPages[tabControl.TabPages.Count - 1].Controls.Add(loopPanel);
                loopPanel.Left = 3;
                loopPanel.Top = 6;
                onFormUserControl.Width = 700;
                onFormUserControl.Height = 500;
            }
        }

        public static void Visibility(ref TabControl tabControl, bool visible)
        {
            tabControl.Visible = visible;
        }
    }
}
