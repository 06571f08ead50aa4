/*
 * Spreads one logical pack over several PackingLibrary instances and picks one per file by a
 * character-sum hash of its file name. An optional unsplit pack sits after the split ones, at
 * index splitCount. Removal also targets that pack, but adds never do. Whole-pack operations, such
 * as index conversion, index writing, finalizing and callback setup, go to every instance.
 */
using System;
using System.Collections;

namespace PRIRAVIO.Lineage1
{
    public class SplitedPackingLibrary : IPackingLibrary
    {
        private ArrayList m_packingLibraries = new ArrayList();
        private int m_splitCount;

        /// <summary>
        /// Parallel to m_packingLibraries: entry i holds the latest CheckAndTransformIndex result
        /// of library i.
        /// </summary>
        ArrayList m_isTransformed = new ArrayList();

        public SplitedPackingLibrary(string workingPath, string fileName, int splitCount, bool useNonSplitedPack, PackingVersion packingVersion)
        {
            m_splitCount = splitCount;

            for (int i = 0; i < splitCount; ++i)
            {
                // The D2 format gives two-digit suffixes, so "data" with 3 splits yields "data00",
                // "data01" and "data02".
                m_packingLibraries.Add(new PackingLibrary(workingPath, fileName + string.Format("{0:D2}", i), packingVersion));
                m_isTransformed.Add(false);
            }

            if (useNonSplitedPack)
            {
                m_packingLibraries.Add(new PackingLibrary(workingPath, fileName, packingVersion));
                m_isTransformed.Add(false);
            }
        }

        public bool CheckAndTransformIndex()
        {
            bool nonTransformed = false;
            for (int i = 0; i < m_packingLibraries.Count; ++i)
            {
                m_isTransformed[i] = (m_packingLibraries[i] as PackingLibrary).CheckAndTransformIndex();
                // The method returns true when any library converted its index; the loop never
                // stops early, so every library is checked.
                nonTransformed |= (bool)m_isTransformed[i];
            }
            return nonTransformed;
        }

        public bool AddElement(string filePath)
        {
            // Only the name after the last backslash is hashed, so a file routes to the same
            // library as when it is added or removed by bare name.
            int hashCount = GetHashCount(GetFileNameFromPath(filePath));
            return (m_packingLibraries[hashCount] as PackingLibrary).AddElement(filePath);
        }

        public bool AddElement(string filePath, string fileName)
        {
            int hashCount = GetHashCount(fileName);
            return (m_packingLibraries[hashCount] as PackingLibrary).AddElement(filePath, fileName);
        }

        public bool RemoveElement(string fileName)
        {
            int hashCount = GetHashCount(fileName);
            bool isSucess = (m_packingLibraries[hashCount] as PackingLibrary).RemoveElement(fileName);

            if (IsUsedNonSplitPack())
            {
                // The unsplit pack is always at index m_splitCount because it is added after every
                // split one; the method succeeds if either removal succeeds.
                isSucess |= (m_packingLibraries[m_splitCount] as PackingLibrary).RemoveElement(fileName);
            }

            return isSucess;
        }

		public bool WriteIndex()
		{
			bool isSucess = true;
			foreach (PackingLibrary library in m_packingLibraries)
			{
				// The &= operator does not short-circuit, so every library still writes its index
				// after one of them fails.
				isSucess &= library.WriteIndex();
			}

			return isSucess;
		}

        public void FinalizeCommander()
        {
            foreach (PackingLibrary library in m_packingLibraries)
            {
                library.FinalizeCommander();
            }
        }

        public void SetOptimizingProgress(L1UpdateProvider.StatusProgress progress)
        {
            if (progress == null)
                return;

            foreach (PackingLibrary library in m_packingLibraries)
            {
                library.SetOptimizingProgress(progress);
            }
        }

        public void SetExceptionInfo(PackingModule.InternalException info)
        {
            if (info == null)
                return;

            foreach (PackingLibrary library in m_packingLibraries)
            {
                library.SetExceptionInfo(info);
            }
        }

        private bool IsUsedNonSplitPack()
        {
            return m_packingLibraries.Count > m_splitCount;
        }
		private string GetFileNameFromPath(string filePath)
		{
			// When there is no backslash, LastIndexOf returns -1, so the whole string is returned.
			return filePath.Substring(filePath.LastIndexOf('\\') + 1);
		}

        private int GetHashCount(string name)
        {
            int sum = 0;
            foreach (char ch in name)
            {
                sum += ch;
            }
            // For example, "ab" sums to 97 + 98 = 195; with 4 splits, 195 % 4 = 3 selects the
            // library with suffix "03". A splitCount of 0 makes this throw DivideByZeroException.
            return sum % m_splitCount;
        }
    }
}
