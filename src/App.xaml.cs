/*
 * Holds application-wide state that the windows reach through Application.Current cast to App. At
 * startup it joins the command-line arguments into one exam path. It then loads settings as JSON
 * from a file under the roaming application data folder, or writes the default settings there when
 * the file is absent. On exit the same path is overwritten with the current settings. Unhandled
 * dispatcher exceptions are serialized to JSON and passed to UtilityHelpers.ReportErrorAndExit.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using Newtonsoft.Json;
using Player.DataClasses;
using Player.ServiceClasses;

namespace Player
{
  public partial class App : Application
  {
    #region // Helpers

    public enum AppState : int
    {
      Stopped = 0,
      Running = 1
    }

    #endregion

    #region // Data

    public bool isStartedExam = false;

    public AppState CurrentState = AppState.Running;
    /// <summary>
    /// Starts at -1, and AboutDialog sets it back to -1 after an accepted registration.
    /// </summary>
    public int CurrentIndex = -1;
    public Test CurrentTest = new Test();
    public TestLoader testLoader = new TestLoader();
    /// <summary>
    /// Decrypted once, when the App instance is constructed.
    /// </summary>
    public string abcSymbols = UtilityHelpers.DecryptString("FPm9nqa6XHjrn/NfFwzIxWZRXIDzBxI0+WQv558lMmM=");

    public DispatcherTimer timer = new DispatcherTimer();

    public DataSettings dataSettings = new DataSettings();
    public string _lastSelectedExamPath = "";
    public string ExecutablePath = System.Reflection.Assembly.GetEntryAssembly().Location;
    public ObservableCollection<Question2> examQuestions = new ObservableCollection<Question2>();
    public ObservableCollection<Question2> dataInterestingQuestions = new ObservableCollection<Question2>();

    #endregion

    #region // Handlers
    private void Application_Startup(object sender, StartupEventArgs e)
    {
      // Hooked before the rest of startup so that later dispatcher exceptions reach the reporting
      // handler.
      Current.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(Current_DispatcherUnhandledException);

      #region // Move command line parameters to var

      // Arguments are joined with single spaces, so a path split at its spaces is rebuilt: "C:\My"
      // and "Exam.xml" give "C:\My Exam.xml" once the trailing space is trimmed.
      if (0 < e.Args.Length)
      {
        foreach (string one_arg in e.Args)
        {
          _lastSelectedExamPath += one_arg + " ";
        }

        _lastSelectedExamPath = _lastSelectedExamPath.Trim();
      }
      #endregion

      #region // .ini

      // A failure while reading, parsing or writing is ignored, and startup continues with
      // whatever dataSettings holds at that point.
      try
      {
        // Plain concatenation, so the decrypted suffix supplies any path separator;
        // Application_Exit_1 builds the identical path.
        string binPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + UtilityHelpers.DecryptString("I47lSoPMcQeYNIghqOQPIsxVUZ8R0jQ6");

        if (File.Exists(binPath))
        {
          string s = File.ReadAllText(binPath);

          dataSettings = JsonConvert.DeserializeObject<DataSettings>(s);
        }
        else
        {
          // On a first run the defaults are written, so the next start takes the read branch.
          string s = JsonConvert.SerializeObject(dataSettings);

          File.WriteAllText(binPath, s);
        }
      }
      catch (Exception)
      {
      }

      #endregion
    }

    void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
      SystemProfile st = new SystemProfile();

      // The whole exception object is stored as JSON in the profile before the report-and-exit
      // call.
      st.exceptionData = JsonConvert.SerializeObject(e.Exception);

      UtilityHelpers.ReportErrorAndExit(st);
    }

    /// <summary>
    /// Returns the creation time of a folder built from an environment variable plus a fixed
    /// suffix, and returns the current time when that folder does not exist.
    /// </summary>
    public DateTime GetInstallTime()
    {
      DateTime dtr = DateTime.Now;

      string s = Environment.GetEnvironmentVariable(UtilityHelpers.DecryptString("5faC2IgIN4M=")) + UtilityHelpers.DecryptString("gr1xf40RxcCnJyOd53/8MA==");

      if (Directory.Exists(s))
        dtr = Directory.GetCreationTime(s);

      return dtr;
    }

    /// <summary>
    /// Saves settings on every exit to the file read at startup; a write failure is ignored.
    /// </summary>
    private void Application_Exit_1(object sender, ExitEventArgs e)
    {
      #region // Write app. settings into ini-file
      try
      {
        string binPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + UtilityHelpers.DecryptString("I47lSoPMcQeYNIghqOQPIsxVUZ8R0jQ6");

        string s = JsonConvert.SerializeObject(dataSettings);

        File.WriteAllText(binPath, s);
      }
      catch (Exception)
      {
      }
      #endregion
    }
    #endregion
  }
}
