namespace Fenberia.Data.Models.Update
{
    public static class Win32ErrorConverter
    {
        /// <summary>
        /// Maps the Win32 errors a download or file write can end in to an update error code.
        /// </summary>
        public static bool ConvertWin32ErrorToUpdateError(int win32ErrorCode, out int updateErrorCode)
        {
            switch (win32ErrorCode)
            {
                case 2: // ERROR_FILE_NOT_FOUND
                case 3: // ERROR_PATH_NOT_FOUND
                    updateErrorCode = (int)UpdateErrorType.FileNotFound;
                    return true;
                case 5: // ERROR_ACCESS_DENIED
                case 32: // ERROR_SHARING_VIOLATION
                    updateErrorCode = (int)UpdateErrorType.AccessDenied;
                    return true;
                case 39: // ERROR_HANDLE_DISK_FULL
                case 112: // ERROR_DISK_FULL
                    updateErrorCode = (int)UpdateErrorType.DiskFull;
                    return true;
                default:
                    updateErrorCode = 0;
                    return false;
            }
        }
    }
}
