/*
 * Help window that shows the executing assembly's version on load, opens a web page from a
 * hyperlink, and closes on Escape or its button.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Reflection;

namespace Player.Windows
{
  public partial class HelpDialog : Window
  {
    public HelpDialog()
    {
      this.InitializeComponent();
    }

    #region // Handlers
    private void Hyperlink_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      Process.Start("http://exam-player.example/");
    }

    private void Window_KeyUp(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Escape)
        Close();
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
      Close();
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      // The version comes from the assembly file on disk, read via its location.
      versionText.Text = AssemblyName.GetAssemblyName(Assembly.GetExecutingAssembly().Location).Version.ToString();
    }
    #endregion
    }
}
