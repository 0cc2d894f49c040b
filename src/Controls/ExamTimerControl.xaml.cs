using System;
using System.Windows.Controls;

namespace Player.Controls
{
    public partial class ExamTimerControl : UserControl
    {

        /// <summary>
        /// Seconds left until the exam ends.
        /// </summary>
        public int timeToEnd = 0;

        public ExamTimerControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Counts one second down and shows the time left
        /// </summary>
        public void showValue()
        {
            timeToEnd--;
            timeText.Text = TimeSpan.FromSeconds(Math.Max(0, timeToEnd)).ToString(@"hh\:mm\:ss");
        }
    }
}
