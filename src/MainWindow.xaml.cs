using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Microsoft.Win32;
using System.Net;
using System.Reflection;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using Newtonsoft.Json;
using Player.Windows;
using Player.DataClasses;
using Player.ServiceClasses;
using Player.Properties;
using Player.Controls;

namespace Player
{
	// Klasa okna głównego
	public partial class MainWindow : System.Windows.Window
	{
		// Bieżące pytanie
		private Question2 currentQuestion = null;

		// Konstruktor okna
		public MainWindow()
		{
			// Zainicjuj komponenty
			InitializeComponent();

			// Ukryj elementy menu
			AllQuestionsButton.Visibility = Visibility.Collapsed;
			RetakeExamButton.Visibility = Visibility.Collapsed;
			EndExamButton.Visibility = Visibility.Collapsed;
			// The activate button is shown only by MainWindow_Loaded, when no license data is
			// present even after the license dialog.
			ActivateButton.Visibility = Visibility.Collapsed;
			ExamMenuPanel.Visibility = Visibility.Collapsed;
			// FinishExam shows the results, and StartExam hides them again.
			ResultsView.Visibility = Visibility.Collapsed;

			// Wyświetl separatory
			EndExamButton.separator.Visibility = Visibility.Visible;
			// MainWindow_Loaded hides these two separators when the activate button is shown with
			// its own separator.
			RetakeExamButton.separator.Visibility = Visibility.Visible;

			// Ustal teksty przycisków
			AllQuestionsButton.textLabel.Text = Player.Properties.Resources.Button_AllQuestions;
			RetakeExamButton.textLabel.Text = Player.Properties.Resources.Button_RetakeExam;
			EndExamButton.textLabel.Text = Player.Properties.Resources.Button_EndExam;
			ActivateButton.textLabel.Text = Player.Properties.Resources.Button_ActivateIt;

			// Wyświetl ikony przycisków
			EndExamButton.iconEndExam.Visibility = Visibility.Visible;
			// Each button control has several icons, and only the one for its own action is made
			// visible.
			AllQuestionsButton.iconAllQuestions.Visibility = Visibility.Visible;
			RetakeExamButton.iconRetakeExam.Visibility = Visibility.Visible;
			ActivateButton.iconActivate.Visibility = Visibility.Visible;
		}

		// Właściwość obiektu - bieżąca aplikacja
		public static App CurrentApp
		{
			// Every member that needs application state goes through this cast. It assumes the
			// running Application is an App.
			get
			{
				// Zwróć obiekt
				return (App)System.Windows.Application.Current;
			}
		}

		// Zdefiniuj metodę - rozpoczęcia pracy okna
		private void MainWindow_Loaded(object sender, RoutedEventArgs e)
		{
			// Ustal wartość
			CurrentApp.timer.Interval = new TimeSpan(0, 0, 1);
			// Przypisz metodę do zdarzenia
			CurrentApp.timer.Tick += new EventHandler(timer_Tick);

			// Ukryj zawartość okna
			ResetQuestionViews();
			// Wyświetl informację o ładowaniu egzaminu
			LoadingView.textLoadExam.Text = Player.Properties.Resources.Text_LoaginExam;
			// Wyświetl informację o ładowaniu egzaminu
			ShowTextLoadExam();

			// The value is written by Window_Closing as (int)WindowState. It is applied only when
			// the read succeeds, so with no stored value the state from XAML stays. The cast does
			// not check the range.
			int intValue = 0;
			// Sprawdź czy udało się odczytać wartość z rejestru
			if (Player.ServiceClasses.UtilityHelpers.TryReadRegistryValue<int>(RegistryHive.CurrentUser,
				Player.ServiceClasses.UtilityHelpers.DecryptString("Y7GmFcRqcz+W9Vh3en7h9uFro+Khfmwph9r1zEYZei9YVJXya9HNmM4qkwMx7GSu"),
				Player.ServiceClasses.UtilityHelpers.DecryptString("t3jCEck3R6k="),
				RegistryValueKind.DWord, out intValue))
			{
				// Ustal parametr
				WindowState = (WindowState)intValue;
			}

			// Utwórz obiekt
			System.ComponentModel.BackgroundWorker bw = new System.ComponentModel.BackgroundWorker();
			// Przypisz metodę do zdarzenia
			bw.DoWork += new System.ComponentModel.DoWorkEventHandler(bw_DoWork);
			// Przypisz metodę do zdarzenia
			bw.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
			// Uruchom zadanie asynchronicznie
			bw.RunWorkerAsync();

			// Utwórz zmienną
			Player.ServiceClasses.LicenseChecker licenseChecker1 = new Player.ServiceClasses.LicenseChecker();
			// Sprawdź wartość
			if ("" == licenseChecker1.licenseData)
			{
				// Sprawdź warunek
				if (0 <= (DateTime.Now - CurrentApp.GetInstallTime()).Days)
				{
					// Utwórz obiekt
					LicenseDialog licenseDialog = new LicenseDialog();
					// Ustal właściciela
					licenseDialog.Owner = this;
					// Uruchom okno modalnie
					licenseDialog.ShowDialog();

					// Utwórz zmienną
					Player.ServiceClasses.LicenseChecker licenseChecker2 = new Player.ServiceClasses.LicenseChecker();
					// Sprawdź wartość
					if ("" == licenseChecker2.licenseData)
					{
						// Ukryj element
						EndExamButton.separator.Visibility = Visibility.Collapsed;
						// Ukryj element
						RetakeExamButton.separator.Visibility = Visibility.Collapsed;
						// Wyświetl element
						ActivateButton.Visibility = Visibility.Visible;
						// Wyświetl określony element
						ActivateButton.separator.Visibility = Visibility.Visible;

						// Ustal parametr
						CurrentApp.CurrentIndex = 5;
					}
					else
					{
						// Ukryj element
						ActivateButton.Visibility = Visibility.Collapsed;
					}
				}
			}
			else
			{
				// Ukryj element
				ActivateButton.Visibility = Visibility.Collapsed;
			}

			// Sprawdź czy istnieje plik
			if (System.IO.File.Exists(CurrentApp._lastSelectedExamPath))
				// Wczytaj dane
				CurrentApp.testLoader.LoadDataFromFile(CurrentApp._lastSelectedExamPath);
			else
			{
				// Utwórz obiekt
				OpenFileDialog openFileDialog = new OpenFileDialog();
				// Ustal wartość
				openFileDialog.DefaultExt = Player.ServiceClasses.UtilityHelpers.DecryptString("G95kTyuAi2c=");
				// Ustal wartość
				openFileDialog.Filter = Player.ServiceClasses.UtilityHelpers.DecryptString("h1vQ0mGo53y5mNpgftLv5Q==") +
					")" +
					Player.ServiceClasses.UtilityHelpers.DecryptString("CwDcQrZZlh4=");

				// Sprawdź warunek
				if (openFileDialog.ShowDialog().Value)
				{
					// Ustal parametr
					CurrentApp._lastSelectedExamPath = openFileDialog.FileName;
					// Wczytaj dane
					CurrentApp.testLoader.LoadDataFromFile(CurrentApp._lastSelectedExamPath);
				}
				else
				{
					// Zamknij okno
					Close();
				}
			}

			// Utwórz zmienną
			string actualVersionPath = Player.ServiceClasses.UtilityHelpers.valueFromRegistryByKeyAsString(
				Player.ServiceClasses.UtilityHelpers.DecryptString("qeMs74qAnHE="));

			// Sprawdź warunek
			if (null != actualVersionPath && System.IO.File.Exists(actualVersionPath))
			{
				// The last-run value is saved before the prompt, so the question appears at most
				// once for each DateToInt value, and answering No still records the run. Any
				// exception from the registry, the message box or Process.Start is swallowed, and
				// the window goes on loading the exam.
				try
				{
					// Sprawdź warunek
					if (System.IO.File.Exists(actualVersionPath))
					{
						// Odczytaj wartość
						double lastRunDate = Player.ServiceClasses.UtilityHelpers.valueFromRegistryByKeyAsDouble(
							Player.ServiceClasses.UtilityHelpers.DecryptString("ALoF9La1s3yPYqtVEW3JuA=="));

						// Odczytaj dane
						string oldVersionPath = Player.ServiceClasses.UtilityHelpers.valueFromRegistryByKeyAsString(
							Player.ServiceClasses.UtilityHelpers.DecryptString("RRbHxqauJVfC0g2uwg1vKA=="));

						// Utwórz zmienną
						double currentRunDate = UtilityHelpers.DateToInt(DateTime.Now);
						// Ustal wartość
						Player.ServiceClasses.UtilityHelpers.setRegistryValueAsDouble(
							Player.ServiceClasses.UtilityHelpers.DecryptString("ALoF9La1s3yPYqtVEW3JuA=="),
							currentRunDate);

						// Sprawdź warunek
						if (lastRunDate != currentRunDate)
						{
							// Wyświetl okno informacji
							if (System.Windows.MessageBox.Show(Player.ServiceClasses.UtilityHelpers.DecryptString(
								"mPlnY5LPz/HcGjKhegLCIs+qnDE+1Ky5ZkgOCwbTzYVJS/andmc0GLUkVHt1FWJoTHzoxQ82fVE="),
								Player.ServiceClasses.UtilityHelpers.DecryptString("h1vQ0mGo53xYdh5LBs4umg=="),
								System.Windows.MessageBoxButton.YesNo, MessageBoxImage.Question) ==
								System.Windows.MessageBoxResult.Yes)
							{
								// Uruchom proces
								System.Diagnostics.Process.Start(actualVersionPath);
								// Zamknij okno
								System.Windows.Application.Current.Shutdown();
								// Shutdown only asks the application to exit. The return ends this
								// handler straight away.
								return;
							}
						}
					}
				}
				catch (System.Exception)
				{
				}
			}
		}

