/*
 * Registration dialog. On load a BackgroundWorker downloads a test reply, and the submit button is
 * enabled only when that reply equals an expected string. Submitting, by button or Return key,
 * sends the user name, email and current time to a remote address and passes the reply to
 * LicenseChecker.ValidateKey. An even result writes a Base64 serial to a file under application
 * data, hides the main window's activate button and closes the dialog. An odd result shows an
 * error message.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Player.ServiceClasses;

namespace Player.Windows
{
  public partial class AboutDialog : Window
  {
    #region // Static

    public static App CurrentApp
    {
      // The as cast yields null when the running application is not Player.App.
      get { return Application.Current as Player.App; }
    }

    #endregion

    public AboutDialog()
    {
      this.InitializeComponent();
    }

    #region // Handlers
    private void Button_Click(object sender, RoutedEventArgs e)
    {
      Close();
    }

    private void Button_Click_1(object sender, RoutedEventArgs e)
    {
      #region // Prepare
      // Clears any earlier error message and shows the busy image before the blocking download.
      messageText.Text = "";
      busyImage.Visibility = Visibility.Visible;

      string s = "";

      try
      {
        // Any download failure leaves s empty, and that empty string is what ValidateKey receives.
        WebClient wc = new WebClient();

        s = wc.DownloadString(
          UtilityHelpers.DecryptString("WJ3ozwwLeMGdHrWY8Sdb/Wm/mOZ6oGFzauNx+ohJ+jQ3aq5zgg9aY1kiZNw275x03hp9FFNiyhM=") +
          userNameTextBox.Text.Trim() + UtilityHelpers.DecryptString("rddXuo/xuSMHbzrr9vkAiA==") + emailTextBox.Text.Trim() + 
          UtilityHelpers.DecryptString("rddXuo/xuSN/xQFxq+L8yr7/Sby1WzVIuDENB4y3KkU=") + DateTime.Now.ToString());
      }
      catch (Exception)
      {
      }

      // Keeps the last 32 characters only when the reply is longer than 32. A 40-character reply
      // yields characters 8 to 39, and a reply of 32 characters or fewer yields "".
      string ss = 32 < s.Length ? s.Substring(s.Length - 32, 32) : "";

      LicenseChecker mcd = new LicenseChecker();

      int result = mcd.ValidateKey(s);
      #endregion

      // Only an even result is accepted: 0 or 2 pass, 1 fails.
      if (0 == result % 2)
      {
        #region // Make serial data
        string ttt = UtilityHelpers.EncodeBase64(userNameTextBox.Text.Trim(), Encoding.Unicode);
        string uuu = mcd.ComputeMd5Hex(emailTextBox.Text.Trim());
        // The serial depends on this machine's Documents path, OS version string and processor
        // count, each hashed to MD5 hex.
        string vvv = mcd.ComputeMd5Hex(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
        string www = mcd.ComputeMd5Hex(Environment.OSVersion.VersionString);
        string xxx = mcd.ComputeMd5Hex(Environment.ProcessorCount.ToString());

        // The same decrypted separator follows the encoded name and the reply tail; the hashes and
        // system serial are appended directly, and the whole string is Base64-encoded as UTF-16.
        string yyy = UtilityHelpers.EncodeBase64(ttt + UtilityHelpers.DecryptString("J1KtX8Oo1Y4=") + ss + UtilityHelpers.DecryptString("J1KtX8Oo1Y4=") + uuu + vvv + www + xxx + LicenseChecker.GetSystemSerial(), Encoding.Unicode);
        #endregion

        string _aaa = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

        // When the application data folder is missing, no serial file is written, but the dialog
        // still closes below.
        if (Directory.Exists(_aaa))
        {
          #region // Append subfolder if it's absent
          _aaa += UtilityHelpers.DecryptString("I47lSoPMcQc2VampPh/HYA==");

          if (!Directory.Exists(_aaa)) Directory.CreateDirectory(_aaa);
          #endregion

          #region // Make serial file
          _aaa += UtilityHelpers.DecryptString("bYqQ15QIA96x5xtK/07r6Q==");

          // An existing serial file is deleted so that only the new serial remains.
          if (File.Exists(_aaa)) File.Delete(_aaa);

          StreamWriter sw = new StreamWriter(_aaa);
          sw.Write(yyy);
          sw.Close();
          #endregion

          #region // Set working mode
          MainWindow mw = CurrentApp.MainWindow as MainWindow;

          mw.ActivateButton.Visibility = Visibility.Collapsed;
          CurrentApp.CurrentIndex = -1;
          #endregion
        }

        Close();
      }
      else
      {
        messageText.Text = Player.Properties.Resources.InvalidRegistrationCodeEntered;
      }

      // Runs on both branches, including after Close on the accepted path.
      busyImage.Visibility = Visibility.Hidden;
    }

    private void Hyperlink_Click(object sender, RoutedEventArgs e)
    {
      Process.Start(UtilityHelpers.DecryptString("R4adJMeDKaNITJ5Jy/QDmH6IpJwXKMovw8zYHPQFccZsCjJPLzpBqGeyh0yYR0f5"));
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      userNameTextBox.Focus();
      CheckConnection();
    }

    /// <summary>
    /// Runs the download off the UI thread; RunWorkerCompleted then updates the controls.
    /// </summary>
    private void CheckConnection()
    {
      busyImage.Visibility = Visibility.Visible;
      statusText.Text = Properties.Resources.TextCheckingInternetConnection;
      statusText.Foreground = new SolidColorBrush(Colors.Black);

      BackgroundWorker bw = new BackgroundWorker();
      bw.DoWork += new DoWorkEventHandler(bw_DoWork);
      bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
      bw.RunWorkerAsync();
    }

    private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      busyImage.Visibility = Visibility.Hidden;
      string s = e.Result as string;

      // e.Result stays null when the download threw, so the comparison fails and submit stays
      // disabled.
      if (UtilityHelpers.DecryptString("rx+Z3R60U2w=") == s) // Response received - Ok
      {
        statusText.Text = Properties.Resources.TextCheckingInternetConnection_Detected;
        statusText.Foreground = new SolidColorBrush(Colors.DarkGreen);
        submitButton.IsEnabled = true;
      }
      else
      {
        statusText.Text = Properties.Resources.TextCheckingInternetConnection_NotDetected;
        statusText.Foreground = new SolidColorBrush(Colors.DarkRed);
        submitButton.IsEnabled = false;
      }
    }

    void bw_DoWork(object sender, DoWorkEventArgs e)
    {
      try
      {
        WebClient wc = new WebClient();

        // Exceptions are swallowed here, so a failed request is seen only as a null Result.
        e.Result = wc.DownloadString(UtilityHelpers.DecryptString("WJ3ozwwLeMGdHrWY8Sdb/Wm/mOZ6oGFzO8brxD40CqU8hhzeA/4IhR9XeDLuP3EU")); // just test
      }
      catch (Exception)
      {
      }
    }

    private void Window_KeyUp(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Escape)
      {
        Close();
      }

      if (e.Key == Key.Return)
      {
        // Return runs the same registration path as the submit button, passing null args that
        // Button_Click_1 never reads.
        Button_Click_1(sender, null);
      }
    }
    #endregion
    }
}
