/*
 * WinForms helpers that collect nested controls. GetDescendants lazily yields descendants of any
 * type, and GetAllControlsRecusrvive eagerly builds a list filtered to T.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace VelvaTo.SQLite.Utilities
{
    public static class ControlExtensions
    {
        public static IEnumerable<Control> GetDescendants(this Control control)
        {
            var controls = control.Controls.Cast<Control>();

            // Order is all direct children first, then each child's descendants in turn.
            return controls.Concat(controls.SelectMany(c => GetDescendants(c)));
        }

        public static IList<T> GetAllControlsRecusrvive<T>(Control control) where T : Control
        {
            var list = new List<T>();

            foreach (Control item in control.Controls)
            {
                if (item as T != null)
                {
                    list.Add((T)item);
                }
                // Recurses into every child, matching or not, so matches nested inside other
                // containers are found.
                list.AddRange(GetAllControlsRecusrvive<T>(item));
            }

            return list;
        }
    }
}
