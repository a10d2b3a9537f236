// Stand-in for NLog.Windows.Forms' MessageBoxTarget (the library is not served): shows each log
// event in a WinForms message box, the rendered Layout as text and the rendered Caption as title.
using System.Windows.Forms;
using NLog.Layouts;
using NLog.Targets;

namespace NLog.Windows.Forms
{
    [Target("MessageBox")]
    public sealed class MessageBoxTarget : TargetWithLayout
    {
        public Layout Caption { get; set; } = "NLog";

        protected override void Write(LogEventInfo logEvent)
        {
            MessageBox.Show(Layout.Render(logEvent), Caption?.Render(logEvent));
        }
    }
}
