using System;
using System.Windows.Documents;

namespace ElneRex.Helpers
{
    /// <summary>
    /// Builds the document an agreement dialog shows for an agreement kept at an address.
    /// </summary>
    public static class EulaBuilder
    {
        /// <summary>
        /// One paragraph: the text format with the address filled in ({0}), then the address as a link.
        /// </summary>
        public static FlowDocument FormatEula(string url, string docFormat)
        {
            var paragraph = new Paragraph();
            paragraph.Inlines.Add(new Run(string.Format(docFormat ?? string.Empty, url)));
            var link = new Hyperlink(new Run(url));
            if (Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
            {
                link.NavigateUri = uri;
            }
            paragraph.Inlines.Add(link);
            return new FlowDocument(paragraph);
        }
    }
}
