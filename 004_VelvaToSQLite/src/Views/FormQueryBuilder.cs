/*
 * A dialog for editing a SQL query, running it against the app's database and mapping each source
 * field to a column the query returns. On load, the mapping list is bound to the left grid, and
 * its Destination column is swapped for a drop-down. Testing runs the query, fills the result
 * grid, and fills the drop-down with the result's column headers. Saving re-runs the query, then
 * requires every field to have a destination before it stores the text in QuerySQL and closes with
 * OK.
 */
using VelvaTo.Core.Models;
using VelvaTo.SQLite.Interfaces;
using VelvaTo.SQLite.Utilities;
using VelvaTo.SQLite.Views.Component;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace VelvaTo.SQLite.Views
{
    public partial class FormQueryBuilder : Form
    {
        public ISmartApp SmartApp { get; set; }
        public string QuerySQLDefault { get; set; }
        public string QuerySQL { get; set; }
        /// <summary>
        /// The constructor keeps the caller's list itself, and IsFormValid writes destinations into
        /// those objects, so the caller sees the chosen mappings.
        /// </summary>
        public List<MappingField> MappingFields { get; private set; } = new List<MappingField>();
        /// <summary>
        /// Header texts from the last run that returned rows; this list is the drop-down's data
        /// source.
        /// </summary>
        public List<string> MappingFieldsDestination { get; private set; } = new List<string>();
        public FormQueryBuilder()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A null mapping list becomes an empty one. The query goes only into the text box;
        /// QuerySQL stays unset until a successful save.
        /// </summary>
        public FormQueryBuilder(ISmartApp smartApp, string querySQL, string querySQLDefault, List<MappingField> mappingFields)
            : this()
        {
            this.SmartApp = smartApp;
            this.MappingFields = mappingFields != null ? mappingFields
                : new List<MappingField>();
            this.QuerySQLDefault = querySQLDefault;
            this.TbSQL.Text = querySQL;
        }

        /// <summary>
        /// The text must start with "select" once comments are removed, and must not contain any
        /// listed command as a whole word. For example, a column named update_date passes, because
        /// the underscore is a word character and so leaves no boundary after "update". A quoted
        /// 'delete' fails.
        /// </summary>
        private bool IsSelectQuery(string sql)
        {
            string lowerSql = sql.ToLower().Trim();
            var commandExceptSelect = new[] {"insert","update","truncate","delete","drop"};
            lowerSql = RemoveSqlComments(lowerSql);
            
            if (lowerSql.StartsWith("select"))
            {
                foreach (var command in commandExceptSelect)
                {
                    if (System.Text.RegularExpressions.Regex.IsMatch(lowerSql, @"\b" + command + @"\b"))
                        return false;
                }
                return true;
            }
            return false;
        }

        private string RemoveSqlComments(string sql)
        {
            // Multiline lets $ match each line end, so a -- comment is removed only up to its own
            // line break.
            return System.Text.RegularExpressions.Regex.Replace(sql, @"--.*?$|/\*.*?\*/", string.Empty, System.Text.RegularExpressions.RegexOptions.Multiline);
        }

        private bool IsFormValid()
        {
            // The drop-down column has no DataPropertyName, so chosen values are copied by hand,
            // by row index. This relies on the grid rows matching MappingFields in order and
            // count. An empty cell yields a null destination.
            var list = DgvMappingFields.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Destination"].Value).ToList();

            for (int i = 0; i < MappingFields.Count; i++) 
            {
                MappingFields[i].Destination = list[i]?.ToString();
            }


            // All returns true for an empty list, so a query with no fields to map passes.
            bool hasValidDestination = MappingFields.All(mf => !string.IsNullOrEmpty(mf.Destination));
           
            if (!hasValidDestination)
            { 
                LMessage.ForeColor = Color.Red;
                LMessage.Text = "Todos os campos devem ser mapeados.";
                return hasValidDestination;
            }

            LMessage.ForeColor = Color.Blue;
            return hasValidDestination;
        }

        private bool IsSqlValid(string sql)
        {
            if (IsSelectQuery(sql)) 
            {
                try
                {
                    // A null table fails. An empty table passes but leaves the result grid and the
                    // drop-down choices as they were.
                    DataTable ds = new SQLUtility(SmartApp)
                                        .GetDataTable(sql, 15);

                    if (ds != null)
                    {
                        if (ds.Rows.Count > 0)
                        {
                            DgvResult.DataSource = ds;

                            this.MappingFieldsDestination.Clear();
                            for (int i = 0; i < DgvResult.Columns.Count; i++)
                            {
                                this.MappingFieldsDestination.Add(DgvResult.Columns[i].HeaderText);
                            }

                            ((DataGridViewComboBoxColumn)DgvMappingFields.Columns["Destination"]).DataSource = this.MappingFieldsDestination;
                            LMessage.Text = "Comando executado com sucesso.";
                            return true;
                        }
                        else
                        {
                            LMessage.Text = "Comando executado com sucesso, mas não retornou resultados.";
                            return true;
                        }
                    }
                    else
                    {
                        LMessage.Text = "Recordset nulo ou vazio.";
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    LMessage.Text = $"Erro ao executar query! {ex.Message}";
                    return false;
                }
            }
            else
            {
                LMessage.Text = "A consulta SQL não é um comando SELECT válido.";
                return false;
            }
        }

        private void LoadMappingFields()
        {

            // Only Destination becomes editable. Its drop-down has no choices until a test returns
            // rows.
            DgvMappingFields.DataSource = MappingFields;
            DgvMappingFields.ReadOnly = false;
            var columnSource = DgvMappingFields.Columns["Source"];
            columnSource.ReadOnly = true;
            columnSource.HeaderText = "Campo";
            DgvMappingFields.Columns.Remove("Destination");

            DgvMappingFields.Columns.Add(new DataGridViewComboBoxColumn
            {
                Name = "Destination",
                HeaderText = "Destino",
                ReadOnly = false,
            });
        }

        private void FormQuery_Load(object sender, EventArgs e)
        {
            LoadMappingFields(); 
        }

        private void BTest_Click(object sender, EventArgs e)
        {
            string sql = TbSQL.Text;
            // Only the test button recolours the message; IsSqlValid sets just its text.
            if (IsSqlValid(sql))
                LMessage.ForeColor = Color.Blue;
            else
                LMessage.ForeColor = Color.Red;
        }

        private void BSave_Click(object sender, EventArgs e)
        {
            string sql = TbSQL.Text;
            // Short-circuiting means mappings are checked only after the query runs again
            // successfully.
            if (IsSqlValid(sql) && IsFormValid()) 
            {
                this.QuerySQL = TbSQL.Text;
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        private void BCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void BDefaultQuery_Click(object sender, EventArgs e)
        {
            // Only the text is restored; the grids keep the previous run's data until the next
            // test.
            this.TbSQL.Text = this.QuerySQLDefault;
        }
    }
}
