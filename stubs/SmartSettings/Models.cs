// Stand-in for SmartSettings (not served): the models its form generator reads and returns.
namespace SmartSettings.Common.Models
{
    /// <summary>One generated input: a label and a text box (type 0) holding value.</summary>
    public class GenerateFormLabelTexBoxControlModel
    {
        public int type { get; set; }
        public string label { get; set; }
        public string value { get; set; }
    }

    /// <summary>
    /// The parameters of a report query, filled by name from the generated inputs. The parameters a report names are
    /// not known here, so it declares none; a caller sets only properties it has.
    /// </summary>
    public class ListLabelItemQuery
    {
    }
}
