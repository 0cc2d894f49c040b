/*
 * Starts a practice session either from one chosen exam or from the checked sections across every
 * exam of the current test, and copies the randomize and timer checkboxes into the app's shared
 * settings. Both start buttons set a viewer margin and an app state, then call GenerateQuestions.
 * GenerateQuestions refills the app's examQuestions, optionally shuffles them, loads the numbers
 * 1..n into the main window's question combo and calls StartExam. The exam radio button picks
 * which source is used and enables the matching selector.
 */
using System.Windows;
using System.Windows.Controls;

namespace Player.Controls
{
    public partial class ExamListPanel : UserControl
    {

        /// <summary>
        /// Casts the running Application to App; every handler here reads and writes shared state
        /// through it.
        /// </summary>
        public static App CurrentApp
        {
            get
            {
                return (App)System.Windows.Application.Current;
            }
        }

        public ExamListPanel()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The null checks let this run while a named control is still unassigned, as can happen
        /// while InitializeComponent is still loading the XAML.
        /// </summary>
        private void OnExamRadioChecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (null != examComboBox) examComboBox.IsEnabled = true;
            if (null != sectionListBox) sectionListBox.IsEnabled = false;
        }

        private void OnExamRadioUnchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (null != examComboBox) examComboBox.IsEnabled = false;
            if (null != sectionListBox) sectionListBox.IsEnabled = true;
        }

        /// <summary>
        /// Exam mode gives the case study viewer a right margin of 30 and sets state Stopped before
        /// the questions are built.
        /// </summary>
        private void OnStartExamClick(object sender, System.Windows.RoutedEventArgs e)
        {
            MainWindow mainWindow = CurrentApp.MainWindow as MainWindow;
            mainWindow.CaseStudyViewer.Margin = new System.Windows.Thickness(50, 50, 30, 14);
            CurrentApp.CurrentState = App.AppState.Stopped;
            GenerateQuestions();
        }

        /// <summary>
        /// Section mode uses a right margin of 120 and state Running.
        /// </summary>
        private void OnStartSectionClick(object sender, System.Windows.RoutedEventArgs e)
        {
            MainWindow mainWindow = CurrentApp.MainWindow as MainWindow;
            mainWindow.CaseStudyViewer.Margin = new System.Windows.Thickness(50, 50, 120, 14);
            CurrentApp.CurrentState = App.AppState.Running;
            GenerateQuestions();
        }

        /// <summary>
        /// Builds the question list according to the user settings
        /// </summary>
        private void GenerateQuestions()
        {
            // Caps how many questions enter the session. It is 5, except when CurrentIndex is -1,
            // where it becomes the total over every exam: exams with 3 and 4 questions give 7.
            int questionLimit = 5;
            /* default value */

            if (-1 == CurrentApp.CurrentIndex)
            {
                questionLimit = 0;
                foreach (DataClasses.Exam examItem in CurrentApp.CurrentTest.exams)
                {

                    DataClasses.Exam exam = (DataClasses.Exam)examItem;

                    questionLimit += exam.questions.Count;
                }
            }

            // Both shared lists are emptied first, so a new session never keeps questions from the
            // previous one.
            CurrentApp.dataInterestingQuestions.Clear();
            CurrentApp.examQuestions.Clear();
            // Display numbers for the question combo, kept in step with examQuestions: each added
            // question appends Count + 1, giving 1, 2, 3 and so on.
            System.Collections.ObjectModel.ObservableCollection<int> questionNumbers = new System.Collections.ObjectModel.ObservableCollection<int>();
            if (examSelectRadio.IsChecked.Value)
            {
                int counter = 0;
                DataClasses.Exam selectedExam = examComboBox.SelectedItem as DataClasses.Exam;
                foreach (DataClasses.Question2 question in selectedExam.questions)
                {
                    // User answer, number, result and mark are reset even for questions beyond the
                    // limit, so every question of the exam starts blank.
                    question.userAnswer = "";
                    question.number = "";
                    question.result = "";
                    question.isMarked = false;

                    counter++;
                    // Past the limit the loop goes on without adding; with a limit of 5 and 8
                    // questions, questions 6 to 8 are reset but left out.
                    if (counter > questionLimit) continue;

                    // Only the exam path copies the exam's case study onto each question.
                    question.examCaseStudy = selectedExam.caseStudy;
                    CurrentApp.examQuestions.Add(question);
                    questionNumbers.Add(questionNumbers.Count + 1);
                }

            }
            else
            {
                int counter = 0;
                foreach (DataClasses.Exam exam in CurrentApp.CurrentTest.exams)
                {
                    foreach (DataClasses.Question2 question in exam.questions)
                    {
                        foreach (DataClasses.Section section in sectionListBox.Items)
                        {
                            // A question is taken when a checked entry in the section list has the
                            // same name as its section; the counter and limit run across all exams
                            // together.
                            if (!(section.name == question.section.name && section.isChecked)) continue;

                            question.userAnswer = "";
                            question.number = "";
                            question.result = "";
                            question.isMarked = false;

                            counter++;
                            if (counter > questionLimit) continue;

                            CurrentApp.examQuestions.Add(question);
                            questionNumbers.Add(questionNumbers.Count + 1);
                        }
                    }
                }
            }

            /* randomize questions */
            if (CurrentApp.dataSettings.isRandomQuestions) ServiceClasses.UtilityHelpers.questionsShuffle();
            /* randomize answers */
            if (CurrentApp.dataSettings.isRandomAnswers) foreach (var question in CurrentApp.examQuestions)
                {
                    // Each selected question shuffles its own answers; the question-order shuffle
                    // just above runs first.
                    question.answersShuffle();
                }
            /* if no question generated */
            if (0 == CurrentApp.examQuestions.Count) return;

            /* refresh form */
            MainWindow mainWindow = CurrentApp.MainWindow as MainWindow;
            // Reached only when at least one question was added; otherwise the combo keeps its old
            // items and no exam starts. The handler is detached while ItemsSource is cleared and
            // replaced, so those changes do not run OnQuestionComboChanged, and is reattached
            // before StartExam.
            mainWindow.QuestionComboBox.SelectionChanged -= mainWindow.OnQuestionComboChanged;
            mainWindow.QuestionComboBox.ItemsSource = null;
            mainWindow.QuestionComboBox.ItemsSource = questionNumbers;
            mainWindow.QuestionComboBox.SelectionChanged += mainWindow.OnQuestionComboChanged;
            mainWindow.StartExam();

        }

        private void checkIsTimerOn_Checked_1(object sender, RoutedEventArgs e)
        {
            CurrentApp.dataSettings.isTimerOn = true;
        }

        private void checkIsTimerOn_Unchecked_1(object sender, RoutedEventArgs e)
        {
            CurrentApp.dataSettings.isTimerOn = false;
        }

        private void checkbox_RandomizeAnswer_Click_1(object sender, RoutedEventArgs e)
        {
            CurrentApp.dataSettings.isRandomAnswers = checkbox_RandomizeAnswer.IsChecked.Value;
        }

        private void checkbox_RandomizeQuestions_Click_1(object sender, RoutedEventArgs e)
        {
            CurrentApp.dataSettings.isRandomQuestions = checkbox_RandomizeQuestions.IsChecked.Value;
        }

        /// <summary>
        /// On load the two randomize checkboxes are set from the shared settings; the timer
        /// checkbox is not set here.
        /// </summary>
        private void UserControl_Loaded_1(object sender, RoutedEventArgs e)
        {
            checkbox_RandomizeAnswer.IsChecked = CurrentApp.dataSettings.isRandomAnswers;
            checkbox_RandomizeQuestions.IsChecked = CurrentApp.dataSettings.isRandomQuestions;
        }
    }
}
