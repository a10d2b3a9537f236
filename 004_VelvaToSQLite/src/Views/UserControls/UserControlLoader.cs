/*
 * Animates a "please wait" label while the control is alive. Its Load handler starts a pool-thread
 * loop that updates the label once per second through Invoke. The label's Tag carries the dot
 * count between ticks. ProcessAsync runs a given action on the thread pool, and disposing the
 * control cancels the animation loop.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace VelvaTo.SQLite.Views.UserControls
{
    public partial class UserControlLoader : UserControl
    {
        private CancellationTokenSource _cancellationTokenSource;
        private bool _isUpdatingText = false;
        private const string _defaultMessage = "Please wait";

        private void UpdateStatusText()
        {
            if (!_isUpdatingText)
                return;

            string loadingText = _defaultMessage;
            int currentCount;
            // Tag is null at first, so TryParse yields 0 and the first tick shows one dot. The
            // count runs 1, 2, 3, then 4 resets to 0, giving no dots.
            int.TryParse(lStatus.Tag?.ToString(), out currentCount);

            // The loop runs on a pool thread, so label changes are marshalled to the UI thread.
            Invoke(new MethodInvoker(() =>
            {
                currentCount++;

                if (currentCount > 3)
                {
                    currentCount = 0;
                }

                lStatus.Tag = currentCount;
                lStatus.Text = loadingText + new string('.', currentCount);

            }));
        }

        private void PrepareLoader()
        {
            _cancellationTokenSource = new CancellationTokenSource();
            _isUpdatingText = true;

            // The loop checks the token on each pass, so Cancel stops it within about a second.
            Task.Run(async () =>
            {
                while (!_cancellationTokenSource.Token.IsCancellationRequested)
                {
                    UpdateStatusText();
                    await Task.Delay(1000);
                }
            }, _cancellationTokenSource.Token);
        }


        public UserControlLoader() : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Cancellation is swallowed; any other exception from the action faults the returned task.
        /// A token that is already cancelled keeps the action from starting.
        /// </summary>
        public async Task ProcessAsync(Action actionToExecute, CancellationToken cancellationToken)
        {
            try
            {
                await Task.Run(() =>
                {
                    actionToExecute.Invoke();

                }, cancellationToken);

            }
            catch (OperationCanceledException)
            {

                return;
            }
            catch (Exception)
            {
                throw;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // Stops the status loop so it no longer invokes onto the control being disposed.
                _cancellationTokenSource?.Cancel();
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void UserControlLoader_Load(object sender, EventArgs e)
        {
            PrepareLoader();
        }
    }
}
