using System;

namespace ElneRex.Models
{
	/// <summary>
	/// Disk space tied to a drive root, so sizes can be added up per drive.
	/// </summary>
	public struct GameFolderSpace
	{
        private readonly string rootPath;
        private readonly long size;

		public GameFolderSpace(string path, long size)
		{
			// The root is normalized here so that IsSameDrive can compare roots ordinally.
			rootPath = DriveCalcUtil.GetRootPathToCompare(path);
			this.size = size;
		}

        /// <summary>
        /// Comparison of this structure with the passed
        /// </summary>
		public bool IsSameDrive(GameFolderSpace folder)
		{
			return string.CompareOrdinal(RootPath, folder.RootPath) == 0;
		}

		public string RootPath => rootPath;

        public long Size => size;

        /// <summary>Free space on the drive, for the current user.</summary>
        public long AvailableFreeSpace => new System.IO.DriveInfo(RootPath).AvailableFreeSpace;

        /// <summary>
        /// Summation of a volume structures
        /// </summary>
		public GameFolderSpace Sum(GameFolderSpace right)
		{
            // Adding sizes across drives would give a meaningless total, so that case throws
            // instead.
            if (!IsSameDrive(right))
			{
				throw new ArgumentException(string.Concat(new string[]
				{
					"Cannot Sum spaces of differents drives! left = ",
					this.RootPath,
					" right = ",
					right.RootPath

				}));
			}
			// A new value is returned and neither operand changes; the long sum can overflow
			// without a check.
			return new GameFolderSpace(this.RootPath, this.Size + right.Size);
		}
	}
}
