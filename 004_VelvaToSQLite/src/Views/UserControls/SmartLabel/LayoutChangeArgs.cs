/*
 * Carries the layout row the user picked to OnLayoutChange handlers.
 */
using System;
using System.Data;

namespace VelvaTo.SQLite.Views.UserControls.SmartLabel
{
    public class LayoutChangeArgs : EventArgs
    {
        public DataRowView SelectedLayout { get; set; }
    }
}
