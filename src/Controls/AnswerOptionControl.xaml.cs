using System.Windows;
using System.Windows.Controls;

namespace Player.Controls
{
    public partial class AnswerOptionControl : UserControl
    {

        public AnswerOptionControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Unticks both selectors and hides the right and wrong marks
        /// </summary>
        public void clear()
        {
            checkboxSelected.IsChecked = false;
            radiobuttonSelected.IsChecked = false;
            gridCheckMark.Visibility = Visibility.Collapsed;
            gridXMark.Visibility = Visibility.Collapsed;
        }
    }
}
