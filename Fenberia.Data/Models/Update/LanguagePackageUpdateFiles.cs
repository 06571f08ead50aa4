using System;
using System.Collections.Generic;

namespace Fenberia.Data.Models.Update
{
    /// <summary>
    /// The selected locale's pack file and the other locales' pack files, which an update leaves out.
    /// </summary>
    public class LanguagePackageUpdateFiles
    {
        public LanguagePackageFile IncludingFile { get; set; } = new LanguagePackageFile();
        public LanguagePackageFileList ExcludingFiles { get; } = new LanguagePackageFileList();
    }

    public class LanguagePackageFile
    {
        public string Locale { get; set; }
        public string FileName { get; set; }
    }

    public class LanguagePackageFileList : List<LanguagePackageFile>
    {
        /// <summary>
        /// True when the game file belongs to one of the listed packs.
        /// </summary>
        public bool Exists(string fileName)
        {
            return fileName != null && Exists(x => x.FileName != null && fileName.IndexOf(x.FileName, StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }
}
