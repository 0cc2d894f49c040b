/*
 * Holds the in-memory model of a test player: question kinds, questions with their answers and
 * pictures, sections, player settings, test metadata and a test package of testlets. Question2
 * keeps each picture twice, at the same index: as a base64 string in exhibits and as a decoded
 * BitmapImage in exhibitM. ClearImages frees the bitmaps but keeps null slots, and GetImage
 * decodes a slot again from base64 when asked. answersShuffle reorders the answers and rebuilds
 * the rightAnswers letters through answer ids, so the letters keep pointing at the same answers.
 * Test and TestPackage carry metadata plus collections of exams, sections and testlets.
 */
using Player.ServiceClasses;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Collections.ObjectModel;
using System;

namespace Player.DataClasses
{
    //Тип вопроса: у каждого из трёх видов вопросов есть несколько имён
    public enum QuestionType
    {
        /// <summary>
        /// None is 0, the default of a new Question2, and is never shuffled.
        /// </summary>
        None,
        //один верный ответ (radio button)
        singleAnswer,
        //несколько верных ответов (check box)
        multipleAnswers,
        //ответ вводится текстом
        Question_text,
        /// <summary>
        /// The aliases share numeric values, so a comparison with SingleChoice or Question_n_of_m
        /// matches singleAnswer, and two switch cases naming aliases of one value would not compile
        /// as duplicate labels.
        /// </summary>
        SingleChoice = singleAnswer,
        MultipleChoice = multipleAnswers,
        /// <summary>
        /// Question_n_of_m maps to the single-answer kind and Question_abcd to the multiple-answer
        /// kind.
        /// </summary>
        Question_n_of_m = singleAnswer,
        Question_abcd = multipleAnswers
    }

    //Тип теста: Version1 - содержимое в RTF, Version2 - в HTML
    public enum TestType
    {
        /// <summary>
        /// examsimulation is 0 and is the value Test.testType starts with.
        /// </summary>
        examsimulation,
        Version1,
        Version2,
        TYPE_QUESTION_ANSWER = Version1
    }

    /// <summary>
    /// One question: text, answers, pictures, the user's answer and result, and its links to a
    /// section, exam and testlet.
    /// </summary>
    public class Question2
    {
        public int id { get; set; }

        public string name { get; set; }
        public string question { get; set; }
        public string questionAsText { get; set; }
        public string caseStudy { get; set; }
        public string examCaseStudy { get; set; }
        public string explanation { get; set; }

        //type определяет тип вопроса
        public QuestionType type { get; set; }

        //section: раздел, которому принадлежит данный вопрос
        public Section section { get; set; }

        //Коллекция ответов на вопрос ответе в формате класса Answer
        public ObservableCollection<Answer> answers
        {
            // The property and the public field answerItems are the same storage, so assigning
            // either replaces the collection seen through both.
            get { return answerItems; }
            set { answerItems = value; }
        }

        public ObservableCollection<Answer> answerItems = new ObservableCollection<Answer>();

        //Коллекция вспомогательных изображений
        //в этой коллекции будут храниться BitmapImage - те, что загружаются в память
        private ObservableCollection<BitmapImage> exhibitM = new ObservableCollection<BitmapImage>();

        //exhibits - основная коллекция картинок
        public ObservableCollection<string> exhibits = new ObservableCollection<string>();

        //Вариант ответа
        //UserAnswer может принимать в себя варианты ответов. К примеру abcde (всё верно для случая multipleanswers) или b (для типов  truefalse, singleanswer и т.д.)
        public string userAnswer { get; set; }

        //Метка вопроса 
        public bool isMarked { get; set; }

        //Верные ответы
        public string rightAnswers { get; set; }

        //Номер (текстом) вопроса - в случае обычного exam и testlet - целые числа (может быть и буквенный номер)
        //В случае examsimulation может быть объединением строк
        public string number { get; set; }

        //Результат
        public string result { get; set; }

        //Цвет результата
        public Color resultColor { get; set; }

