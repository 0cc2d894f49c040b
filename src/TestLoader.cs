/*
 * Loads a test package from disk on a BackgroundWorker and installs it as the application's
 * current test. LoadDataFromFile starts the worker. LoadWorker_DoWork copies the file to a
 * temporary location, checks its first four bytes and overwrites them with a zip signature. It
 * then extracts the archive, picks a payload layout from the extracted file's leading characters
 * and builds CurrentApp.CurrentTest from the decoded JSON. Progress codes go to
 * LoadWorker_ProgressChanged, and completion goes to LoadWorker_RunWorkerCompleted, which either
 * reports failure or shows the exam; rich-text conversions are marshalled to the UI thread through
 * the dispatcher.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using Ionic.Zip;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Diagnostics;
using System.Windows.Documents;
using System.Text.RegularExpressions;
using System.Windows.Threading;

namespace Player {
    /// <summary>
    /// The loader keeps its own id counters for new exams, questions and answers, but the load path
    /// writes its result into the application-wide CurrentTest instead of returning it.
    /// </summary>
    public class TestLoader {
        /// <summary>
        /// Each read returns the current counter and then increments it, so every read uses up one
        /// id: the first read gives 1 and the next gives 2.
        /// </summary>
        public int NextExamId { get { return idCounters[0]++; } }
        public int NextQuestionId { get { return idCounters[1]++; } }
        public int NextAnswerId { get { return idCounters[2]++; } }
        /// <summary>
        /// The as cast yields null when the running Application is not an App, and every use below
        /// dereferences the result directly.
        /// </summary>
        public static App CurrentApp { get { return App.Current as App; } }
        #region [Load data from EXAMXML format]
        #region [Help functions]
        /// <summary>
        /// Index 0 counts exams, 1 questions and 2 answers. All start at 1, and the counters are
        /// per instance, so two TestLoader objects hand out overlapping ids.
        /// </summary>
        private int[] idCounters = { 1, 1, 1 };
        public DataClasses.Test CreateTest(string name) { return new DataClasses.Test { name = name, }; }
        public DataClasses.Exam CreateExam(string name) { return new DataClasses.Exam { name = name, id = NextExamId, }; }
        /// <summary>
        /// The question id is taken before any answers are built so that each answer's questionId
        /// points back to it. Choice questions get three empty answers, which uses three answer ids
        /// (1, 2 and 3 for a fresh loader's first choice question); other types get none.
        /// </summary>
        public DataClasses.Question2 CreateQuestion(string name, int examId, DataClasses.QuestionType questionType) {
            DataClasses.Question2 question = new DataClasses.Question2 { id = NextQuestionId, name = name, examId = examId, type = questionType, };
            if ((questionType == DataClasses.QuestionType.SingleChoice) || (questionType == DataClasses.QuestionType.MultipleChoice)) {
                question.answers.Add(CreateAnswer(string.Empty, question.id));
                question.answers.Add(CreateAnswer(string.Empty, question.id));
                question.answers.Add(CreateAnswer(string.Empty, question.id));
            }
            return question;
        }
        public DataClasses.Answer CreateAnswer(string answerText, int questionId) { return new DataClasses.Answer { id = NextAnswerId, answer = answerText, questionId = questionId, }; }
        #endregion
        /// <summary>
        /// Returns at once, before the file is read. The result shows up only through
        /// CurrentApp.CurrentTest when RunWorkerCompleted fires, on the thread that started the
        /// worker if that thread has a synchronization context.
        /// </summary>
        public void LoadDataFromFile(string fileName) {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(LoadWorker_DoWork);
            worker.WorkerReportsProgress = true;
            worker.ProgressChanged += new ProgressChangedEventHandler(LoadWorker_ProgressChanged);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(LoadWorker_RunWorkerCompleted);
            worker.WorkerSupportsCancellation = true;
            // The file name reaches LoadWorker_DoWork as e.Argument.
            worker.RunWorkerAsync(fileName);
        }

        /// <summary>
        /// Runs once DoWork ends, whether it finished normally, set e.Cancel or threw.
        /// </summary>
        private void LoadWorker_RunWorkerCompleted(
            object sender,
            RunWorkerCompletedEventArgs e
            ) {
            // A score of 100 or less is multiplied by ten (70 becomes 700), while a larger one is
            // kept. This runs before the failure check, so it also touches whatever test is
            // current after a failed load.
            if (CurrentApp.CurrentTest.passingScore <= 100) CurrentApp.CurrentTest.passingScore *= 10;
            MainWindow mainWindow = CurrentApp.MainWindow as MainWindow;
            // A load that threw counts as failed, like a cancelled one.
            if (e.Cancelled || null != e.Error) {
                MessageBox.Show(Properties.Resources.Text_Failed_To_Load_File + CurrentApp._lastSelectedExamPath,
                    Properties.Resources.AppTitle,
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);
                // Closing the main window is the failure path's only way out; no retry is offered.
                mainWindow.Close();
            } else mainWindow.ShowExam();
        }

        /// <summary>
        /// The value -1 empties the bar and -404 ends the application. Any other value is a
        /// percentage of the track width: 50 on a 300-pixel track gives a fill 150 pixels wide.
        /// </summary>
        private void LoadWorker_ProgressChanged(
            object sender,
            ProgressChangedEventArgs e
            ) {
            MainWindow mainWindow = CurrentApp.MainWindow as MainWindow;
            if (e.ProgressPercentage == -1) mainWindow.LoadingView.ProgressBarFill.Width = 0;
            else if (e.ProgressPercentage == -404) {
                // Shutdown exits with code 1. DoWork returns straight after reporting -404, so no
                // further stages are reported.
                Application.Current.Shutdown(1);
            } else {
                // The track width is read again on each report, so a resize between reports is
                // reflected in the next one.
                double newWidth = mainWindow.LoadingView.ProgressBarTrack.ActualWidth;
                mainWindow.LoadingView.ProgressBarFill.Width = e.ProgressPercentage * newWidth / 100;
            }
        }

        /// <summary>
        /// Reports stages 1, 2, 3, 5, 10 and 15, then steps from 15 to 100 across the questions. A
        /// missing file, an archive error or an empty result ends the work with e.Cancel, while
        /// unsupported headers and JSON end it with -404.
        /// </summary>
        private void LoadWorker_DoWork(
            object sender,
            DoWorkEventArgs e
            ) {
            BackgroundWorker worker = sender as BackgroundWorker;
            string filename = e.Argument as string;
            // Resets the bar before any file work so that a previous load's fill does not linger.
            worker.ReportProgress(-1);
            // Setting e.Cancel is what makes the completion handler show the failure message;
            // CancelAsync only raises CancellationPending.
            if (!File.Exists(filename)) {
                worker.CancelAsync();
                e.Cancel = true;
                return;
            }
            worker.ReportProgress(1);

            string currentDirectory = Directory.GetCurrentDirectory();
            try {
                // Creates a folder under the directory named by an environment variable if it is
                // missing. Any exception is swallowed, so a failure here does not stop the load.
                if (!Directory.Exists(Environment.GetEnvironmentVariable(ServiceClasses.UtilityHelpers.DecryptString("5faC2IgIN4M=")) + ServiceClasses.UtilityHelpers.DecryptString("gr1xf40RxcCnJyOd53/8MA=="))) Directory.CreateDirectory(Environment.GetEnvironmentVariable(ServiceClasses.UtilityHelpers.DecryptString("5faC2IgIN4M=")) + ServiceClasses.UtilityHelpers.DecryptString("gr1xf40RxcCnJyOd53/8MA=="));
            } catch (Exception) { }
            string tempDirectory = Environment.GetEnvironmentVariable(ServiceClasses.UtilityHelpers.DecryptString("5faC2IgIN4M="));
            // The copy's name joins the current timestamp with the upper-case MD5 hex of the
            // original file name, so loading the same file twice at different moments produces
            // different copies.
            string appTemp = tempDirectory +
                ServiceClasses.UtilityHelpers.DecryptString("kSlYsTc8l0w=") +
                ServiceClasses.UtilityHelpers.DateToLongTimestamp(DateTime.Now).ToString() +
                ServiceClasses.UtilityHelpers.DecryptString("Z8DAIU1VeYM=") +
                ServiceClasses.UtilityHelpers.ComputeMd5Hex(Path.GetFileName(filename)).ToUpper() +
                ServiceClasses.UtilityHelpers.DecryptString("GLZyDUCz8ss=");
            // File.Copy without overwrite throws if the target already exists, so any file at that
            // path is deleted first; File.Delete on a missing file does nothing.
            File.Delete(appTemp);
            File.Copy(filename, appTemp);
            // Changes the working directory for the whole process, not just this worker.
            Directory.SetCurrentDirectory(tempDirectory);
            worker.ReportProgress(2);

            filename = appTemp;
            File.SetAttributes(filename, File.GetAttributes(filename) & ~FileAttributes.ReadOnly);
            byte[] header4Bytes = new byte[4];
            // A file shorter than four bytes leaves the unread header bytes at zero.
            using (FileStream fs = File.OpenRead(filename)) {
                fs.Read(header4Bytes, 0, 4);
                fs.Close();
            }
            string fileType = ServiceClasses.UtilityHelpers.BytesToString(header4Bytes);
            if (!fileType.Equals(ServiceClasses.UtilityHelpers.DecryptString("GOx8Ers/2Ic=")))
                {
                // For any other header the first byte must be 81 or 69; anything else reports
                // -404, which shuts the application down.
                if (!(header4Bytes[0] == 81 || header4Bytes[0] == 69)) {
                    worker.ReportProgress(-404);
                    return;
                }
                if (header4Bytes[0] == 69) {
                    // Subtracting 48 turns ASCII digit bytes into digit values, so bytes 48, 48,
                    // 50 give 0*100 + 0*10 + 2 = 2. Only 1 and 2 pass, and non-digit bytes produce
                    // other numbers that are rejected.
                    int version = 100 * (header4Bytes[1] - 48) +
                             10 * (header4Bytes[2] - 48) +
                             (header4Bytes[3] - 48);
                    if ((version != 1) && (version != 2)) {
                        worker.ReportProgress(-404);
                        return;
                    }
                }
            }
            // These four bytes are the standard zip local-file-header signature, which lets
            // DotNetZip open the copy whatever header it had.
            byte[] newHeader4Bytes = { (byte)'P', (byte)'K', 3, 4 };
            // OpenWrite does not truncate, so only the first four bytes change and the rest of the
            // archive stays intact.
            using (FileStream ss = File.OpenWrite(filename)) {
                ss.Write(newHeader4Bytes, 0, 4);
                ss.Close();
            }

            // Removes a leftover file named after the temp copy plus a fixed suffix, if one
            // exists.
            if (File.Exists(filename + ServiceClasses.UtilityHelpers.DecryptString("oC+UniBeaDQ="))) File.Delete(filename + ServiceClasses.UtilityHelpers.DecryptString("oC+UniBeaDQ="));
            string zipfilename = String.Empty;
            try {
                // A bare file name works here only because the working directory is the temp
                // directory.
                using (ZipFile zip = ZipFile.Read(Path.GetFileName(filename))) {
                    string extractDirectory = Directory.GetCurrentDirectory();
                    foreach (ZipEntry entry in zip) {
                        // Every entry is checked before it is extracted. One resolving outside the
                        // folder throws, and the catch below turns that into the same cancelled
                        // load as a corrupt archive.
                        if (!IsInsideFolder(extractDirectory, entry.FileName))
                            throw new InvalidDataException("Archive entry is outside the extraction folder.");
                        zipfilename = entry.FileName;
                        entry.Extract(ExtractExistingFileAction.OverwriteSilently);
                    }
                }
            } catch (Exception) {
                MessageBox.Show(
                    ServiceClasses.UtilityHelpers.DecryptString("VsN/1t0ekvIpF+MSr5TEmcdBwUQTWs/nkrXqnsGv/dMbJW12QJuOAGfAwCFNVXmD"),
                    ServiceClasses.UtilityHelpers.DecryptString("h1vQ0mGo53xYdh5LBs4umg=="),
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);
                // Cancelling makes the completion handler show its own failure message after this
                // one and close the main window.
                e.Cancel = true;
                return;
            }
            File.Delete(filename);
            string jsonString = string.Empty;
            // These defaults serve the sectioned layout, which fills data_new and its two
            // collections; the other layouts only set jsonString and testType.
            DataClasses.TestType testType = DataClasses.TestType.Version1;
            DataClasses.TestPackage data_new = new DataClasses.TestPackage();
            ObservableCollection<DataClasses.Question2> data_new_questions = new ObservableCollection<DataClasses.Question2>();
            ObservableCollection<DataClasses.ContentImage> data_new_contentImages = new ObservableCollection<DataClasses.ContentImage>();
            // Opened read-write and locked over its whole length while parsing; the lock ends when
            // the stream closes.
            using (FileStream ssrc = new FileStream(zipfilename, FileMode.Open, FileAccess.ReadWrite)) {
                ssrc.Lock(0, ssrc.Length);
                // The first 12 characters choose the layout. The stream is then rewound so that
                // ReadFileContent reads from the start.
                string strAnalizeSignature = ServiceClasses.UtilityHelpers.ReadFileContentUpTo(ssrc, 12);
                worker.ReportProgress(3);
                ssrc.Seek(0, SeekOrigin.Begin);
                // Each branch drops a fixed-length prefix before decoding: 7 or 6 characters
                // before decompressing from base64, or 218, 320 or 228 characters before plain
                // base64 decoding as UTF-8. If no signature matches, jsonString stays empty.
                if (-1 != strAnalizeSignature.IndexOf(ServiceClasses.UtilityHelpers.DecryptString("cJm0m0WgyBk=")))
                {
                    jsonString = ServiceClasses.UtilityHelpers.ReadFileContent(ssrc);
                    testType = DataClasses.TestType.Version1;
                    jsonString = ServiceClasses.UtilityHelpers.DecompressFromBase64(jsonString.Substring(7));
                } else if (-1 != strAnalizeSignature.IndexOf(ServiceClasses.UtilityHelpers.DecryptString("s5IlKUTgeb8=")))
                {
                    jsonString = ServiceClasses.UtilityHelpers.ReadFileContent(ssrc);
                    testType = DataClasses.TestType.Version2;
                    jsonString = ServiceClasses.UtilityHelpers.DecompressFromBase64(jsonString.Substring(6));
                } else if (-1 != strAnalizeSignature.IndexOf(ServiceClasses.UtilityHelpers.DecryptString("QC3T9hHCjRM=")))
                {
                    jsonString = ServiceClasses.UtilityHelpers.ReadFileContent(ssrc);
                    testType = DataClasses.TestType.Version2;
                    jsonString = ServiceClasses.UtilityHelpers.DecodeBase64(jsonString.Substring(218), System.Text.Encoding.UTF8);
                } else if (-1 != strAnalizeSignature.IndexOf(ServiceClasses.UtilityHelpers.DecryptString("JDdsUV1eWMQ=")))
                {
                    jsonString = ServiceClasses.UtilityHelpers.ReadFileContent(ssrc);
                    testType = DataClasses.TestType.Version1;
                    jsonString = ServiceClasses.UtilityHelpers.DecodeBase64(jsonString.Substring(320), System.Text.Encoding.UTF8);
                } else if (-1 != strAnalizeSignature.IndexOf(ServiceClasses.UtilityHelpers.DecryptString("lUGnjd+UPSU=")))
                {
                    jsonString = ServiceClasses.UtilityHelpers.ReadFileContent(ssrc);
                    testType = DataClasses.TestType.Version2;
                    jsonString = ServiceClasses.UtilityHelpers.DecodeBase64(jsonString.Substring(228), System.Text.Encoding.UTF8);
                } else if (-1 != strAnalizeSignature.IndexOf(ServiceClasses.UtilityHelpers.DecryptString("tNY7HnGiRUs=")))
                {
                    // The sectioned layout skips 321 bytes and then reads length-prefixed strings:
                    // two counts, three base64 JSON blocks (test info, testlets, sections) and
                    // then one block per question and one per image.
                    ssrc.Seek(321, SeekOrigin.Begin);
                    string questionCountText = ServiceClasses.UtilityHelpers.ReadLengthPrefixedString(ssrc);
                    string imageCountText = ServiceClasses.UtilityHelpers.ReadLengthPrefixedString(ssrc);
                    // An unparsable count becomes zero, which simply skips the matching loop.
                    int questionCount = ServiceClasses.UtilityHelpers.ParseIntOrZero(questionCountText);
                    int imageCount = ServiceClasses.UtilityHelpers.ParseIntOrZero(imageCountText);

                    string testJsonString = ServiceClasses.UtilityHelpers.ReadLengthPrefixedString(ssrc);
                    string testletJsonString = ServiceClasses.UtilityHelpers.ReadLengthPrefixedString(ssrc);
                    string sectionJsonString = ServiceClasses.UtilityHelpers.ReadLengthPrefixedString(ssrc);

                    data_new.testInfo = JsonConvert.DeserializeObject<DataClasses.TestPackage.TestInfo>(ServiceClasses.UtilityHelpers.DecodeBase64(testJsonString, System.Text.Encoding.UTF8));
                    data_new.testletList = JsonConvert.DeserializeObject<ObservableCollection<DataClasses.TestPackage.Testlet>>(ServiceClasses.UtilityHelpers.DecodeBase64(testletJsonString, System.Text.Encoding.UTF8));
                    data_new.sectionList = JsonConvert.DeserializeObject<ObservableCollection<DataClasses.Section>>(ServiceClasses.UtilityHelpers.DecodeBase64(sectionJsonString, System.Text.Encoding.UTF8));

                    for (int i = 0; i < questionCount; i++) {
                        string dataString = ServiceClasses.UtilityHelpers.DecodeBase64(ServiceClasses.UtilityHelpers.ReadLengthPrefixedString(ssrc), System.Text.Encoding.UTF8);
                        DataClasses.Question2 one_question = JsonConvert.DeserializeObject<DataClasses.Question2>(dataString);
                        one_question.ClearImages();
                        data_new_questions.Add(one_question);
                    }

                    for (int i = 0; i < imageCount; i++) {
                        string dataString = ServiceClasses.UtilityHelpers.DecodeBase64(ServiceClasses.UtilityHelpers.ReadLengthPrefixedString(ssrc), System.Text.Encoding.UTF8);
                        DataClasses.ContentImage one_contentImage = JsonConvert.DeserializeObject<DataClasses.ContentImage>(dataString);
                        data_new_contentImages.Add(one_contentImage);
                    }
                }
                worker.ReportProgress(5);
                ssrc.Close();
            }
            File.Delete(zipfilename);
            // The original working directory is restored only on this path; the earlier returns
            // leave it at the temp directory.
            Directory.SetCurrentDirectory(currentDirectory);

            if (fileType == ServiceClasses.UtilityHelpers.DecryptString("GOx8Ers/2Ic=")) {
                // The old test's exam list is emptied before the reference is replaced, so any
                // other holder of the old object also sees no exams.
                CurrentApp.CurrentTest.exams.Clear();
                CurrentApp.CurrentTest = new DataClasses.Test();
                CurrentApp.CurrentTest.name = data_new.testInfo.name;
                CurrentApp.CurrentTest.number = data_new.testInfo.number;
                CurrentApp.CurrentTest.passingScore = data_new.testInfo.passingScore;
                CurrentApp.CurrentTest.timeLimitMinutes = data_new.testInfo.timeLimitMinutes;
                CurrentApp.CurrentTest.description = data_new.testInfo.description;
                CurrentApp.CurrentTest.testCode = data_new.testInfo.testCode;
                CurrentApp.CurrentTest.testVersion = data_new.testInfo.testVersion;
                CurrentApp.CurrentTest.dateDate = data_new.testInfo.dateDate;
                CurrentApp.CurrentTest.examAuthor = data_new.testInfo.examAuthor;
                CurrentApp.CurrentTest.testType = DataClasses.TestType.Version2;
                CurrentApp.CurrentTest.sections = data_new.sectionList;
                CurrentApp.CurrentTest.contentImages = data_new_contentImages;

                // Each testlet becomes an exam. Its question ids are matched by a linear scan of
                // all decoded questions, where the first match wins and ids with no match are
                // skipped. The exam's question order follows the testlet's id list.
                foreach (DataClasses.TestPackage.Testlet one_testlet in data_new.testletList) {
                    DataClasses.Exam one_exam = new DataClasses.Exam {
                        id = one_testlet.id,
                        name = one_testlet.name,
                        testId = one_testlet.testId,
                        caseStudy = one_testlet.caseStudy,
                        questions = new ObservableCollection<DataClasses.Question2>(),
                    };
                    foreach (int one_question_id in one_testlet.questions) {
                        foreach (DataClasses.Question2 one_question in data_new_questions)
                            if (one_question.id == one_question_id) {
                                one_question.questionAsText = ServiceClasses.UtilityHelpers.convertHtmlToPlainText(one_question.question);
                                one_exam.questions.Add(one_question);
                                break;
                            }
                    }
                    CurrentApp.CurrentTest.exams.Add(one_exam);
                }
            }
            else {
                // Every other format is a single JSON Test. A parse failure offers the
                // unsupported-file prompt and then reports -404, which shuts the application down.
                try {
                    CurrentApp.CurrentTest.exams.Clear();
                    CurrentApp.CurrentTest = JsonConvert.DeserializeObject<DataClasses.Test>(jsonString);
                    CurrentApp.CurrentTest.testType = testType;
                } catch (Exception) {
                    ShowUnsupportedFileMessage();
                    worker.ReportProgress(-404);
                    return;
                }
            }
            if (CurrentApp.CurrentTest.sections.Count == 0)
                CurrentApp.CurrentTest.sections.Add(new DataClasses.Section { id = 0, name = ServiceClasses.UtilityHelpers.DecryptString("VaGWlpYhNxc7fPbTwJQX6Q==") });
            worker.ReportProgress(10);

            // Version1 descriptions are RTF and are converted through a RichTextBox. The others
            // have their tags stripped by a lazy regex, so "<p>Hi</p>" becomes "Hi".
            if (CurrentApp.CurrentTest.testType == DataClasses.TestType.Version1) {
                CurrentApp.CurrentTest.shortDescription = convertRtfToPlainText(
                CurrentApp.CurrentTest.description
                );
            } else {
                CurrentApp.CurrentTest.shortDescription = Regex.Replace(
                   CurrentApp.CurrentTest.description,
                   "<(.|\\n)*?>",
                   string.Empty);
            }
            worker.ReportProgress(15);

            // The total question count is the divisor for progress. When it is zero the whole pass
            // is skipped, which also avoids dividing by zero.
            int qCount = 0;
            foreach (DataClasses.Exam one_exam in CurrentApp.CurrentTest.exams) qCount += one_exam.questions.Count;
            int step = 1;
            if (qCount > 0) {
                foreach (DataClasses.Exam one_exam in CurrentApp.CurrentTest.exams) {
                    if (CurrentApp.CurrentTest.testType == DataClasses.TestType.Version1) {
                        // Dispatcher.Invoke runs the lambda synchronously on the UI thread because
                        // FlowDocument and RichTextBox are UI objects. The result comes back
                        // through the captured res variable, and the argument passed in is
                        // ignored.
                        object res = new object();
                        Application.Current.Dispatcher.Invoke(new Action<object>((resObject) => {
                            res = publishDocument(ServiceClasses.UtilityHelpers.CreateDocumentFromXaml(one_exam.caseStudy, DataFormats.Rtf).get());
                        }), res);
                        one_exam.caseStudy = res as string;
                    }
                    foreach (DataClasses.Question2 one_question in one_exam.questions) {
                        // With 4 questions the integer math gives 15 + 1*85/4 = 36, then 57, 78
                        // and finally 15 + 340/4 = 100.
                        worker.ReportProgress(15 + (step++)*85/qCount);
                        if ((one_question.section == null) && (CurrentApp.CurrentTest.sections.Count > 0))
                        {
                          one_question.section = CurrentApp.CurrentTest.sections[0];

                      }
                      if(one_question.section != null)
                      {
                        foreach (DataClasses.Section one_section in CurrentApp.CurrentTest.sections)
                          if (one_question.section.id == one_section.id) one_section.counter += 1;

                      }
                        one_question.ClearImages();

                        if (CurrentApp.CurrentTest.testType == DataClasses.TestType.Version1) {
                            object res = new object();
                            Application.Current.Dispatcher.Invoke(new Action<object>((resObject) => {
                                RichTextBox box = new RichTextBox();
                                ServiceClasses.UtilityHelpers.SetRichTextContent(box, one_question.question, null);
                                res = ServiceClasses.UtilityHelpers.GetRichTextContent(box, DataFormats.Text);
                            }), res); // get plain text
                            // Line breaks become spaces and one pass folds double spaces, so
                            // "A\r\nB" becomes "A B". Three spaces become two, because a single
                            // Replace pass does not repeat.
                            one_question.questionAsText = (res as string).Replace("\r", "").Replace("\n", " ").Replace("  ", " ");

                            Application.Current.Dispatcher.Invoke(new Action<object>((resObject) => {
                                RichTextBox box = new RichTextBox();
                                ServiceClasses.UtilityHelpers.SetRichTextContent(box, one_question.caseStudy, null);
                                res = ServiceClasses.UtilityHelpers.GetRichTextContent(box, DataFormats.Text);
                            }), res); // get plain text
                            one_question.shortCaseStudy = res as string;

                            if (CurrentApp.CurrentTest.testType == DataClasses.TestType.Version1) {
                                Application.Current.Dispatcher.Invoke(new Action<object>((resObject) => {
                                    res = publishDocument(ServiceClasses.UtilityHelpers.CreateDocumentFromXaml(one_question.caseStudy, DataFormats.Rtf).get());
                                }), res);
                                one_question.caseStudy = res as string;
                            }
                        } else {
                            // Formats other than Version1 only have empty DIV elements removed
                            // from the question, rightAnswers, caseStudy and every answer text.
                            one_question.question = one_question.question.Replace("<DIV />", "");
                            one_question.rightAnswers = one_question.rightAnswers.Replace("<DIV />", "");
                            one_question.caseStudy = one_question.caseStudy.Replace("<DIV />", "");
                            foreach (DataClasses.Answer one_answer in one_question.answers) {
                                one_answer.answer = one_answer.answer.Replace("<DIV />", "");
                            }
                        }
                    }
                }
            }


            // Iterates backwards so that RemoveAt does not shift sections that have not been
            // checked yet; only sections with a zero counter are removed.
            for (int i=CurrentApp.CurrentTest.sections.Count-1;i>=0; i--) 
             if(CurrentApp.CurrentTest.sections[i].counter==0) CurrentApp.CurrentTest.sections.RemoveAt(i);

            // An empty result takes the same cancelled path as a corrupt archive; otherwise the
            // bar is filled to 100.
            if (CurrentApp.CurrentTest.exams.Count == 0) {
                MessageBox.Show(ServiceClasses.UtilityHelpers.DecryptString("VsN/1t0ekvIpF+MSr5TEmcdBwUQTWs/nkrXqnsGv/dMbJW12QJuOAGfAwCFNVXmD"), ServiceClasses.UtilityHelpers.DecryptString("h1vQ0mGo53xYdh5LBs4umg=="), MessageBoxButton.OK, MessageBoxImage.Hand);
                e.Cancel = true;
            } else worker.ReportProgress(100);
        }

        /// <summary>
        /// Walks top-level blocks, and the inlines of top-level paragraphs, from last to first.
        /// Each image found there is appended to CurrentTest.contentImages and replaced in the
        /// document by placeholder text built around its name. Images nested deeper, such as in
        /// lists or tables, are not visited. The document is then saved as XAML, wrapped in fixed
        /// strings and converted to HTML.
        /// </summary>
        private string publishDocument(FlowDocument xamlDocument) {
            for (int i = xamlDocument.Blocks.Count - 1; i >= 0; i--) {
                Block block = xamlDocument.Blocks.ElementAt(i);
                if (block is BlockUIContainer) {
                    BlockUIContainer uiContainer = block as BlockUIContainer;
                    if (uiContainer.Child is Image) {
                        Image img = (Image)uiContainer.Child;

                        // The name suffix is the list's length before adding, so with 3 images
                        // already stored the next one gets suffix 3. Because the walk runs
                        // backwards, the last image in the document receives the lowest new
                        // number.
                        DataClasses.ContentImage one_img = new DataClasses.ContentImage {
                            imageName = ServiceClasses.UtilityHelpers.DecryptString("7gHs5KYMDJE=") + CurrentApp.CurrentTest.contentImages.Count.ToString(),
                            imageDump = ServiceClasses.UtilityHelpers.BitmapImageToBase64((BitmapImage)img.Source)
                        };
                        one_img.SetImage((BitmapImage)img.Source);
                        CurrentApp.CurrentTest.contentImages.Add(one_img);

                        // The range runs from the container's start to the next context position,
                        // so setting its text replaces the image element with the placeholder.
                        TextPointer position = block.ContentStart;
                        TextRange range = new TextRange(position,
                               position.GetNextContextPosition(LogicalDirection.Forward));
                        range.Text = ServiceClasses.UtilityHelpers.DecryptString("QP587NASNtw=") + one_img.imageName + ServiceClasses.UtilityHelpers.DecryptString("ZrGQP28coKg=");
                    }
                }
                if (block is Paragraph) {
                    Paragraph one_paragraph = (Paragraph)block;
                    for (int j = one_paragraph.Inlines.Count - 1; j >= 0; j--) {
                        Inline item = one_paragraph.Inlines.ElementAt(j);
                        if (item is InlineUIContainer) {
                            InlineUIContainer uiContainer = (InlineUIContainer)item;
                            if (uiContainer.Child is Image) {
                                Image img = (Image)uiContainer.Child;

                                DataClasses.ContentImage one_img = new DataClasses.ContentImage {
                                    imageName = ServiceClasses.UtilityHelpers.DecryptString("7gHs5KYMDJE=") + CurrentApp.CurrentTest.contentImages.Count.ToString(),
                                    imageDump = ServiceClasses.UtilityHelpers.BitmapImageToBase64((BitmapImage)img.Source)
                                };
                                one_img.SetImage((BitmapImage)img.Source);
                                CurrentApp.CurrentTest.contentImages.Add(one_img);

                                TextPointer position = item.ContentStart;
                                TextRange range = new TextRange(position, position.GetNextContextPosition(LogicalDirection.Forward));
                                range.Text = ServiceClasses.UtilityHelpers.DecryptString("QP587NASNtw=") + one_img.imageName + ServiceClasses.UtilityHelpers.DecryptString("ZrGQP28coKg=");
                            }
                        }
                    }
                }
            }
            DataClasses.DocumentHolder documentHolder = new DataClasses.DocumentHolder();
            documentHolder.set(xamlDocument);
            string xaml = ServiceClasses.UtilityHelpers.GetRichTextContent(new RichTextBox { Document = documentHolder.get() }, DataFormats.Xaml);
            return ServiceClasses.XAML2HTML.HtmlFromXamlConverter.ConvertXamlToHtml(ServiceClasses.UtilityHelpers.DecryptString("jCJ4UWSzQVPA7OFOZyuTGw==") + xaml + ServiceClasses.UtilityHelpers.DecryptString("oq0GnVe4KKo9oxI66STHPg=="));
        }
        /// <summary>
        /// Resolves the entry against the base folder and checks that the result stays under it.
        /// With root C:\tmp\, an entry named ..\x.txt resolves to C:\x.txt and fails. The added
        /// trailing separator keeps C:\tmp2 from passing as inside C:\tmp, and the comparison
        /// ignores case.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string entryName) {
            string root = Path.GetFullPath(baseFolder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString())) root += Path.DirectorySeparatorChar;
            string target = Path.GetFullPath(Path.Combine(root, entryName));
            return target.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Loads the RTF into a temporary RichTextBox on the UI thread and reads it back as plain
        /// text; the call blocks the worker until the dispatcher has run it.
        /// </summary>
        private string convertRtfToPlainText(string rtfText) {
            object res = new object();
            Application.Current.Dispatcher.Invoke(new Action<object>((resObject) => {
                RichTextBox box = new RichTextBox();
                ServiceClasses.UtilityHelpers.SetRichTextContent(box, rtfText, null);
                res = ServiceClasses.UtilityHelpers.GetRichTextContent(box, DataFormats.Text);
            }), res);
            return res.ToString();
        }
        #endregion

        /// <summary>
        /// Process.Start runs on the decoded string only when the user answers Yes; No simply
        /// returns to the caller.
        /// </summary>
        private void ShowUnsupportedFileMessage() {
            if (MessageBoxResult.Yes == MessageBox.Show(ServiceClasses.UtilityHelpers.DecryptString("C8ZVSbj+ExkX4e3mtmR+EBe5CoB7YEPNcw0ns1FTC08h+F3Bao7ul1q7n8fVn2UpTiR2BjSgCTBJI9VzkCbNY9d8R/xGZyKiYPrAEL1UZEalKGyx2uQvNv6fyFGdVm68rBWRpIFAvlc="),
                ServiceClasses.UtilityHelpers.DecryptString("h1vQ0mGo53xYdh5LBs4umg=="),
                MessageBoxButton.YesNo,
                MessageBoxImage.Hand))
            {
                Process.Start(ServiceClasses.UtilityHelpers.DecryptString("B+tIIS6/hgtD8biNq6v0g9bEW1Yb3RqHL8cWbXk3e7Ipq+PeiZdwIw=="));
            }
        }
    }
}
