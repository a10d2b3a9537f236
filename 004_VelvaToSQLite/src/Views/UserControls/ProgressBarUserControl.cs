/*
 * Shows a status label, a read-only multiline log box and a progress bar, and runs a caller's
 * action on a thread-pool thread through ProcessAsync. While awaiting ProcessAsync, the caller
 * uses the other methods to set the label, replace or append log text and move the bar. Those
 * methods touch the controls directly, so they must run on the UI thread, and code inside the
 * action has to marshal back to it.
 */
using System.Threading;
using System.Threading.Tasks;

namespace VelvaTo.SQLite.Views.UserControls
{
    public partial class ProgressBarUserControl : System.Windows.Forms.UserControl
    {
        public int ProgressBarStep { get; set; } = 1;
        public int ProgressBarMaximum { get; set; } = 50;

        public ProgressBarUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Cancellation is caught and discarded; any other exception from the action faults the
        /// returned task. The token stops the action only if it is already cancelled when Task.Run
        /// would start it; the action itself never receives it.
        /// </summary>
        public async Task ProcessAsync(System.Action actionToExecute, CancellationToken cancellationToken)
        {
            try
            {
                await Task.Run(() =>
                {
                    actionToExecute.Invoke();
                }, cancellationToken);
            }
            catch (System.OperationCanceledException)
            {
                
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public void LabelStatusProcessMessage(string message)
        {
            lStatus.Text = message;
        }

        public void ProgressBarProcessMessage(string message)
        {
            tbStatus.Text = message;
        }

        public void ProgressBarProcessAppendMessage(string message)
        {
            tbStatus.AppendText($"{message}{System.Environment.NewLine}");
        }

        public void ProgressBarSetMaximum(int maximum)
        {
            progressBar1.Maximum = maximum;
        }

        /// <summary>
        /// The bar's Value cannot exceed Maximum and throws ArgumentOutOfRangeException if it does,
        /// so set the maximum to the number of steps before incrementing.
        /// </summary>
        public void ProgressBarStepIncrement()
        {
            progressBar1.Value++;
        }

        public void ProgressBarSetStep(int step)
        {
            progressBar1.Step = step;
        }

        public void ProgressBarSetValue(int value)
        {
            progressBar1.Value = value;
        }
    }
}
