using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Fenberia.Controls.Helpers
{
    public static class FileHelper
    {
        private static readonly string[] InstallerExtensions = { ".exe", ".msi" };

        /// <summary>
        /// The first URL of the list that names an installer (.exe or .msi); null when none does.
        /// </summary>
        public static string GetInstallerTypeFileName(IList<string> urls)
        {
            return urls?.FirstOrDefault(url => url != null &&
                InstallerExtensions.Contains(Path.GetExtension(url.Split('?')[0]), StringComparer.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Writes the parts one after another into a new output file.
        /// </summary>
        public static void ConcatenateFiles(string outputFile, params string[] inputFiles)
        {
            using (var output = new FileStream(outputFile, FileMode.Create, FileAccess.Write))
            {
                foreach (var inputFile in inputFiles)
                {
                    using (var input = File.OpenRead(inputFile))
                    {
                        input.CopyTo(output);
                    }
                }
            }
        }
    }
}
