/*
 * Binds a ComboBox to a data source and gives it typed autocompletion. The suggestions come from
 * the values array, not from the bound items.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace VelvaTo.SQLite.Utilities
{
    public class ComponentUtility
    {
        public static void ConfigComboBoxAutoComplete(ComboBox comboBox, string valueMember, string displayMember, object dataSource, string[] values)
        {
            comboBox.ValueMember = valueMember;
            comboBox.DisplayMember = displayMember;
            comboBox.DataSource = dataSource;

            comboBox.AutoCompleteCustomSource = new AutoCompleteStringCollection();
            comboBox.AutoCompleteCustomSource.AddRange(values);
            // DropDown keeps the text box editable, which typed autocompletion needs.
            comboBox.DropDownStyle = ComboBoxStyle.DropDown;
            comboBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            comboBox.AutoCompleteSource = AutoCompleteSource.CustomSource;
        }
    }
}