		// Zdefiniuj metodę
		private void loadCommands()
		{
			// Ctrl+A runs Window_SelectCommand, which shows answer marks and the explanation.
			// Ctrl+C runs Window_CopyCommand, which toggles the case study. If adding the bindings
			// throws, the error is ignored and the shortcuts stay off.
			try
			{
				// Utwórz obiekt
				RoutedCommand selectCommand = new RoutedCommand();
				// Przypisz skrót klawiszowy
				selectCommand.InputGestures.Add(new KeyGesture(Key.A, ModifierKeys.Control));
				// Dodaj powiązanie polecenia
				this.CommandBindings.Add(new CommandBinding(selectCommand, Window_SelectCommand));

				// Utwórz obiekt
				RoutedCommand copyCommand = new RoutedCommand();
				// Przypisz skrót klawiszowy
				copyCommand.InputGestures.Add(new KeyGesture(Key.C, ModifierKeys.Control));
				// Dodaj powiązanie polecenia
				this.CommandBindings.Add(new CommandBinding(copyCommand, Window_CopyCommand));
			}
			catch (System.Exception)
			{
			}
		}

		// Zdefiniuj metodę
		public void ShowExam()
		{
			// Ukryj informację o ładowaniu egzaminu
			HideTextLoadExam();
			// Załaduj polecenia
			loadCommands();

			// Utwórz zmienną
			string titleWindow = ("" != CurrentApp.CurrentTest.number.Trim() ?
				CurrentApp.CurrentTest.number + Player.ServiceClasses.UtilityHelpers.DecryptString("bJfqit/F66Q=") : "") +
				CurrentApp.CurrentTest.name;
			// Ustal parametr
			Title = titleWindow;

			// Sprawdź warunek
			if ("" != CurrentApp.CurrentTest.shortDescription)
				// Wyświetl informację
				showIntroduction();
			else
				// Wyświetl okno do wyboru egzaminu
				showComboBoxSelectQuestions();
		}

		// Zdefiniuj metodę
		private void showIntroduction()
		{
			// Wyświetl zawartość okna
			DescriptionBorder.Visibility = Visibility.Visible;

			// Sprawdź warunek
			if (TestType.TYPE_QUESTION_ANSWER == CurrentApp.CurrentTest.testType)
			{
				// Ustal wartość
				Player.ServiceClasses.UtilityHelpers.SetRichTextContent(
					DescriptionRichText, CurrentApp.CurrentTest.description, null);
				// Obsłuż elementy dokumentu
				handleBlocksDocumentForRichtextbox(DescriptionRichText);
			}
			else
			{
				// Ustal wartość
				Player.ServiceClasses.UtilityHelpers.SetRichTextContent(
					DescriptionRichText, UtilityHelpers.ConvertHtmlToXamlTrimmed(
					CurrentApp.CurrentTest.description), DataFormats.Xaml);
				// Obsłuż elementy dokumentu
				handleBlocksDocumentForRichtextbox(DescriptionRichText);
			}
		}

		// Zdefiniuj metodę
		private void hideIntroduction()
		{
			// Ukryj zawartość okna
			DescriptionBorder.Visibility = Visibility.Collapsed;
		}

		// Zdefiniuj metodę
		private void hideComboBoxSelectQuestions()
		{
			// Ukryj zawartość okna
			ExamSelectionView.Visibility = Visibility.Collapsed;
		}

		// Zdefiniuj metodę
		private void showComboBoxSelectQuestions()
		{
			// Wyświetl zawartość okna
			ExamSelectionView.Visibility = Visibility.Visible;

			// Ustal wartość
			ExamSelectionView.examComboBox.ItemsSource = CurrentApp.CurrentTest.exams;
			// Ustal wartość
			ExamSelectionView.examComboBox.SelectedIndex = 0;
			// Ustal wartość
			ExamSelectionView.sectionListBox.ItemsSource = CurrentApp.CurrentTest.sections;
			// Ustal parametr
			ExamSelectionView.checkIsTimerOn.IsChecked = CurrentApp.dataSettings.isTimerOn;
			// Ustal wartość
			ExamSelectionView.gridComboBoxTimeLimitSelection.ItemsSource =
				CurrentApp.CurrentTest.timeLimitSelectionMinutesOnExam;
		}

		// Zdefiniuj metodę - sprawdzenia dostępności aktualizacji
		private void bw_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			// This runs on a worker thread and must not touch UI elements. The query carries the
			// assembly version, the license hash and the hardware info, joined by the same
			// separator string. Any failure leaves e.Result null, and the completion handler then
			// stops inside its own catch.
			try
			{
				// Utwórz obiekt
				Player.ServiceClasses.LicenseChecker licenseChecker = new Player.ServiceClasses.LicenseChecker();
				// Utwórz obiekt
				System.Net.WebClient webClient = new System.Net.WebClient();
				// Odczytaj wersję programu
				string version = System.Reflection.AssemblyName.GetAssemblyName(
					System.Reflection.Assembly.GetExecutingAssembly().Location).Version.ToString();
				// Utwórz adres zapytania
				string updateUrl = Player.ServiceClasses.UtilityHelpers.DecryptString(
					"WJ3ozwwLeMGdHrWY8Sdb/Wm/mOZ6oGFzO8brxD40CqXgGpVqeHIetf/c6mQhF2mGGGjk6qho7PvqfEnF2f5AzInkwlyhRibCj3XfsBGsZMA=") +
					version +
					Player.ServiceClasses.UtilityHelpers.DecryptString("rddXuo/xuSMHbzrr9vkAiA==") +
					licenseChecker.licenseHash +
					Player.ServiceClasses.UtilityHelpers.DecryptString("rddXuo/xuSMHbzrr9vkAiA==") +
					Player.ServiceClasses.LicenseChecker.GetHardwareInfo();
				// Pobierz dane
				e.Result = webClient.DownloadString(updateUrl);
			}
			catch (System.Exception)
			{
			}
		}

