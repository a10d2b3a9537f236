/*
 * Moves each child panel of a user control into its own new white tab page, titled with the
 * panel's AccessibleName, and offers a helper to show or hide the tab control.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace VelvaTo.SQLServer.Utilities
{
	public static class TabControlUtility
	{
		public static void AddTabFromUC(ref TabControl tabControl, ref UserControl onFormUserControl)
		{
			List<Control> controlsModel = new List<Control>();
			// Copied first because adding a panel to a tab page removes it from the user control's
			// Controls, which would change that collection during enumeration.
			controlsModel.AddRange(onFormUserControl.Controls.OfType<Control>());
			// Every child must be a Panel, or the cast throws.
			foreach (Panel controlModel in controlsModel)
			{
				tabControl.TabPages.Add(controlModel.AccessibleName);
				tabControl.TabPages[tabControl.TabPages.Count - 1].BackColor = Color.White;
				tabControl.TabPages[tabControl.TabPages.Count - 1].Controls.Add(controlModel);

				controlModel.Left = 3;
				controlModel.Top = 6;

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
