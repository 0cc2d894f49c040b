/*
 * Holds one exam: an id, a name, the owning test's id, case study text and an observable list of
 * Question2 items. ExamListPanel reads questions and caseStudy from it when it builds a session.
 */
using System.Collections.ObjectModel;

namespace Player
{
    namespace DataClasses
    {
        /// <summary>
        /// Summary description for test case study
        /// </summary>
        public class Exam
        {

            private int _id;
            private string _name;
            private int _testId;
            private string _caseStudy;
            /// <summary>
            /// Created with the field, so questions is not null on a new Exam. The setter swaps in
            /// a whole new collection, and code still holding the old one keeps the old one.
            /// </summary>
            private System.Collections.ObjectModel.ObservableCollection<Question2> _questions = new System.Collections.ObjectModel.ObservableCollection<Question2>();

            /* properties */
            public int id
            {
                get => _id;
                set => _id = value;
            }

            public string name
            {
                get => _name;
                set => _name = value;
            }

            public int testId
            {
                get => _testId;
                set => _testId = value;
            }

            public string caseStudy
            {
                get => _caseStudy;
                set => _caseStudy = value;
            }

            public System.Collections.ObjectModel.ObservableCollection<Question2> questions
            {
                get
                {
                    return _questions;
                }
                set
                {
                    _questions = value;
                }
            }

            /**
             * Default constructor
             */
            public Exam()
            {
                // The chained assignment sets both ids to 0.
                this.id = this.testId = 0;
                this.name = this.caseStudy = "";
                // Clear acts on the collection the field initializer already created, so a new
                // Exam ends with an empty list.
                this.questions.Clear();
            }
        }
    }
}
