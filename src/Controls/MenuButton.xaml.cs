/*
 * Gives a menu button a hover highlight: entering paints the background red and leaving restores
 * dark gray.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Player.Controls
{
    public partial class MenuButton : UserControl
    {

        /// <summary>
        /// Both colors are fully opaque (A = 255).
        /// </summary>
        private Color normalColor = new Color { A = 255, R = 33, G = 33, B = 33 };
        private Color hoverColor = new Color { A = 255, R = 190, G = 0, B = 0 };

        public MenuButton()
        {
            this.InitializeComponent();
        }

        void OnHoverEnter(object sender, MouseEventArgs e)
        {
            // A new brush is made on each enter and leave.
            Background = new SolidColorBrush(hoverColor);
        }

        void OnHoverLeave(object sender, MouseEventArgs e)
        {
            Background = new SolidColorBrush(normalColor);
        }
    }
}
