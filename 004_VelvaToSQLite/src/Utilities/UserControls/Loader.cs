/*
 * Shows "Loading" with dots that cycle once a second while its timer runs. Start attaches the tick
 * handler, resets the text, brings the control to the front and starts the timer; Stop reverses
 * these steps. Calls must alternate, since each Start adds one more handler.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace VelvaTo.SQLite.Utilities.UserControls
{
    public partial class Loader : UserControl
    {
        private const string myLabelBaseText = "Loading";

        public Loader()
        {
            InitializeComponent();
        }

        private void Timer1_Tick(object sender, EventArgs e)
        {
            timer1.Enabled = false;

            string dots = String.Empty;

            // Counts the dots in the current text: "Loading" becomes "Loading .", then "Loading
            // ..", then "Loading ...", and after three dots it becomes "Loading " with a trailing
            // space.
            switch (myLabel.Text.Count(c => c == '.'))
            {
                case 0:
                    dots = ".";
                    break;
                case 1:
                    dots = "..";
                    break;
                case 2:
                    dots = "...";
                    break;
                case 3:
                    dots = "";
                    break;
                default:
                    break;
            }

            myLabel.Text = $"{myLabelBaseText} {dots}";

            timer1.Enabled = true;
        }

        public void Start()
        {
            timer1.Tick += new EventHandler(Timer1_Tick);

            myLabel.Text = myLabelBaseText;
            timer1.Enabled = true;
            this.BringToFront();
            timer1.Start();
        }

        public void Stop()
        {
            timer1.Enabled = false;
            this.SendToBack();
            timer1.Stop();
            this.timer1.Tick -= new EventHandler(Timer1_Tick);
        }
    }
}