        public int examId { get; set; }
        public int testletId { get; set; }

        public Question2()
        {
            testletId = examId = id = 0;
            // Strings start as "" rather than null; answersShuffle reads rightAnswers.Length and
            // would fail on null. examCaseStudy and shortCaseStudy are not set here.
            questionAsText = number = result = rightAnswers = explanation = caseStudy = question = name = "";
            userAnswer = "";
            type = QuestionType.None;
            isMarked = false;
            answers.Clear();

        }

        ////Добавляем изображение
        public void AddImage(BitmapImage imageToExhibit)
        {
            //Добавляем (позже) BitmapImage картинки в коллекцию
            exhibitM.Add(imageToExhibit);
            // Both collections get one entry per picture, so an index means the same picture in
            // exhibitM and exhibits.
            exhibits.Add(UtilityHelpers.BitmapImageToBase64(imageToExhibit));
        }

        /// <summary>
        /// Returns the decoded picture at indexValue, or null when the index is at or past the
        /// count.
        /// </summary>
        public BitmapImage GetImage(int indexValue)
        {
            if (indexValue < exhibitM.Count)
            {
                // A null slot is one left by ClearImages; it is decoded from the base64 copy and
                // cached. Example: after two AddImage calls and ClearImages, exhibitM is [null,
                // null]; GetImage(1) decodes exhibits[1] and stores it, and a second call returns
                // the cached bitmap.
                if (exhibitM[indexValue] == null)
                    exhibitM[indexValue] = UtilityHelpers.Base64ToBitmapImage(exhibits[indexValue]);
                return exhibitM[indexValue];
            }
            else
            {
                return null;
            }
        }

        public int GetImageCount()
        {
            // exhibitM and exhibits have the same count as long as pictures change only through
            // these methods, since each of them updates both.
            return 
                exhibitM.Count;
        }

        //Удалить определенное изображене из памяти (когда, например, нажимаешь на снимимок на вопросе)
        public void RemoveImageAt(int indexValue)
        {
            // Removing the same index from both collections keeps them aligned.
            exhibitM.RemoveAt(indexValue);
            exhibits.RemoveAt(indexValue);
        }

        //Удаляем все изображения из памяти экземпляра вопроса
        public void ClearImages()
        {
            // Drops the decoded bitmaps but refills one null per base64 string, so counts and
            // indexes stay valid and GetImage can rebuild each picture later.
            exhibitM.Clear();
            foreach (string s in exhibits)
            {
                exhibitM.Add(null);
            }
        }



        #region Работа с s\shortCaseStudy
        //Описание кейса в кратком варианте (shortCaseStudy)
        private string _shortCaseStudy;
        public string shortCaseStudy
        {
            get { return _shortCaseStudy; }
            set { _shortCaseStudy = value; }
        } 

        #endregion 

        //Один генератор на все вопросы: генераторы, созданные подряд, получают одно и то же начальное значение
        private static Random random = new Random();

        //Перемешиваем варианты ответов и пересчитываем верные ответы
        internal void answersShuffle()
        {
            // Only choice questions are shuffled; text-answer questions and None keep their order.
            if (type == QuestionType.singleAnswer || type == QuestionType.multipleAnswers)
            {
                // Right answers are letters meaning positions, so they are turned into answer ids
                // before positions change.
                ObservableCollection<int> rightAnswerIds = new ObservableCollection<int>();
                for (int i = 0; i < rightAnswers.Length; i++)
                {
                    int answerIndex = UtilityHelpers.indexByAbcSymbol(rightAnswers[i].ToString());
                    rightAnswerIds.Add(answers[answerIndex].id);
                }

                ObservableCollection<Answer> shuffled = new ObservableCollection<Answer>();
                for (int i = 0; i < answers.Count; i++)
                {
                    // Inserting the i-th answer at a random place among the i+1 available builds a
                    // random permutation in one pass.
                    shuffled.Insert(random.Next(0, i + 1), answers[i]);
                }
                // The setter swaps in the new collection instead of reordering the old one in
                // place.
                answers = shuffled;

                // The letters are rebuilt in position order. Example: ids [10, 20, 30] with
                // rightAnswers "b" give rightAnswerIds [20]; if the shuffle yields [20, 30, 10],
                // id 20 is at index 0 and rightAnswers becomes the letter for index 0.
                rightAnswers = "";
                for (int i = 0; i < answers.Count; i++)
                {
                    foreach (int rightId in rightAnswerIds)
                    {
                        if (rightId == answers[i].id)
                            rightAnswers += UtilityHelpers.abcSymbolByIndex(i);
                    }
                }
            }
        }
    }

