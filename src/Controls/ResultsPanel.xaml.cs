using System;
using System.Windows.Controls;
using System.Windows.Media;
using Player.DataClasses;

namespace Player.Controls
{
    public partial class ResultsPanel : UserControl
    {

        public static App CurrentApp
        {
            get
            {
                return (App)System.Windows.Application.Current;
            }
        }

        public ResultsPanel()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Scores the questions of the exam and shows the score, the verdict and each result
        /// </summary>
        public void ShowResults()
        {
            int rightCount = 0;
            int number = 0;
            foreach (Question2 question in CurrentApp.examQuestions)
            {
                number++;
                question.number = number.ToString();

                if (IsAnswerRight(question))
                {
                    rightCount++;
                    question.result = "Right";
                    question.resultColor = Colors.Green;
                }
                else
                {
                    question.result = "Wrong";
                    question.resultColor = Colors.Red;
                }
            }

            // The loader brings the passing score to a scale of 1000, so the score uses it too.
            int score = (0 == number) ? 0 : rightCount * 1000 / number;
            int passingScore = CurrentApp.CurrentTest.passingScore;
            bool isPassed = score >= passingScore;

            scoreText.Text = "Your score: " + score.ToString() + " of 1000";
            passingScoreText.Text = "Passing score: " + passingScore.ToString();
            verdictText.Text = isPassed ? "Passed" : "Failed";
            verdictText.Foreground = new SolidColorBrush(isPassed ? Colors.Green : Colors.Red);

            resultsList.ItemsSource = null;
            resultsList.ItemsSource = CurrentApp.examQuestions;
        }

        /// <summary>
        /// A typed answer must equal the right one but for case and outer spaces; the letters of
        /// a choice must be the right answers' letters, in any order.
        /// </summary>
        private static bool IsAnswerRight(Question2 question)
        {
            if (QuestionType.Question_text == question.type)
                return string.Equals(question.userAnswer.Trim(), question.rightAnswers.Trim(), StringComparison.OrdinalIgnoreCase);

            char[] userLetters = question.userAnswer.ToCharArray();
            char[] rightLetters = question.rightAnswers.ToCharArray();
            Array.Sort(userLetters);
            Array.Sort(rightLetters);

            return new string(userLetters) == new string(rightLetters);
        }
    }
}
