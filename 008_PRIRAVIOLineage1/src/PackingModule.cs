/*
 * Packs loose game files from type folders under the updater's working path into packing-library
 * archives and deletes the loose files that went in. StartPacking resets the progress counters and
 * runs a chain of pack steps chosen by the packing version. Each step walks its folder tree, adds
 * or removes index entries, writes the index and then deletes the packed files. A failing or
 * cancelled step stops the chain and reports HALT or CANCELED through the finish callback; DONE is
 * reported only when the whole chain succeeds.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace PRIRAVIO.Lineage1
{
    public class PackingModule
    {
        public delegate void InternalException(string message);
        /// <summary>
        /// Used as the longest file name, in characters, that is accepted for packing outside
        /// REMASTER_PACKING, which allows 260.
        /// </summary>
        public const int MAX_FILE_SIZE = 100;

        private L1UpdateProvider.StatusProgress m_packingProgress;
        private L1UpdateProvider.StatusProgress m_optimizingProgress;
        private L1UpdateProvider.FinishInfoCallback m_finishInfoCallback;

        private L1UpdateProvider m_updater;
        private bool m_isDevServer;

        private int m_currentFileNumberInCurrentPack;
        private int m_totalFileCountInCurrentPack;

        /// <summary>
        /// Counts every file visited since ResetCount, across all types, for overall progress;
        /// m_totalFileCountInTotalPack is its target, taken from GetPackingFileCount.
        /// </summary>
        private int m_currentFileNumberInTotalPack;
        private int m_totalFileCountInTotalPack;

        private string m_currentPackType;

        private bool m_isEndPacking;
        private bool m_isCancelPacking;

        private void InternalExceptionHandler(string message)
        {
            // Installed on the library so its internal errors become exceptions, which Packing
            // catches and reports as FAIL_TO_PACK; a message "x" becomes
            // "[PACKING_LIBRARY_INTERNAL_ERROR] : x".
            throw new Exception(string.Format("[{0}] : {1}",
                ExceptionCode.PACKING_LIBRARY_INTERNAL_ERROR.ToString(), message));
        }

        private PackingVersion m_packingVersion = PackingVersion.DIVISION_PACKING;

        public PackingModule(L1UpdateProvider updater)
        {
            m_updater = updater;

        }

        public void SetPackingProgress(L1UpdateProvider.StatusProgress progress)
        {
            m_packingProgress = progress;
        }

        public void SetOptimizingProgress(L1UpdateProvider.StatusProgress progress)
        {
            m_optimizingProgress = progress;
        }

        public void SetFinishInfoCallback(L1UpdateProvider.FinishInfoCallback callback)
        {
            m_finishInfoCallback = callback;
        }

        public void SetDevServer(bool isDevServer)
        {
            m_isDevServer = isDevServer;
        }

        public void SetPackingVersion(PackingVersion version)
        {
            m_packingVersion = version;
        }

        public bool IsEndPacking()
        {
            return m_isEndPacking;
        }

        public void StopPacking()
        {
            m_isCancelPacking = true;
        }

        private void ResetCount()
        {
            m_currentFileNumberInCurrentPack = 0;
            m_totalFileCountInCurrentPack = 0;

            m_currentFileNumberInTotalPack = 0;
            m_totalFileCountInTotalPack = 0;

            m_currentPackType = "";
        }

        public void StartPacking()
        {
            ResetCount();
            m_isEndPacking = false;
            m_isCancelPacking = false;

            m_updater.PrintLog("PackingVersion - " + m_packingVersion.ToString());

            switch (m_packingVersion)
            {
                case PackingVersion.ORIGINAL_PACKING:
                    OriginalPacking();
                    break;
                case PackingVersion.DIVISION_PACKING:
                    DivisionPacking();
                    break;
                case PackingVersion.REMASTER_PACKING:
                    RemasterPacking();
                    break;
            }

            // Set even when a step failed or was cancelled, because the chain's result is not
            // checked; callers polling IsEndPacking learn the outcome from the finish callback.
            m_isEndPacking = true;
        }

        public int GetFileCount()
        {
            return GetPackingFileCount(m_packingVersion);
        }

        private int GetCountInDirectory(string path)
        {
            try
            {
                DirectoryInfo di = new DirectoryInfo(path);
                if (di.Exists)
                {
                    int dircount = 0;
                    // Only REMASTER_PACKING counts files in subfolders: with 2 files in ui and 3
                    // in ui/a, REMASTER gives 5 and the other versions give 2.
                    if (m_packingVersion == PackingVersion.REMASTER_PACKING)
                    {
                        DirectoryInfo[] dirInfos = di.GetDirectories();

                        for (int i = 0; i < dirInfos.Length; i++)
                        {
                            // 폴더의 경우 folder/file -> folder/subfolder/file로 
                            // 이름이 변경될 수 있으므로 폴더 이름 자체는 카운팅 하지 않는다.
                            DirectoryInfo subDi = dirInfos[i];
                            dircount += GetCountInDirectory(subDi.FullName);
                        }
                    }

                    return dircount + di.GetFiles().Length;
                }
            }
            catch (Exception e)
            {
                m_updater.AddExceptionalStatus(ExceptionLevel.ERROR, ExceptionCode.INVALID_PATH, e.Message);
            }
            // A missing folder counts as 0, which makes PackFile and PackSplitFile skip that type.
            return 0;
        }

        private int GetPackingFileCount(PackingVersion version)
        {
            string[] types = null;
            switch (version)
            {
                case PackingVersion.ORIGINAL_PACKING:
                    types = new string[] { "text", "tile", "sprite", "surf", "icon" };
                    break;
                case PackingVersion.DIVISION_PACKING:
                    types = new string[] { "data", "tile", "sprite", "image", "ui" };
                    break;
                case PackingVersion.REMASTER_PACKING:
                    types = new string[] { "data", "tile", "sprite", "image", "icon", "ui" };
                    break;
            }

            int fileCount = 0;

            // An unknown version leaves types null and the count at 0.
            if (types != null)
            {
                foreach (string type in types)
                {
                    fileCount += GetCountInDirectory(m_updater.GetWorkingPath() + type);
                }
            }

            return fileCount;
        }

        private bool DivisionPacking()
        {
            m_totalFileCountInTotalPack = GetPackingFileCount(PackingVersion.DIVISION_PACKING);
            // && runs the steps in order and stops at the first false, so later types are not
            // packed after a failure or cancel.
            if (PackFile("data") == true &&
                PackFile("tile") == true &&
                PackSplitFile("sprite", "sprite", 16, true) &&
                PackSplitFile("image", "image", 16, false) && //Map Source는 packing lib에서 분할/비분할 모두 담아달라고 요청함.
                PackFile("ui") == true)
            {
                m_finishInfoCallback?.Invoke(new FinishInfo(FinishInfo.FinishState.DONE));
                return true;
            }
            return false;
        }

        private bool RemasterPacking()
        {
            m_totalFileCountInTotalPack = GetPackingFileCount(PackingVersion.REMASTER_PACKING);
            if (PackFile("data") == true &&
                PackFile("tile") == true &&
                PackSplitFile("sprite", "sprite", 16, true) &&
                PackSplitFile("image", "image", 16, false) && //Map Source는 packing lib에서 분할/비분할 모두 담아달라고 요청함.
                PackFile("Icon") == true &&
                PackFile("ui") == true)
            {
                m_finishInfoCallback?.Invoke(new FinishInfo(FinishInfo.FinishState.DONE));
                return true;
            }
            return false;
        }

        private bool OriginalPacking()
        {
            m_totalFileCountInTotalPack = GetPackingFileCount(PackingVersion.ORIGINAL_PACKING);
            // The surf and icon folders go into split packs named sprite, alongside the sprite
            // folder itself.
            if (PackFile("text") == true &&
                PackFile("tile") == true &&
                PackSplitFile("sprite", "sprite", 16, true) &&
                PackSplitFile("surf", "sprite", 16, true) &&
                PackSplitFile("icon", "sprite", 16, true))
            {
                m_finishInfoCallback?.Invoke(new FinishInfo(FinishInfo.FinishState.DONE));
                return true;
            }
            return false;
        }

        public bool PackFile(string type)
        {
            if (m_isCancelPacking)
            {
                // Cancel is checked only between steps; a step that has already started packs its
                // whole folder.
                m_finishInfoCallback?.Invoke(new FinishInfo(FinishInfo.FinishState.CANCELED));
                return false;
            }

            if (GetCountInDirectory(m_updater.GetWorkingPath() + type) == 0) // 디렉토리 내의 파일이 하나도 없으면 패킹할 필요 없음.
            {
                // An empty or missing folder counts as success so the chain continues.
                return true;
            }

            m_updater.PrintLog(string.Format("workingPath = {0}, type = {1}", m_updater.GetWorkingPath(), type));

            PackingLibrary l1Packer = new PackingLibrary(m_updater.GetWorkingPath(), type, m_packingVersion);
            bool result = Packing(type, l1Packer);
            if (!result)
            {
                m_finishInfoCallback?.Invoke(new FinishInfo(FinishInfo.FinishState.HALT));
            }

            // The packer is finalized whether or not packing succeeded, because Packing catches
            // its own exceptions.
            l1Packer.FinalizeCommander();

            return result;
        }

        public bool PackSplitFile(string type, string packName, int splitCount, bool useNonSplitPack)
        {
            if (m_isCancelPacking)
            {
                m_finishInfoCallback?.Invoke(new FinishInfo(FinishInfo.FinishState.CANCELED));
                return false;
            }

            if (GetCountInDirectory(m_updater.GetWorkingPath() + type) == 0) // 디렉토리 내의 파일이 하나도 없으면 패킹할 필요 없음.
            {
                return true;
            }

            // The archive is named by packName rather than type, so several folders can feed the
            // same split pack; splitCount and useNonSplitPack are passed straight to the library.
            SplitedPackingLibrary spackingLibrary = new SplitedPackingLibrary(m_updater.GetWorkingPath(), packName, splitCount, useNonSplitPack, m_packingVersion);
            bool result = Packing(type, spackingLibrary);
            if (!result)
            {
                m_finishInfoCallback?.Invoke(new FinishInfo(FinishInfo.FinishState.HALT));
            }

            spackingLibrary.FinalizeCommander();

            return result;
        }

        private bool Packing(string type, IPackingLibrary packer)
        {
            try
            {
                m_currentPackType = type;
                m_updater.PrintLog("Pack Type : " + type);
                packer.SetExceptionInfo(InternalExceptionHandler);

                // True when CheckAndTransformIndex reports changes of its own, which forces an
                // index write even when there are no loose files.
                bool packerHasVaccumedData = packer.CheckAndTransformIndex();

                HashSet<string> packingCandidates = new HashSet<string>();
                PackSubDirectory(m_updater.GetWorkingPath() + type + Path.DirectorySeparatorChar, "", ref packingCandidates, packer);

                if (packerHasVaccumedData || packingCandidates.Count > 0)
                {
                    packer.SetOptimizingProgress(m_optimizingProgress);
                    // No handler is set while WriteIndex runs; the throwing handler is put back
                    // afterwards.
                    packer.SetExceptionInfo(null);

                    bool result = packer.WriteIndex();

                    m_updater.PrintLog("index write result : " + result);

                    // Loose files are deleted only after the index write, and only if the write
                    // succeeded.
                    if (result)
                        DeleteAllFiles(packingCandidates);

                    packer.SetExceptionInfo(InternalExceptionHandler);
                }
            }
            catch (Exception e)
            {
                // Any failure, including one raised through InternalExceptionHandler, makes this
                // step return false; nothing is deleted unless the index was already written
                // successfully.
                m_updater.AddExceptionalStatus(ExceptionLevel.ERROR, ExceptionCode.FAIL_TO_PACK, e.Message + " type : " + type);
                m_updater.PrintLog(e.Message);
                return false;
            }
            return true;
        }

        private void PackSubDirectory(string basePath, string namePath, ref HashSet<string> packingCandidates, IPackingLibrary packer)
        {
            // namePath는 basePath 내의 경로를 의미하는 경로이다. 예를 들어 basePath가 ../ui/uibase/ 이고 namePath가 uibase/button/ 이면
            // 실제 폴더 위치는 ../ui/uibase/button/에 있다.
            // namePath 덕분에 basePath + 폴더명 + 파일명을 스트링 단위로 붙이지 않아도 돼서 성능에 도움이 된다.
            DirectoryInfo baseDirectory = new DirectoryInfo(basePath);
            // These per-folder counters are reset for every folder visited, while the total
            // counter keeps growing.
            m_currentFileNumberInCurrentPack = 0;
            m_totalFileCountInCurrentPack = baseDirectory.GetFiles().Length;

            // 하위 디렉토리가 존재하는 경우 추가한다.
            DirectoryInfo[] subDirectories = baseDirectory.GetDirectories();
            foreach (DirectoryInfo di in subDirectories)
            {
                // basePath uses the platform separator, but index names always use a backslash:
                // file a.png in ui/btn is entered as btn\a.png for type ui.
                PackSubDirectory(basePath + di.Name + Path.DirectorySeparatorChar, namePath + di.Name + "\\", ref packingCandidates, packer);
            }

            int filenameMaxSize = MAX_FILE_SIZE;
            if (m_packingVersion == PackingVersion.REMASTER_PACKING)
            {
                // REMASTER allows names of up to 260 characters instead of MAX_FILE_SIZE.
                filenameMaxSize = 260;
            }
            
            FileInfo[] fileinfos = baseDirectory.GetFiles();
            foreach (FileInfo fi in fileinfos)
            {
                if (m_isDevServer)
                {
                    // On dev servers the read-only flag is cleared so DeleteAllFiles can remove
                    // the file later.
                    fi.IsReadOnly = false;
                }

                // 파일 크기가 0이더라도 무조건 패킹해야 한다.
                if (fi.Length == 0)
                {
                    // An empty file removes its entry from the index, and as a candidate the file
                    // is still deleted after a successful write.
                    packer.RemoveElement(namePath + fi.Name);
                    packingCandidates.Add(fi.FullName);
                    m_updater.PrintLog("Remove - " + fi.FullName);
                }
                else if (fi.Name.Length <= filenameMaxSize) //파일 이름이 빌드에서 파일 이름의 최대 바이트 크기보다 작은지 체크
                {
                    // Files the library refuses are not candidates and stay on disk.
                    if (packer.AddElement(fi.FullName, namePath + fi.Name))
                    {
                        packingCandidates.Add(fi.FullName);
                        m_updater.PrintLog("Add - " + fi.FullName);
                    }
                }
                else
                {
                    // Over-long names are skipped and left on disk; the warning is raised only on
                    // dev servers.
                    if (m_isDevServer)
                        m_updater.AddExceptionalStatus(ExceptionLevel.WARNING, ExceptionCode.EXCEED_FILE_NAME,
                            string.Format("{0}파일명이 {1}자를 초과합니다. {1}자 이하로 변경하여 주세요.", fi.Name, filenameMaxSize));
                }

                // Progress advances for every file, including removed and skipped ones.
                if (m_packingProgress != null)
                    m_packingProgress.Invoke(new ProgressInfo(++m_currentFileNumberInCurrentPack, m_totalFileCountInCurrentPack, ++m_currentFileNumberInTotalPack, m_totalFileCountInTotalPack, m_currentPackType));
            }
        }

        private void DeleteAllFiles(HashSet<string> files)
        {
            foreach (string filepath in files)
            {
                try
                {
                    FileInfo di = new FileInfo(filepath);
                    di.Delete();
                }
                catch (Exception e)
                {
                    // A file that cannot be deleted is reported as a warning, and the remaining
                    // files are still deleted.
                    m_updater.AddExceptionalStatus(ExceptionLevel.WARNING, ExceptionCode.FAIL_TO_DELETE_FILE, e.Message + " path : " + filepath);
                }
            }
        }
    }
}
