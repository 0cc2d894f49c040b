using System.IO;
using System.Windows;
using System.Windows.Documents;

namespace Player
{
    namespace DataClasses
    {
        /// <summary>
        /// Summary description for test question text
        /// </summary>
        public class DocumentHolder
        {

            /// <summary>
            /// get always hands out this same instance, so callers share and can edit it.
            /// </summary>
            private FlowDocument document = new FlowDocument();

            /* setter */
            public void set(FlowDocument doc)
            {
                TextRange sourceRange = new TextRange(doc.ContentStart, doc.ContentEnd);
                MemoryStream stream = new MemoryStream();
                sourceRange.Save(stream, DataFormats.XamlPackage);
                // The package is read back from the start.
                stream.Position = 0;
                // Target range sits at the end of the held document, so each call appends rather
                // than replacing earlier content.
                TextRange targetRange = new TextRange(document.ContentEnd, document.ContentEnd);
                targetRange.Load(stream, DataFormats.XamlPackage);
            }

            /* getter */
            public FlowDocument get()
            {
                return document;
            }
        }
    }
}
