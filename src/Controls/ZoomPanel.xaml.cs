/*
 * Builds the panel's visual tree from its XAML markup when constructed.
 */
using System.Windows.Controls;

namespace Player.Controls
{
    public partial class ZoomPanel : UserControl
    {

        public ZoomPanel()
        {
            this.InitializeComponent();
        }
    }
}