		// Zdefiniuj metodę - zakończenia sprawdzania aktualizacji
		private void bw_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			// This runs once the check finishes. A null or non-JSON result throws and is ignored
			// here. A second worker downloads the update and has no completion handler, so its
			// outcome is visible only through the registry values it writes.
			try
			{
				// Odczytaj informacje o aktualizacji
				Player.ServiceClasses.UpdateManifest updateManifest =
					JsonConvert.DeserializeObject<Player.ServiceClasses.UpdateManifest>(e.Result as string);
				// Utwórz obiekt
				System.ComponentModel.BackgroundWorker bw = new System.ComponentModel.BackgroundWorker();
				// Przypisz metodę do zdarzenia
				bw.DoWork += new System.ComponentModel.DoWorkEventHandler(downloadUpdate_DoWork);
				// Uruchom zadanie asynchronicznie
				bw.RunWorkerAsync(updateManifest);
			}
			catch (System.Exception)
			{
			}
		}

		// Zdefiniuj metodę - pobrania aktualizacji
		private void downloadUpdate_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			// Utwórz zmienną
			Player.ServiceClasses.UpdateManifest updateManifest = e.Argument as Player.ServiceClasses.UpdateManifest;

			// Sprawdź warunek
			if (null == updateManifest)
				return;

			// Sprawdź czy istnieje nowsza wersja
			if (!updateManifest.IsOutdated())
				return;

			// Utwórz ścieżki plików
			string updateFolder = Environment.GetEnvironmentVariable(
				Player.ServiceClasses.UtilityHelpers.DecryptString("5faC2IgIN4M=")) +
				Player.ServiceClasses.UtilityHelpers.DecryptString("I47lSoPMcQflCeGppBeXfjCauCw5eyry");
			// The temp file and the setup file are built from the same environment variable as
			// updateFolder.
			string tempFilePath = Environment.GetEnvironmentVariable(
				Player.ServiceClasses.UtilityHelpers.DecryptString("5faC2IgIN4M=")) +
				Player.ServiceClasses.UtilityHelpers.DecryptString("I47lSoPMcQflCeGppBeXfslJ+kOJjz4+OKNc9sNnrgo=");
			// The setup file name includes the manifest version, so each version gets its own file
			// and an existing file for an older version does not count.
			string setupFilePath = Environment.GetEnvironmentVariable(
				Player.ServiceClasses.UtilityHelpers.DecryptString("5faC2IgIN4M=")) +
				Player.ServiceClasses.UtilityHelpers.DecryptString("I47lSoPMcQflCeGppBeXft/TzcxuMzUC") +
				updateManifest.version +
				Player.ServiceClasses.UtilityHelpers.DecryptString("FzXY4843akw=");

			// Sprawdź czy plik instalacyjny wymaga pobrania
			if (!System.IO.File.Exists(setupFilePath) ||
				System.IO.File.Exists(setupFilePath) &&
				updateManifest.size != Player.ServiceClasses.UtilityHelpers.getFileSize(setupFilePath).ToString())
			{
				// This block is reached when no setup file for this version exists, or when its
				// size, turned into text, differs from manifest size. The two strings must match
				// exactly, so size has to be plain digits such as "1048576". Any failure below is
				// swallowed and leaves the registry as it was.
				try
				{
					// Usuń stare pliki
					Player.ServiceClasses.UtilityHelpers.deleteFile(setupFilePath);
					// Both files are deleted first. File.Move throws if the target already exists,
					// and a leftover temp file from an earlier failed download would otherwise
					// stay in place.
					Player.ServiceClasses.UtilityHelpers.deleteFile(tempFilePath);

					// Utwórz katalog
					if (!System.IO.Directory.Exists(updateFolder))
						System.IO.Directory.CreateDirectory(updateFolder);

					// Pobierz plik
					System.Net.WebClient webClient = new System.Net.WebClient();
					// The download is synchronous on this worker thread. It writes to the temp
					// name only, so a partial file never carries the setup file name.
					webClient.DownloadFile(updateManifest.installUrl, tempFilePath);

					// Sprawdź rozmiar pobranego pliku
					using (System.IO.FileStream fileStream = System.IO.File.Open(tempFilePath, System.IO.FileMode.OpenOrCreate))
					{
						// The file is opened to check its length against the size from the
						// manifest. On a mismatch the download stays under the temp name and
						// nothing goes to the registry, so the next check deletes it and downloads
						// again. The stream is closed before the move because the move needs the
						// file to be free. The Dispose at the end of using does nothing more on a
						// closed stream.
						if (fileStream.Length == Player.ServiceClasses.UtilityHelpers.stringToLong(updateManifest.size))
						{
							// Zamknij plik
							fileStream.Close();
							// Przenieś plik
							System.IO.File.Move(tempFilePath, setupFilePath);

							// Zapisz informacje w rejestrze
							Player.ServiceClasses.UtilityHelpers.setRegistryValueAsString(
								Player.ServiceClasses.UtilityHelpers.DecryptString("qeMs74qAnHE="), setupFilePath);
							// The last-run value is reset to 0 so that on the next start
							// MainWindow_Loaded sees it differ from the current DateToInt value
							// and offers the setup once.
							Player.ServiceClasses.UtilityHelpers.setRegistryValueAsDouble(
								Player.ServiceClasses.UtilityHelpers.DecryptString("ALoF9La1s3yPYqtVEW3JuA=="), 0d);
							// This stores the version just downloaded under the key that
							// MainWindow_Loaded reads as oldVersionPath. The setup path was
							// written just above, under the key that MainWindow_Loaded checks with
							// File.Exists.
							Player.ServiceClasses.UtilityHelpers.setRegistryValueAsString(
								Player.ServiceClasses.UtilityHelpers.DecryptString("RRbHxqauJVfC0g2uwg1vKA=="),
								updateManifest.version);
						}
					}
				}
				catch (System.Exception)
				{
				}
			}
		}

		// Zdefiniuj metodę - rozpoczęcia egzaminu
		public void StartExam()
		{
			// Ukryj okno do wyboru egzaminu
			hideComboBoxSelectQuestions();
			// Wyczyść bieżące pytanie
			currentQuestion = null;

			// Ustal widoczność elementów
			LoadingView.Visibility = Visibility.Collapsed;
			// These stay hidden from the constructor until an exam starts.
			AllQuestionsButton.Visibility = Visibility.Visible;
			EndExamButton.Visibility = Visibility.Visible;
			ExamMenuPanel.Visibility = Visibility.Visible;
			// Retake is hidden for the whole exam. FinishExam shows it again.
			RetakeExamButton.Visibility = Visibility.Collapsed;
			// Results from an earlier attempt are hidden until FinishExam.
			ResultsView.Visibility = Visibility.Collapsed;
			// The question list is closed so the first question is visible.
			QuestionListOverlay.Visibility = Visibility.Collapsed;

			// Wyczyść odpowiedzi użytkownika
			foreach (Question2 question in CurrentApp.examQuestions)
			{
				// This runs after currentQuestion is cleared, so SetActiveQuestion(0) below writes
				// no answers from an old page over these values. It is an empty string rather than
				// null because ShowQuestion calls IndexOf on userAnswer.
				question.userAnswer = "";
				// The number and result are cleared together with the answer, so no value from the
				// previous attempt carries over.
				question.number = "";
				question.result = "";
				// ShowQuestion sets the mark checkbox from this flag.
				question.isMarked = false;
			}

			// Pokaż pierwsze pytanie
			SetActiveQuestion(0);

			// Sprawdź warunek
			if (0 < CurrentApp.CurrentTest.timeLimitMinutes && CurrentApp.dataSettings.isTimerOn)
			{
				// Ustal czas
				ExamTimer.timeToEnd = CurrentApp.CurrentTest.timeLimitMinutes * 60;
				// Uruchom zegar
				CurrentApp.timer.Start();
			}
		}

		// Zdefiniuj metodę - obsługi zdarzenia Tick dla obiektu timer
		private void timer_Tick(object sender, EventArgs e)
		{
			// Wartość paska postępu
			ExamTimer.showValue();

			// Sprawdź warunek
			if (!(0 < ExamTimer.timeToEnd))
			{
				// Ukryj zawartość okna
				ResetQuestionViews();
				// Wyświetl okno z wynikami
				FinishExam();
			}
		}

		// Zdefiniuj metodę
		private void HandleSelectedAnswersOnPage()
		{
			// Sprawdź warunek
			if (null == currentQuestion)
				return;

			// Sprawdź warunek
			if (QuestionType.Question_abcd == currentQuestion.type ||
				QuestionType.Question_n_of_m == currentQuestion.type)
			{
				// Zdefiniuj właściwość obiektu
				currentQuestion.userAnswer = "";

				// Sprawdź warunek
				if (QuestionType.Question_abcd == currentQuestion.type)
				{
					// Przejdź przez wszystkie odpowiedzi
					foreach (AnswerOptionControl selectedAnswer in
						AnswersPanel.Children)
					{
						// Sprawdź warunek całości wyrażenia
						if (selectedAnswer.checkboxSelected.IsChecked.Value)
							// Dodaj informację
							currentQuestion.userAnswer += selectedAnswer.textAnswerLetter.Text;
					}
				}

				// Sprawdź warunek
				if (QuestionType.Question_n_of_m == currentQuestion.type)
				{
					// Przejdź przez wszystkie odpowiedzi
					foreach (AnswerOptionControl selectedAnswer in
						AnswersPanel.Children)
					{
						// Sprawdź warunek całości wyrażenia
						if (selectedAnswer.radiobuttonSelected.IsChecked.Value)
							// Ustal parametr
							currentQuestion.userAnswer =
								selectedAnswer.textAnswerLetter.Text;
					}
				}
			}

			// Sprawdź warunek
			if (QuestionType.Question_text == currentQuestion.type)
			{
				// Ustal parametr
				currentQuestion.userAnswer = FreeTextAnswerBox.Text;
			}
		}

		// Zdefiniuj metodę
		private void GoToNextQuestion()
		{
			// Sprawdź warunek
			if (null != currentQuestion)
			{
				// Odczytaj zaznaczone odpowiedzi
				HandleSelectedAnswersOnPage();

				// Ustal identyfikator
				int index = CurrentApp.examQuestions.IndexOf(currentQuestion) + 1;

				// Ustal wartość
				if (index < CurrentApp.examQuestions.Count) currentQuestion = CurrentApp.examQuestions[index];
				else currentQuestion = CurrentApp.examQuestions[0];
			}
			else
			{
				// Ustal wartość
				currentQuestion = CurrentApp.examQuestions[0];
			}

			// Pokaż pytanie
			ShowQuestion();
		}

		// Zdefiniuj metodę
		private void GoToPrevQuestion()
		{
			// Sprawdź warunek
			if (null != currentQuestion)
			{
				// Odczytaj zaznaczone odpowiedzi
				HandleSelectedAnswersOnPage();

				// Ustal identyfikator
				int index = CurrentApp.examQuestions.IndexOf(currentQuestion) - 1;

				// Ustal wartość
				if (0 <= index) currentQuestion = CurrentApp.examQuestions[index];
				else currentQuestion = CurrentApp.examQuestions[
					CurrentApp.examQuestions.Count - 1];
			}
			else
			{
				// Ustal wartość
				currentQuestion = CurrentApp.examQuestions[0];
			}

			// Pokaż pytanie
			ShowQuestion();
		}

		// Zdefiniuj metodę
		private void SetActiveQuestion(int indexValue)
		{
			// Zdefiniuj właściwość obiektu
			CurrentApp.isStartedExam = true;
			// Ukryj oznaczenia odpowiedzi
			ResetAnswerMarks();

			// Odczytaj zaznaczone odpowiedzi
			HandleSelectedAnswersOnPage();

			// Sprawdź warunek
			if (0 <= indexValue && indexValue < CurrentApp.examQuestions.Count)
				// Ustal wartość
				currentQuestion = CurrentApp.examQuestions[indexValue];

			// Pokaż pytanie
			ShowQuestion();
		}

		// Zdefiniuj metodę
		private void ShowQuestion()
		{
			// Ukryj dodatkowe elementy
			ResetQuestionViews();

			// Sprawdź warunek
			if (TestType.TYPE_QUESTION_ANSWER == CurrentApp.CurrentTest.testType)
			{
				// Ustal wartość
				Player.ServiceClasses.UtilityHelpers.SetRichTextContent(
					QuestionRichText, currentQuestion.question, null);
				// Obsłuż elementy dokumentu
				handleBlocksDocumentForRichtextbox(QuestionRichText);
			}
			else
			{
				// Ustal wartość
				Player.ServiceClasses.UtilityHelpers.SetRichTextContent(
					QuestionRichText, UtilityHelpers.ConvertHtmlToXamlTrimmed(
					currentQuestion.question), DataFormats.Xaml);
				// Obsłuż elementy dokumentu
				handleBlocksDocumentForRichtextbox(QuestionRichText);
			}

			// Ukaż tekst z informację o obecnym i wszystkich pytaniach
			QuestionCounterText.Text =
				Player.Properties.Resources.Label_QuestionFromTo_Part1 +
				(CurrentApp.examQuestions.IndexOf(currentQuestion) + 1).ToString() +
				Player.Properties.Resources.Label_QuestionFromTo_Part2 +
				CurrentApp.examQuestions.Count.ToString();

			// Wprowadź zmianę
			QuestionComboBox.SelectionChanged -= OnQuestionComboChanged;
			// Ustal wartość
			QuestionComboBox.SelectedIndex =
				CurrentApp.examQuestions.IndexOf(currentQuestion);
			// Wprowadź zmianę
			QuestionComboBox.SelectionChanged += OnQuestionComboChanged;

			// Wyczyść listę odpowiedzi
			AnswersPanel.Children.Clear();

			// Sprawdź warunek, wyświetl opowiedzi
			if (QuestionType.Question_abcd == currentQuestion.type ||
				QuestionType.Question_n_of_m == currentQuestion.type)
			{
				// Przejdź przez wszystkie odpowiedzi
				foreach (Answer dataExamItemAnswer in
					currentQuestion.answers)
				{
					// Utwórz obiekt
					AnswerOptionControl examAnswer = new AnswerOptionControl();

					// Ustal wartość
					examAnswer.Tag = dataExamItemAnswer;

					// Wyczyść jedną odpowiedź
					examAnswer.clear();

					// Sprawdź warunek
					if (TestType.TYPE_QUESTION_ANSWER == CurrentApp.CurrentTest.testType)
					{
						// Ustal wartość
						Player.ServiceClasses.UtilityHelpers.SetRichTextContent(
							examAnswer.textAnswer, dataExamItemAnswer.answer, null);
						// Obsłuż elementy dokumentu
						handleBlocksDocumentForRichtextbox(examAnswer.textAnswer);
					}
					else
					{
						// Ustal wartość
						Player.ServiceClasses.UtilityHelpers.SetRichTextContent(
							examAnswer.textAnswer, UtilityHelpers.ConvertHtmlToXamlTrimmed(
							dataExamItemAnswer.answer), DataFormats.Xaml);
						// Obsłuż elementy dokumentu
						handleBlocksDocumentForRichtextbox(examAnswer.textAnswer);
					}

					// Ustal wartość
					examAnswer.textAnswerLetter.Text =
						CurrentApp.abcSymbols[AnswersPanel.Children.Count].ToString();
					// Ustal wartość
					examAnswer.gridExamQuestion.Tag = currentQuestion;

					// Sprawdź warunek
					if (currentQuestion.type ==
						QuestionType.Question_abcd)
					{
						// Sprawdź warunek
						if (0 <= currentQuestion.userAnswer.IndexOf(
							examAnswer.textAnswerLetter.Text))
							// Ustal parametr
							examAnswer.checkboxSelected.IsChecked = true;
						else
							// Ustal parametr
							examAnswer.checkboxSelected.IsChecked = false;

						// Ukryj element
						examAnswer.radiobuttonSelected.Visibility = Visibility.Collapsed;
						// Wyświetl określony element
						examAnswer.checkboxSelected.Visibility = Visibility.Visible;
					}
					else
					{
						// Sprawdź warunek
						if (0 <= currentQuestion.userAnswer.IndexOf(
							examAnswer.textAnswerLetter.Text))
							// Ustal parametr
							examAnswer.radiobuttonSelected.IsChecked = true;

						// Ukryj element
						examAnswer.checkboxSelected.Visibility = Visibility.Collapsed;
						// Wyświetl określony element
						examAnswer.radiobuttonSelected.Visibility = Visibility.Visible;
					}

					// Dodaj element podrzędny
					AnswersPanel.Children.Add(examAnswer);
				}
			}

			// Ukryj zawartość okna
			FreeTextPanel.Visibility = Visibility.Collapsed;

			// Wyczyść tekst
			FreeTextAnswerBox.Text = "";

			// Sprawdź warunek
			if (QuestionType.Question_text == currentQuestion.type)
			{
				// Wyświetl zawartość okna
				FreeTextPanel.Visibility = Visibility.Visible;
				// Ustal parametr
				FreeTextAnswerBox.Text = currentQuestion.userAnswer;
			}

			// Wprowadź zmianę
			MarkCheckBox.Checked -= checkboxInteresting_Checked;
			// The mark handlers are detached while IsChecked is set from the question. Otherwise
			// showing a marked question would add it to dataInterestingQuestions again, and
			// showing an unmarked one would remove it. Detaching a handler that is not attached
			// does nothing.
			MarkCheckBox.Unchecked -= checkboxInteresting_Unchecked;

			// Sprawdź warunek
			if (currentQuestion.isMarked)
				// Ustal parametr
				MarkCheckBox.IsChecked = true;
			else
				// Ustal parametr
				MarkCheckBox.IsChecked = false;

			// Wprowadź zmianę
			MarkCheckBox.Checked += checkboxInteresting_Checked;
			// The handlers are attached again, so only user clicks change the mark from here on.
			MarkCheckBox.Unchecked += checkboxInteresting_Unchecked;

			// Sprawdź warunek klauzuli
			if (CurrentApp.CurrentState == App.AppState.Running)
			{
				// Sprawdź warunek
				if (currentQuestion.type ==
					QuestionType.Question_abcd &&
					1 < currentQuestion.rightAnswers.Length)
				{
					// Sprawdź warunek
					if (2 == currentQuestion.rightAnswers.Length)
					{
						// Ustal parametr
						ExplanationViewer.textAnswers.Text =
							currentQuestion.rightAnswers[0] +
							" and " +
							currentQuestion.rightAnswers[1];
					}

					// Sprawdź warunek
					if (2 < currentQuestion.rightAnswers.Length)
					{
						// Ustal parametr
						ExplanationViewer.textAnswers.Text = "";

						// Dodaj kolejne poprawne odpowiedzi
						for (int idx = 0; idx < currentQuestion.rightAnswers.Length - 1; idx++)
						{
							// Ustal parametr
							ExplanationViewer.textAnswers.Text +=
								currentQuestion.rightAnswers[idx] +
								", ";
						}

						// The trailing ", " is cut and the last answer is joined with " and ".
						// Example: rightAnswers "ACD" gives "A, C, ", then "A, C", then "A, C and
						// D". With two letters, "AC" gives "A and C".
						ExplanationViewer.textAnswers.Text =
							ExplanationViewer.textAnswers.Text.Substring(
							0, ExplanationViewer.textAnswers.Text.Length - 2) +
							" and " +
							currentQuestion.rightAnswers[
							currentQuestion.rightAnswers.Length - 1];
					}
				}
				else
					// Ustal parametr
					ExplanationViewer.textAnswers.Text = currentQuestion.rightAnswers;

				// Ukaż przycisk
				ExplanationButton.Visibility = Visibility.Visible;

				// Sprawdź warunek
				if (TestType.TYPE_QUESTION_ANSWER == CurrentApp.CurrentTest.testType)
				{
					// Sprawdź warunek
					if ("" != currentQuestion.explanation)
						// Ustal wartość
						Player.ServiceClasses.UtilityHelpers.SetRichTextContent(
							ExplanationViewer.textExplanation,
							currentQuestion.explanation, null);
					else
						// Ustal wartość
						Player.ServiceClasses.UtilityHelpers.SetRichTextContent(
							ExplanationViewer.textExplanation, Player.Properties.Resources.Text_NoAnswer,
							DataFormats.Text);

					// Obsłuż elementy dokumentu
					handleBlocksDocumentForRichtextbox(ExplanationViewer.textExplanation);
				}
				else
				{
					// Ustal wartość
					Player.ServiceClasses.UtilityHelpers.SetRichTextContent(
						ExplanationViewer.textExplanation, UtilityHelpers.ConvertHtmlToXamlTrimmed(
						currentQuestion.explanation), DataFormats.Xaml);
					// Obsłuż elementy dokumentu
					handleBlocksDocumentForRichtextbox(ExplanationViewer.textExplanation);
				}
			}
			else
				// Ukryj przycisk
				ExplanationButton.Visibility = Visibility.Collapsed;

			// Wyczyść listę obrazków
			ImageButtonsPanel.Children.Clear();

			// Sprawdź czy istnieją dane
			if (0 < currentQuestion.GetImageCount())
			{
				// GetImageCount is called on each pass. Each image becomes a 44 high button, and
				// clicking it opens the zoom view. If the style key is missing, the as cast gives
				// null and the default button style is used.
				for (int index = 0; index < currentQuestion.GetImageCount(); index++)
				{
					// Utwórz obiekt
					Button imageButton = new Button();
					// Ustal wartość
					imageButton.Style = CurrentApp.Resources[Player.ServiceClasses.UtilityHelpers.DecryptString("sFWx4ztBYl5bIHf/z7MF9A==")] as Style;

					// Utwórz obiekt
					System.Windows.Controls.Image questionImage = new System.Windows.Controls.Image();
					// Ustal wartość
					questionImage.Source = currentQuestion.GetImage(index);

					// Ustal wartość
					imageButton.Content = questionImage;
					// Ustal parametr
					imageButton.Height = 44d;
					// Ustal wartość
					imageButton.HorizontalAlignment = HorizontalAlignment.Center;
					// Przypisz metodę do zdarzenia
					imageButton.Click += new RoutedEventHandler(imageButtonForQuestion_Click);

					// Dodaj element podrzędny
					ImageButtonsPanel.Children.Add(imageButton);
				}
			}

			// Sprawdź warunek
			if ("" == currentQuestion.shortCaseStudy)
			{
				// Ustal parametr
				CaseStudyButton.Visibility = Visibility.Hidden;
			}
			else
			{
				// Ustal parametr
				CaseStudyButton.Visibility = Visibility.Visible;

				// Utwórz zmienną
				string caseStudyTextContent = Player.ServiceClasses.UtilityHelpers.ConvertRichTextFormat(
					DataFormats.Xaml, DataFormats.Text,
					// Skonwertuj HTML tag to XAML format
					Player.ServiceClasses.UtilityHelpers.ConvertHtmlToXamlTrimmed(
					currentQuestion.caseStudy));

				// Utwórz zmienną
				string examCaseStudyTextContent = Player.ServiceClasses.UtilityHelpers.ConvertRichTextFormat(
					DataFormats.Xaml, DataFormats.Text,
					// Skonwertuj HTML tag to XAML format
					Player.ServiceClasses.UtilityHelpers.ConvertHtmlToXamlTrimmed(
					currentQuestion.examCaseStudy));

				// Sprawdź warunek
				if ("" == caseStudyTextContent)
					CaseStudyViewer.gridCaseStudy.Visibility = Visibility.Collapsed;
				else
				{
					// Zamień fragment tekstu
					currentQuestion.caseStudy = currentQuestion.caseStudy.Replace(
						"<BODY>",
						"<BODY oncontextmenu=\"return false;\">");

					// Ustal parametr
					CaseStudyViewer.gridCaseStudy.Visibility = Visibility.Visible;
					// Ustal wartość
					currentQuestion.caseStudy = loadImagesFromDataExamToHTML(currentQuestion.caseStudy);
					// Załaduj dane
					CaseStudyViewer.webBoxCaseStudy.NavigateToString(currentQuestion.caseStudy);
				}

				// Sprawdź warunek
				if ("" == examCaseStudyTextContent)
					CaseStudyViewer.gridExamCaseStudy.Visibility = Visibility.Collapsed;
				else
				{
					// Zamień fragment tekstu
					currentQuestion.examCaseStudy =
						currentQuestion.examCaseStudy.Replace(
						"<BODY>",
						"<BODY oncontextmenu=\"return false;\">");

					// Ustal parametr
					CaseStudyViewer.gridExamCaseStudy.Visibility = Visibility.Visible;
					// Ustal wartość
					currentQuestion.examCaseStudy =
						loadImagesFromDataExamToHTML(currentQuestion.examCaseStudy);
					// Załaduj dane
					CaseStudyViewer.webBoxExamCaseStudy.NavigateToString(currentQuestion.examCaseStudy);
				}
			}
		}

		// Odczytaj zewnętrzne elementy i w razie potrzeby zastąp tagi sformatowanym tekstem
		private string loadImagesFromDataExamToHTML(string aHtmlWithTags)
		{
			// Ustal wartość
			string newHtml = aHtmlWithTags;

			// Odczytaj indeks
			int indexNamePrefixImage = newHtml.IndexOf("[@_img_");
			// Przetwarzaj kolejne tagi obrazków
			while (0 <= indexNamePrefixImage)
			{
				// The closing marker is searched from the opening marker onward, so a closing
				// marker earlier in the text is never paired with it.
				int indexNameSuffixImage = newHtml.IndexOf(
					"_@]", indexNamePrefixImage);
				// The length includes the 3 characters of the closing marker. Example: in
				// "x[@_img_a_@]" the opening marker is at 1 and the closing marker at 9, so the
				// length is 9 - 1 + 3 = 11, giving "[@_img_a_@]".
				string imageNameText = newHtml.Substring(indexNamePrefixImage,
					indexNameSuffixImage - indexNamePrefixImage + 3);
				// "[@_img_a_@]" becomes "img_a", which is compared with imageName as it stands.
				string imageNameTextClean = imageNameText.Replace(
					"[@_",
					"").Replace(
					"_@]",
					"");

				// Przejdź przez wszystkie obrazki
				foreach (ContentImage imageFromDataExam in
					CurrentApp.CurrentTest.contentImages)
				{
					// Sprawdź warunek całości wyrażenia
					if (imageFromDataExam.imageName == imageNameTextClean)
					{
						// Ustal wartość
						newHtml = newHtml.Replace(imageNameText,
							"<img src='data:image/png;base64," +
							imageFromDataExam.imageDump + "' />");
						// Replace has already swapped every copy of this tag in the text, so later
						// copies need no further search. The next search starts one character past
						// this position. A replaced tag no longer starts there, and a tag with no
						// matching image is left in the HTML and stepped over.
						break;
					}
				}

				// Szukaj za bieżącym tagiem (tag bez obrazka zostaje)
				indexNamePrefixImage = newHtml.IndexOf(
					"[@_img_", indexNamePrefixImage + 1);
			}

			// Zwróć obiekt
			return newHtml;
		}

		// Zdefiniuj metodę
		private TextRange GetNextPrevImageTag(TextPointer atStart, string atMatch)
		{
			// Odczytaj dane
			for (TextPointer atPos = atStart; atPos != null;
				atPos = atPos.GetNextContextPosition(LogicalDirection.Forward))
			{
				// Sprawdź warunek
				if (atPos.GetPointerContext(LogicalDirection.Forward) != TextPointerContext.Text)
					continue;

				// Utwórz zmienną
				string valueToUpdate = atPos.GetTextInRun(LogicalDirection.Forward);
				// GetTextInRun stops at the end of the current run. A marker split over two runs,
				// for example by a formatting change inside it, is not found here.
				int indexFound = valueToUpdate.IndexOf(atMatch);

				// Sprawdź warunek
				if (indexFound < 0)
					continue;

				// Utwórz zmienną
				TextPointer pointer1 = atPos.GetPositionAtOffset(indexFound);
				// Within one run each character is one symbol, so the string index can be used as
				// a pointer offset directly. pointer2 lands just after the last character of the
				// match.
				TextPointer pointer2 = pointer1.GetPositionAtOffset(atMatch.Length);
				// Zwróć wynik
				return new TextRange(pointer1, pointer2);
			}

			// Zwróć obiekt
			return null;
		}

		// Zdefiniuj metodę
		private void handleBlocksDocumentForRichtextbox(RichTextBox aRichTextbox)
		{
			// Odczytaj dane
			for (int blockIndex = aRichTextbox.Document.Blocks.Count - 1; 0 <= blockIndex; blockIndex--)
			{
				// Odczytaj element dokumentu
				Block blockItem = aRichTextbox.Document.Blocks.ElementAt(blockIndex);

				// Sprawdź warunek
				if (blockItem is Paragraph)
				{
					// Ustal wartość
					Paragraph blockParagraph = ((Paragraph)blockItem);

					// Utwórz zmienną
					TextRange myTextRange = new TextRange(
						blockParagraph.ContentStart, blockParagraph.ContentEnd);

					// Sprawdź warunek
					if (myTextRange.Text.Contains("[@_img_"))
					{
						// Inlines are walked from the last one back. Inserting an image splits the
						// current run into inlines that sit after this index, so the indexes still
						// to be visited stay valid.
						for (int inlineIndex = blockParagraph.Inlines.Count - 1;
							0 <= inlineIndex; inlineIndex--)
						{
							// InlineCollection has no indexer, so the LINQ ElementAt walks the
							// collection to reach this position.
							Inline inlineItem = blockParagraph.Inlines.ElementAt(inlineIndex);

							// To start with, only this inline is tested for an opening marker.
							// Inlines without one are skipped.
							myTextRange = new TextRange(inlineItem.ContentStart, inlineItem.ContentEnd);

							// Odczytaj dane
							while (myTextRange.Text.Contains("[@_img_"))
							{
								// Both searches start at the beginning of this inline and walk
								// forward through the document, not just this inline. They return
								// the first opening marker and the first closing marker from here
								// on. Earlier tags are already removed, so together these two
								// bound the next tag.
								TextRange tagStartTextRange =
									GetNextPrevImageTag(inlineItem.ContentStart,
									"[@_img_");
								TextRange tagEndTextRange =
									GetNextPrevImageTag(inlineItem.ContentStart,
									"_@]");
								// The range runs from the first character of the opening marker to
								// the last character of the closing marker, so the whole tag is
								// covered, including the image name.
								myTextRange = new TextRange(
									tagStartTextRange.Start, tagEndTextRange.End);
								// This strips both markers, so "[@_img_a_@]" gives "img_a". The
								// "img_" part stays, and contentImages names must include it to
								// match.
								string valueToCheck = myTextRange.Text.Replace(
									"[@_",
									"").Replace(
									"_@]",
									"");

								// Usuń tag (także tag bez obrazka)
								myTextRange.Text = "";

								// Odczytaj dane
								foreach (ContentImage imageFromDataExam in
									CurrentApp.CurrentTest.contentImages)
								{
									// Sprawdź warunek całości wyrażenia
									if (imageFromDataExam.imageName == valueToCheck)
									{
										// Utwórz zmienną
										System.Windows.Controls.Image imageElement =
											new System.Windows.Controls.Image();
										// This is the same base64 dump that
										// loadImagesFromDataExamToHTML embeds as a PNG data URI.
										imageElement.Source =
											UtilityHelpers.Base64ToBitmapImage(
											imageFromDataExam.imageDump);
										// Left and top alignment keep the image at the start of
										// the line instead of centred in its container.
										imageElement.HorizontalAlignment = HorizontalAlignment.Left;
										imageElement.VerticalAlignment = VerticalAlignment.Top;
										// The image first takes the natural size of its source and
										// is shrunk afterwards if it is too wide. Example: a 620
										// wide box gives marginRight 600, so an 800x400 image is
										// scaled by 580/800 = 0.725 to 580x290. If the box has no
										// width yet, the window width minus 250 is used. A nonzero
										// int Tag on the box overrides both.
										imageElement.Width =
											imageElement.Source.Width;
										// The height is scaled by the same factor as the width, so
										// the aspect ratio is kept.
										imageElement.Height =
											imageElement.Source.Height;

										// Utwórz zmienną
										MainWindow mainWindow = CurrentApp.MainWindow as MainWindow;
										// Ustal wartość
										double marginRight = (0d == aRichTextbox.ActualWidth ?
											mainWindow.ActualWidth - 250d : aRichTextbox.ActualWidth - 20d);

										// Sprawdź warunek
										marginRight = (null != aRichTextbox.Tag && 0 != (int)aRichTextbox.Tag ?
											(int)aRichTextbox.Tag - 20 : marginRight);

										// Sprawdź warunek
										if (imageElement.Width > marginRight)
										{
											// Utwórz zmienną
											double scaleValue = (marginRight - 20d) / imageElement.Width;
											// Ustal wartość
											imageElement.Width = marginRight - 20d;
											// Ustal parametr
											imageElement.Height = imageElement.Height * scaleValue;
										}

										// Wstaw obrazek do dokumentu
										new InlineUIContainer(
											imageElement, tagStartTextRange.Start);
									}
								}

								// Odczytaj ponownie element i zawartość akapitu od tego elementu
								inlineItem = blockParagraph.Inlines.ElementAt(inlineIndex);
								// Inserting the image splits the run, so the inline at this index
								// is read again. The range now runs to the end of the paragraph,
								// so the loop keeps going while any opening marker is left after
								// this point, including in later inlines. Each pass removes one
								// tag even when no image name matches, so the number of tags left
								// drops every time.
								myTextRange = new TextRange(inlineItem.ContentStart, blockParagraph.ContentEnd);
							}
						}
					}
				}
			}
		}

		// Zdefiniuj metodę - obsługi akcji kliknięcia
		private void imageButtonForQuestion_Click(object sender, RoutedEventArgs e)
		{
			// Utwórz zmienną
			Button buttonImage = sender as Button;
			// Sprawdź warunek
			if (null == buttonImage)
				return;

			// Utwórz zmienną
			System.Windows.Controls.Image imageButton = buttonImage.Content as System.Windows.Controls.Image;

			// Sprawdź warunek
			if (Visibility.Visible == ZoomViewer.Visibility &&
				imageButton.Source == ZoomViewer.imageQuestion.Source)
			{
				// Ukryj wszystkie elementy wyświetlone na stronie
				ResetQuestionViews();
			}
			else
			{
				// Ukryj wszystkie elementy wyświetlone na stronie
				ResetQuestionViews();

				// Ustal parametr
				ZoomViewer.imageQuestion.Source = imageButton.Source;
				// Wyświetl zawartość okna
				ZoomViewer.Visibility = Visibility.Visible;
			}
		}

		// Zdefiniuj metodę - obsługi akcji
		private void checkboxInteresting_Checked(object sender, RoutedEventArgs e)
		{
			// Dodaj element
			CurrentApp.dataInterestingQuestions.Add(currentQuestion);
			// Ustal parametr
			currentQuestion.isMarked = true;
		}

		// Zdefiniuj metodę - obsługi akcji
		private void checkboxInteresting_Unchecked(object sender, RoutedEventArgs e)
		{
			// Usuń element z obiektu
			CurrentApp.dataInterestingQuestions.Remove(currentQuestion);
			// Ustal parametr
			currentQuestion.isMarked = false;
		}

		// Zdefiniuj metodę
		public void FinishExam()
		{
			// Ustal wartość
			CurrentApp.isStartedExam = false;
			// Zatrzymaj zegar
			CurrentApp.timer.Stop();
			// Odczytaj zaznaczone odpowiedzi
			HandleSelectedAnswersOnPage();
			// Ustal czas
			ExamTimer.timeToEnd = 1;
			// Ukaż czas
			ExamTimer.showValue();
			// Wyświetl okno z wynikami
			ResultsView.Visibility = Visibility.Visible;
			// Pokaż wyniki
			ResultsView.ShowResults();
			// Ukaż przycisk
			RetakeExamButton.Visibility = Visibility.Visible;
			// Ukryj przycisk
			EndExamButton.Visibility = Visibility.Collapsed;
			// Ukryj przycisk
			AllQuestionsButton.Visibility = Visibility.Collapsed;
		}

		// Zdefiniuj metodę - obsługi zdarzenia podwójnego kliknięcia listy pytań
		private void gridUserAnswersCompareWithKeysAnswers_MouseDown(
			object sender, MouseButtonEventArgs e)
		{
			// Utwórz zmienną
			Question2 currentView =
				ExamListView.SelectedItem as Question2;

			// Sprawdź warunek
			if (null == currentView)
				return;

			// Ukryj listę pytań
			QuestionListOverlay.Visibility = Visibility.Collapsed;

			// Utwórz zmienną
			int index = CurrentApp.examQuestions.IndexOf(currentView);
			// Ustal wartość
			SetActiveQuestion(index);
		}

		// Zdefiniuj metodę - ukrywa oznaczenia odpowiedzi
		public void ResetAnswerMarks()
		{
			// Odczytaj dane
			foreach (AnswerOptionControl answerGridItem in AnswersPanel.Children)
			{
				// Ukryj zawartość okna
				answerGridItem.gridCheckMark.Visibility = Visibility.Collapsed;
				// Ukryj zawartość okna
				answerGridItem.gridXMark.Visibility = Visibility.Collapsed;
			}

			// Ukryj zawartość okna
			ExplanationViewer.Visibility = Visibility.Collapsed;
		}

		// Zdefiniuj metodę - obsługi akcji
		public void OnQuestionComboChanged(object sender, RoutedEventArgs e)
		{
			// Ukryj element
			QuestionListOverlay.Visibility = Visibility.Collapsed;
			// Utwórz zmienną
			int indexSelectedItem = (int)QuestionComboBox.SelectedItem;

			// Ustal wartość
			SetActiveQuestion(indexSelectedItem - 1);
		}

		// Zdefiniuj metodę - obsługi akcji
		public void OnPauseClick(object sender, RoutedEventArgs e)
		{
			// Zapamiętaj, czy zegar działał
			bool wasTimerRunning = CurrentApp.timer.IsEnabled;
			// Zatrzymaj zegar
			CurrentApp.timer.Stop();
			// Wyświetl zawartość okna
			PauseOverlay.Visibility = Visibility.Visible;
			// Stwórz obiekt typu Message Box
			System.Windows.MessageBox.Show(Player.Properties.Resources.Text_ExamIsPaused,
				Player.Properties.Resources.Text_Paused, MessageBoxButton.OK, MessageBoxImage.Asterisk);
			// Ukryj zawartość okna
			PauseOverlay.Visibility = Visibility.Collapsed;
			// Uruchom zegar, jeśli działał
			if (wasTimerRunning)
				CurrentApp.timer.Start();
		}

		// Zdefiniuj metodę - obsługi akcji
		private void buttonShowQuestions_Click(object sender, RoutedEventArgs e)
		{
			// Ukryj element
			DescriptionBorder.Visibility = Visibility.Collapsed;
			// Wyświetl okno do wyboru egzaminu
			showComboBoxSelectQuestions();
		}

		// Zdefiniuj metodę - obsługi akcji
		private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
		{
			// Obsłuż wskazane klawisze (pytania tylko w trakcie egzaminu)
			if (e.Key == Key.Next && CurrentApp.isStartedExam)
				GoToNextQuestion();
			// Key.Prior is Page Up and Key.Next is Page Down. Both move between questions only
			// while an exam is running.
			if (e.Key == Key.Prior && CurrentApp.isStartedExam)
				GoToPrevQuestion();
			// F1 opens help at any time, even when no exam is running.
			if (e.Key == Key.F1)
			{
				// Utwórz obiekt
				HelpDialog helpDialog = new HelpDialog();
				// Ustal właściciela
				helpDialog.Owner = this;
				// Uruchom okno modalnie
				helpDialog.ShowDialog();
			}
		}

		// Zdefiniuj metodę - obsługi akcji
		private void MenuItemAboutProgram_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// Uruchom proces
			System.Diagnostics.Process.Start(Player.ServiceClasses.UtilityHelpers.DecryptString("B+tIIS6/hgtD8biNq6v0g9bEW1Yb3RqHL8cWbXk3e7Ipq+PeiZdwIw=="));
		}

		// Zdefiniuj metodę - ukrywa wszystkie dodatkowe elementy na stronie
		public void ResetQuestionViews()
		{
			// Ukryj informację o ładowaniu egzaminu
			HideTextLoadExam();
			// Ukryj okno do wyboru egzaminu
			hideComboBoxSelectQuestions();
			// Ukryj wprowadzenie
			hideIntroduction();

			// Ukryj zawartość okna
			CaseStudyViewer.Visibility = Visibility.Collapsed;
			// Ukryj element
			ZoomViewer.Visibility = Visibility.Collapsed;
			// Ukryj oznaczenia odpowiedzi
			ResetAnswerMarks();
		}

		// Zdefiniuj metodę - ukrywa kontener z informacją "Loading Exam..."
		private void HideTextLoadExam()
		{
			// Ukryj element
			LoadingView.Visibility = Visibility.Collapsed;
		}

		// Zdefiniuj metodę - wyświetla kontener z informacją "Loading Exam..."
		private void ShowTextLoadExam()
		{
			// Wyświetl zawartość okna
			LoadingView.Visibility = Visibility.Visible;
		}

		// Zdefiniuj metodę - obsługi akcji
		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Utwórz zmienną
			RegistryKey rootKey = Registry.CurrentUser.OpenSubKey(
				Player.ServiceClasses.UtilityHelpers.DecryptString("Y7GmFcRqcz+W9Vh3en7h9uFro+Khfmwph9r1zEYZei9YVJXya9HNmM4qkwMx7GSu"), true);

			// Sprawdź warunek
			if (null == rootKey)
				// Utwórz obiekt
				rootKey = Registry.CurrentUser.CreateSubKey(
				Player.ServiceClasses.UtilityHelpers.DecryptString("Y7GmFcRqcz+W9Vh3en7h9uFro+Khfmwph9r1zEYZei9YVJXya9HNmM4qkwMx7GSu"),
				RegistryKeyPermissionCheck.ReadWriteSubTree);

			// Zapisz stan okna
			rootKey.SetValue(Player.ServiceClasses.UtilityHelpers.DecryptString("t3jCEck3R6k="), (int)this.WindowState);
			// The state is stored as a DWORD, and MainWindow_Loaded reads it back as a DWord and
			// casts it to WindowState.
			rootKey.Close();
		}

		//
		// Menu - lista wszystkich pytań
		//

		// Zdefiniuj metodę - obsługi akcji
		private void MenuItemShowUserResultDetail_Click(object sender, MouseButtonEventArgs e)
		{
			// Sprawdź warunek
			if (QuestionListOverlay.Visibility == Visibility.Visible)
				// Ukryj zawartość okna
				QuestionListOverlay.Visibility = Visibility.Collapsed;
			else
			{
				// Odczytaj zaznaczone odpowiedzi
				HandleSelectedAnswersOnPage();
				// Ukryj wszystkie elementy wyświetlone na stronie
				ResetQuestionViews();

				// Ukaż element
				QuestionListOverlay.Visibility = Visibility.Visible;
				// Ustal parametr
				ExamListView.ItemsSource = null;
				// Ustal parametr
				ExamListView.ItemsSource = CurrentApp.examQuestions;
			}
		}

		//
		// Menu - finish exam
		//

		// Zdefiniuj metodę - obsługi akcji
		private void MenuItemFinishExam_MouseUp(object sender, MouseButtonEventArgs e)
		{
			// Ukryj wszystkie elementy wyświetlone na stronie
			ResetQuestionViews();
			// Zakończ egzamin
			FinishExam();
		}

		//
		// Menu - select questions
		//

		// Zdefiniuj metodę - obsługi akcji
		private void MenuItemSelectQuestions_MouseUp(object sender, MouseButtonEventArgs e)
		{
			// Ukryj element
			AllQuestionsButton.Visibility = Visibility.Collapsed;
			// Ukryj element
			ExamMenuPanel.Visibility = Visibility.Collapsed;
			// Ukryj element
			RetakeExamButton.Visibility = Visibility.Collapsed;

			// Odczytaj dane
			foreach (AnswerOptionControl answerGridItem in AnswersPanel.Children)
				// Wyczyść odpowiedź
				answerGridItem.clear();

			// Wyświetl okno do wyboru egzaminu
			ExamSelectionView.Visibility = Visibility.Visible;
		}

		// Zdefiniuj metodę - obsługi akcji
		public void OnAboutClick(object sender, MouseButtonEventArgs e)
		{
			// Utwórz obiekt
			AboutDialog aboutDialog = new AboutDialog();
			// Ustal właściciela
			aboutDialog.Owner = this;
			// Uruchom okno modalnie
			aboutDialog.ShowDialog();
		}

		// Zdefiniuj metodę - obsługi akcji
		private void Window_SelectCommand(object sender, RoutedEventArgs e)
		{
			// Sprawdź warunek
			if (CurrentApp.isStartedExam &&
				QuestionListOverlay.Visibility == Visibility.Collapsed &&
				CurrentApp.CurrentState == App.AppState.Running)
			{
				// Sprawdź warunek
				if (ExplanationViewer.Visibility == Visibility.Visible)
					// Ukryj wszystkie elementy wyświetlone na stronie
					ResetQuestionViews();
				else
				{
					// Ukryj wszystkie elementy wyświetlone na stronie
					ResetQuestionViews();

					// Przejdź przez wszystkie odpowiedzi
					foreach (AnswerOptionControl answerGridItem in
						AnswersPanel.Children)
					{
						// Sprawdź warunek
						if (0 <= currentQuestion.rightAnswers.IndexOf(
							answerGridItem.textAnswerLetter.Text))
							// Wyświetl zawartość okna
							answerGridItem.gridCheckMark.Visibility = Visibility.Visible;
						else
							// Wyświetl zawartość okna
							answerGridItem.gridXMark.Visibility = Visibility.Visible;
					}

					// Ustal parametr
					ExplanationViewer.Tag = this;
					// Wyświetl zawartość okna
					ExplanationViewer.Visibility = Visibility.Visible;
				}
			}
		}

		// Zdefiniuj metodę - obsługi akcji kliknięcia w lewej części
		private void leftPartExamGrid_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Ukryj oznaczenia odpowiedzi
			ResetAnswerMarks();
			// Przejdź do poprzedniego pytania
			GoToPrevQuestion();
		}

		// Zdefiniuj metodę - obsługi akcji kliknięcia w prawej części
		private void rightPartExamGrid_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Ukryj oznaczenia odpowiedzi
			ResetAnswerMarks();
			// Przejdź do następnego pytania
			GoToNextQuestion();
		}

		// Zdefiniuj metodę - obsługi akcji
		private void Window_CopyCommand(object sender, RoutedEventArgs e)
		{
			// Sprawdź warunek
			if (CurrentApp.isStartedExam &&
				QuestionListOverlay.Visibility == Visibility.Collapsed &&
				CaseStudyButton.Visibility == Visibility.Visible)
			{
				// Sprawdź czy studium przypadku jest widoczne
				if (CaseStudyViewer.Visibility == Visibility.Visible)
					// Ukryj element
					CaseStudyViewer.Visibility = Visibility.Collapsed;
				else
				{
					// Ukryj wszystkie elementy wyświetlone na stronie
					ResetQuestionViews();

					// Ukaż element
					CaseStudyViewer.Visibility = Visibility.Visible;
				}
			}
		}
	}
}
