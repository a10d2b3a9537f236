/*
 * Dialog that builds one labelled text box per field name and turns the entries into SQL variable
 * declarations and into matching properties of ListLabelItemQuery. FieldList must be set before
 * the form loads. The load handler builds the inputs. Continuar collects them, fills both outputs
 * and closes with OK, and Sair closes with Cancel.
 */
using Newtonsoft.Json;
using VelvaTo.Core.Models;
using SmartSettings.Common.Models;
using SmartSettings.Win.Controllers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace VelvaTo.SQLite.Views.UserControls.SmartLabel
{
    public partial class ReportToolAbstractTestParameters : Form
    {
        public string FieldList { get; set; }
        public string DeclarationQueryString { get; set; }
        public ListLabelItemQuery ListLabelItemQuery { get; set; } = new ListLabelItemQuery();

        public ReportToolAbstractTestParameters()
        {
            InitializeComponent();
        }

        public ReportToolAbstractTestParameters(string fieldList) : this()
        {
            FieldList = fieldList;
        }

        private void ReportToolAbstractTestParameters_Load(object sender, EventArgs e)
        {
            var fieldList = FieldList.Split(',');
            
            // Each comma-separated name becomes a JSON entry of type 0 with an empty value, so
            // "Code, Name" becomes
            // [{"type":0,"label":"Code","value":""},{"type":0,"label":"Name","value":""}].
            var fieldsJson = "[" + string.Join(",", fieldList.Select((label) => {
                return $@"{{""type"":0,""label"":""{label.Trim()}"",""value"":""""}}";
            })) + "]";

            var generateForm = new GenerateForm();
            pParameters.Controls.Add(generateForm.GenerateLabelTexBoxControl(JsonConvert.DeserializeObject<List<GenerateFormLabelTexBoxControlModel>>(fieldsJson), false));
        }

        private void CloseForm(DialogResult dialogResult)
        {
            this.DialogResult = dialogResult;
            this.Close();
        }

        private void buttonNext_Click(object sender, EventArgs e)
        {
            // Reset first so a repeated click does not append to earlier declarations.
            DeclarationQueryString = string.Empty;

            var generateForm = new GenerateForm();
            // Reads the first panel in pParameters, which is the one the load handler added.
            generateForm.GetContentFromPanel(pParameters.Controls.OfType<Panel>().FirstOrDefault()).ForEach(field =>
            {
                // Single quotes are doubled so the value stays inside its SQL literal: it's
                // becomes 'it''s'.
                DeclarationQueryString += $"DECLARE @{field.label} VARCHAR(MAX) = '{field.value?.Replace("'", "''")}';" + System.Environment.NewLine;
                // Each label must name a public property of ListLabelItemQuery that accepts a
                // string value.
                ListLabelItemQuery.GetType().GetProperty(field.label).SetValue(ListLabelItemQuery, field.value);
            });

            CloseForm(DialogResult.OK);
        }

        private void buttonQuit_Click(object sender, EventArgs e)
        {
            CloseForm(DialogResult.Cancel);
        }
    }
}
