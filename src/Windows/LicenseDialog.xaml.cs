/*
 * Licence prompt whose buttons open the registration dialog through the main window, open a
 * decrypted web address, or close the prompt.
 */
using System.Diagnostics;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using Player.ServiceClasses;

namespace Player.Windows
{
  public partial class LicenseDialog : Window
  {
    #region // Static

    public static App CurrentApp
    {
      get { return Application.Current as Player.App; }
    }

    #endregion

    public LicenseDialog()
    {
      InitializeComponent();
    }

    #region // Handlers
    private void Button_Click_1(object sender, RoutedEventArgs e)
    {
      MainWindow mw = CurrentApp.MainWindow as MainWindow;

      // Calls the main window's About handler with null arguments, the same route as its own menu.
      mw.OnAboutClick(null, null);

      LicenseChecker mcd = new LicenseChecker();

      // A new LicenseChecker is consulted afterwards, and this prompt closes only when its
      // licenseData is non-empty; otherwise it stays open.
      if ("" != mcd.licenseData) Close();
    }

    private void Button_Click_2(object sender, RoutedEventArgs e)
    {
      Process.Start(UtilityHelpers.DecryptString("B+tIIS6/hgtD8biNq6v0g9bEW1Yb3RqHL8cWbXk3e7Ipq+PeiZdwIw=="));
    }

    private void Button_Click_3(object sender, RoutedEventArgs e)
    {
      Close();
    }
    #endregion
  }
}
