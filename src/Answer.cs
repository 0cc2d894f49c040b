/*
 * Holds one answer option as plain get/set properties over private fields: an id, the answer text
 * and the id of the question it belongs to.
 */
namespace Player
{
    namespace DataClasses
    {
        /// <summary>
        /// Summary description for test option
        /// </summary>
        public class Answer
        {

            private int _id;
            private string _answer;
            private int _questionId;

            /* properties */
            public int id
            {
                get { return _id; }
                set { _id = value; }
            }

            public string answer
            {
                get { return _answer; }
                set { _answer = value; }
            }

            public int questionId
            {
                get { return _questionId; }
                set { _questionId = value; }
            }

            /**
             * Default constructor
             */
            public Answer()
            {
                // The chained assignment sets questionId to 0 and then id to the same 0, and
                // answer starts as an empty string rather than null.
                this.id = this.questionId = 0;
                this.answer = "";
            }
        }
    }
}
