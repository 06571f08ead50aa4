/*
 * Wraps a native packing manager for a single pack file. The constructor opens the pack; callers
 * then add or remove elements, may convert its index format, and finally write the index and
 * finalize. Strings are passed to native code as ANSI copies in unmanaged memory. Progress and
 * error callbacks from the updater are adapted to the wrapper's delegate types, and each adapter
 * reads the caller's stored delegate on every call. Two static helpers decompress gzip or Brotli
 * files without needing an instance.
 */
using System.Runtime.InteropServices;
using System.Security;
using PackingLibrary;

namespace PRIRAVIO.Lineage1
{
    public class PackingLibrary : IPackingLibrary
    {
        /// <summary>
        /// The wrapper's integer is cast straight to this enum, so the declaration order sets the
        /// values (NONE 0 through REMASTER 4), and those must match the wrapper's values.
        /// </summary>
        public enum IndexType
        {
            NONE,
            ORIGINAL,
            NEW,
            EXTENDED,
            REMASTER
        };

        private string m_fileName;
        private PackingWrapper m_packingWrapper = new PackingWrapper();
        private PackingWrapper.ProgressExecutor m_progressExecutor;
        private L1UpdateProvider.StatusProgress m_statusProgress;

        private PackingVersion m_packingVersion;
        private PackingModule.InternalException m_exceptionInfo;
        private PackingWrapper.ExceptionInfo m_nativeExceptionInfo;

        public unsafe PackingLibrary(string workingPath, string fileName, PackingVersion packingVersion)
        {
            m_fileName = fileName;
            m_packingVersion = packingVersion;

            // The read type is set before InitializeManager opens the pack named by fileName under
            // workingPath.
            m_packingWrapper.SetReadType(ReadTypeInDll.AUTO_DETECT);
            m_packingWrapper.InitializeManager(Marshal.StringToHGlobalAnsi(workingPath).ToPointer(),
                                               Marshal.StringToHGlobalAnsi(fileName).ToPointer());
        }

        public IndexType GetIndexType()
        {
            return (IndexType)m_packingWrapper.GetIndexType();
        }

        /// <summary>
        /// Returns true only when a conversion ran and the wrapper reported success. It returns
        /// false when the index is already in the target format, and always for ORIGINAL_PACKING.
        /// </summary>
        public bool CheckAndTransformIndex()
        {
            if (PackingVersion.REMASTER_PACKING == m_packingVersion)
            {
                if (IndexType.REMASTER != GetIndexType())
                    return m_packingWrapper.TransformRemasterIndexType();
            }
            else if (PackingVersion.DIVISION_PACKING == m_packingVersion)
            {
                if (IndexType.EXTENDED != GetIndexType())
                    return m_packingWrapper.TransformExtendedIndexType();
            }

            return false;
        }

        public unsafe bool AddElement(string filePath)
        {
            return m_packingWrapper.AddElement(Marshal.StringToHGlobalAnsi(filePath).ToPointer(), true);
        }

		public unsafe bool AddElement(string filePath, string fileName)
		{
			return m_packingWrapper.AddElement(Marshal.StringToHGlobalAnsi(filePath).ToPointer(),
											   Marshal.StringToHGlobalAnsi(fileName).ToPointer(),
											   true);
		}

		public unsafe bool RemoveElement(string fileName)
		{
			return m_packingWrapper.RemoveFile(Marshal.StringToHGlobalAnsi(fileName).ToPointer());
		}

		public bool WriteIndex()
		{
			// The pack is optimized before its index is written, and only the WriteIndex result is
			// returned; any progress callback fires during optimization.
			m_packingWrapper.OptimizePack();
			return m_packingWrapper.WriteIndex();
		}

        public void FinalizeCommander()
		{
			m_packingWrapper.FinalizeCommander();
        }

        public void SetOptimizingProgress(L1UpdateProvider.StatusProgress progress)
        {
            // Passing null clears the stored delegate but leaves any earlier adapter registered,
            // so that adapter's null-conditional call then does nothing.
            m_statusProgress = progress;
            if (progress != null)
            {
				// The delegate is held in a field so the instance given to the wrapper stays
				// referenced as long as this object does.
				m_progressExecutor = ProgressAdapter;
                m_packingWrapper.SetProgressExecutor(m_progressExecutor);
            }
        }

        private void ProgressAdapter(int current, int total)
        {
            // Forwards the wrapper's current and total counts, tagged with this pack's file name
            // so that split packs can be told apart.
            m_statusProgress?.Invoke(new ProgressInfo(current, total, -1, 0, m_fileName));
        }

        public void SetExceptionInfo(PackingModule.InternalException info)
        {
            m_exceptionInfo = info;
            if (info != null)
            {
				// Handled the same way as the progress adapter: the delegate is kept in a field,
				// and a later null only silences it.
				m_nativeExceptionInfo = ExceptionInfo;
                m_packingWrapper.SetExceptionProcessor(m_nativeExceptionInfo);
            }
        }

        private void ExceptionInfo(string info)
        {
            m_exceptionInfo?.Invoke(info);
        }

		public static unsafe bool DecompressByGzipToFile(string destPath, string sourcePath)
		{
			var csDestPath = Marshal.StringToHGlobalAnsi(destPath);
			var csSourcePath = Marshal.StringToHGlobalAnsi(sourcePath);

			// Both paths are converted to ANSI unmanaged strings and passed as sbyte pointers; the
			// returned bool comes straight from the wrapper.
			return PackingWrapper.DecompressByGzipToFile((sbyte*)csDestPath.ToPointer(), (sbyte*)csSourcePath.ToPointer());
		}

		public static unsafe bool DecompressByBrotliToFile(string destPath, string sourcePath)
		{
			var csDestPath = Marshal.StringToHGlobalAnsi(destPath);
			var csSourcePath = Marshal.StringToHGlobalAnsi(sourcePath);

			return PackingWrapper.DecompressByBrotliToFile((sbyte*)csDestPath.ToPointer(), (sbyte*)csSourcePath.ToPointer());
		}
	} // public class PackingLibrary {...}
}
