// Stand-in for SmartSettings (not served): builds a panel of labelled text boxes from models and reads their values back.
using SmartSettings.Common.Models;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SmartSettings.Win.Controllers
{
    public class GenerateForm
    {
        private const int _rowHeight = 30;
        private const int _labelWidth = 160;
        private const int _textBoxWidth = 300;

        /// <summary>
        /// One row per model: its label, then a text box holding its value (read-only when readOnly). The rows sit
        /// in one panel docked at the top of its parent.
        /// </summary>
        public Control GenerateLabelTexBoxControl(List<GenerateFormLabelTexBoxControlModel> models, bool readOnly)
        {
            var panel = new Panel { Dock = DockStyle.Top, Height = (models.Count * _rowHeight) + 12 };
            for (int i = 0; i < models.Count; i++)
            {
                int top = 8 + (i * _rowHeight);
                panel.Controls.Add(new Label { Text = models[i].label, Location = new Point(12, top + 3), Size = new Size(_labelWidth, 20) });
                panel.Controls.Add(new TextBox
                {
                    Name = models[i].label,
                    Text = models[i].value,
                    ReadOnly = readOnly,
                    Location = new Point(12 + _labelWidth, top),
                    Size = new Size(_textBoxWidth, 23),
                    TabIndex = i,
                    Tag = models[i].type
                });
            }
            return panel;
        }

        /// <summary>The label, type and current text of each text box of a generated panel, in their order.</summary>
        public List<GenerateFormLabelTexBoxControlModel> GetContentFromPanel(Panel panel)
        {
            return panel.Controls.OfType<TextBox>().OrderBy(t => t.TabIndex).Select(t => new GenerateFormLabelTexBoxControlModel
            {
                type = t.Tag is int type ? type : 0,
                label = t.Name,
                value = t.Text
            }).ToList();
        }
    }
}
