using System.IO;
using System.Windows.Documents;
using System.Windows.Markup;

namespace ElneRex.Helpers
{
    /// <summary>
    /// Loads a document (terms, agreements) written as XAML from a file.
    /// </summary>
    public static class FlowDocumentHelper
    {
        /// <summary>
        /// Null when the file does not exist or holds no FlowDocument.
        /// </summary>
        public static FlowDocument Load(string path, ParserContext context)
        {
            if (!File.Exists(path))
                return null;

            using (var stream = File.OpenRead(path))
            {
                return XamlReader.Load(stream, context ?? new ParserContext()) as FlowDocument;
            }
        }
    }
}
