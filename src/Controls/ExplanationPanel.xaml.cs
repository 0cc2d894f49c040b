using System.Windows;
using System.Windows.Controls;

namespace Player.Controls
{
    public partial class ExplanationPanel : UserControl
    {

        public ExplanationPanel()
        {
            this.InitializeComponent();
            textExplanation.Tag = 550;
        }

        /// <summary>
        /// Asks the owning window to reset the answer marks
        /// </summary>
        private void OnBackClick(object sender, RoutedEventArgs e)
        {

            // Does nothing unless the owner has stored a MainWindow in this panel's Tag.
            MainWindow mainWindow = Tag as MainWindow;

            if (null != mainWindow) mainWindow.ResetAnswerMarks();

        }
    }
}