    //Класс Раздела
    public class Section
    {
        #region private

        private int _id;
        private String _name;
        private int _counter;
        private bool _isChecked;

        #endregion

        #region get\set

        public int id
        {
            get { return _id; }
            set { _id = value; }
        }

        public String name
        {
            get { return _name; }
            set { _name = value; }
        }

        public int counter
        {
            get { return _counter; }
            set { _counter = value; }
        }
 
        #endregion

        /// <summary>
        /// New sections start checked, so each one counts as selected until the user clears it.
        /// </summary>
        public Section()
        {
            id = counter = 0;
            name = "";
            isChecked = true;

        }

        public bool isChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; }
        }

    }

    //DataSettings - класс установок
    public class DataSettings
    {
        private bool _isTimerOn;

        /// <summary>
        /// Defaults: the timer runs, and neither questions nor answers are randomized.
        /// </summary>
        public DataSettings()
        {
            isTimerOn = true;
            isRandomAnswers = isRandomQuestions = false;
             
        }
        public bool isTimerOn
        {
            get { return _isTimerOn; }
            set { _isTimerOn = value; }
        }
        private bool _isRandomQuestions;

        public bool isRandomQuestions
        {
            get { return _isRandomQuestions; }
            set { _isRandomQuestions = value; }
        }

        private bool _isRandomAnswers;


        public bool isRandomAnswers
        {
            get { return _isRandomAnswers; }
            set { _isRandomAnswers = value; }
        }
    }

    /// <summary>
    /// Describes one test: scoring and time limit, text metadata, its exams, sections and the time
    /// limits offered for an exam.
    /// </summary>
    public class Test
    {

        #region private
        private int _id;
        private string _name;

        private string _number;

        private int _passingScore;

        private int _timeLimitMinutes;

        private string _description;

        private string _testCode;

        private string _testVersion;

        private string _dateDate;

        private string _examAuthor;

        /// <summary>
        /// The collections are created up front, so a new Test has empty lists rather than null
        /// ones.
        /// </summary>
        private ObservableCollection<Exam> _examsCollection = new ObservableCollection<Exam>();

        private ObservableCollection<Section> _sectionsCollection = new ObservableCollection<Section>();

        private ObservableCollection<int> _timeLimitSelectionMinutesOnExam = new ObservableCollection<int>();

        #endregion

        #region get\set

        public int id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string number
        {
            get { return _number; }
            set { _number = value; }
        }
        public int passingScore
        {
            get { return _passingScore; }
            set { _passingScore = value; }
        }
        public int timeLimitMinutes
        {
            get { return _timeLimitMinutes; }
            set { _timeLimitMinutes = value; }
        }
        public string description
        {
            get { return _description; }
            set { _description = value; }
        }
        public string testCode
        {
            get { return _testCode; }
            set { _testCode = value; }
        }
        public string testVersion
        {
            get { return _testVersion; }
            set { _testVersion = value; }
        }
        public string dateDate
        {
            get { return _dateDate; }
            set { _dateDate = value; }
        }
        public string examAuthor
        {
            get { return _examAuthor; }
            set { _examAuthor = value; }
        }

        public ObservableCollection<Exam> exams
        {
            get { return _examsCollection; }
            set { _examsCollection = value; }
        }
        public ObservableCollection<Section> sections
        {
            get { return _sectionsCollection; }
            set { _sectionsCollection = value; }
        }
        public ObservableCollection<int> timeLimitSelectionMinutesOnExam
        {
            get { return _timeLimitSelectionMinutesOnExam; }
            set { _timeLimitSelectionMinutesOnExam = value; }
        }
        #endregion


        /// <summary>
        /// A new test counts as an exam simulation until the loader sets another type.
        /// </summary>
        public TestType testType = TestType.examsimulation;

        public Test()
        {
            timeLimitMinutes = passingScore = id = 0;
            // testVersion, dateDate, examAuthor and shortDescription are not set here and stay
            // null.
            testCode = number = description = name = "";
        }

        public ObservableCollection<ContentImage> contentImages = new ObservableCollection<ContentImage>();

        //metod
        public Exam FindExamByName(string p_name)
        {
            // Returns the first exam whose name equals p_name exactly (case-sensitive), or null
            // when none does.
            foreach (Exam e in exams)
            {
                if (p_name == e.name)
                    return e;
            }
            return null;
        }

        private string _shortDescription;

        public string shortDescription
        {
            get { return _shortDescription; }
            set { _shortDescription = value; }
        }
    }


    public class Placeholder
    {
        public Placeholder()
        {

        }
    }


    public class TestPackage
    {
        /// <summary>
        /// Stays null until set; the lists start empty.
        /// </summary>
        public TestInfo testInfo = null;
        public ObservableCollection<Testlet> testletList = new ObservableCollection<Testlet>();
        public ObservableCollection<Section> sectionList = new ObservableCollection<Section>();

        public TestPackage()
        {
        }

        /// <summary>
        /// Repeats the scalar metadata of Test without its collections.
        /// </summary>
        public class TestInfo
        {
            private int _id;
            private string _name;
            private string _number;
            private int _passingScore;
            private int _timeLimitMinutes;
            private string _description;
            private string _testCode;
            private string _testVersion;
            private string _dateDate;
            private string _examAuthor;

            public int id
            {
                get { return _id; }
                set { _id = value; }
            }

            public string name
            {
                get { return _name; }
                set { _name = value; }
            }

            public string number
            {
                get { return _number; }
                set { _number = value; }
            }

            public int passingScore
            {
                get { return _passingScore; }
                set { _passingScore = value; }
            }

            public int timeLimitMinutes
            {
                get { return _timeLimitMinutes; }
                set { _timeLimitMinutes = value; }
            }

            public string description
            {
                get { return _description; }
                set { _description = value; }
            }

            public string testCode
            {
                get { return _testCode; }
                set { _testCode = value; }
            }

            public string testVersion
            {
                get { return _testVersion; }
                set { _testVersion = value; }
            }

            public string dateDate
            {
                get { return _dateDate; }
                set { _dateDate = value; }
            }

            public string examAuthor
            {
                get { return _examAuthor; }
                set { _examAuthor = value; }
            }

            public TestInfo()
            {
            }
        }

        /// <summary>
        /// A group of questions sharing one case study, tied to a test by testId.
        /// </summary>
        public class Testlet
        {
            private int _id;
            private string _name;
            private int _testId;
            private string _caseStudy;
            /// <summary>
            /// Questions are kept as integers, not Question2 objects, so they have to be looked up
            /// elsewhere.
            /// </summary>
            private ObservableCollection<int> _questions = new ObservableCollection<int>();

            public int id
            {
                get { return _id; }
                set { _id = value; }
            }

            public string name
            {
                get { return _name; }
                set { _name = value; }
            }

            public int testId
            {
                get { return _testId; }
                set { _testId = value; }
            }

            public string caseStudy
            {
                get { return _caseStudy; }
                set { _caseStudy = value; }
            }

            public ObservableCollection<int> questions
            {
                get { return _questions; }
                set { _questions = value; }
            }

            public Testlet()
            {
            }
        }
    }

}
