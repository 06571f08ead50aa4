/*
 * Describes one deletion entry: a path and whether it names a file, folder or URL.
 */
namespace GameUpdateService.Models
{
    public class DeleteInfo
    {
        /// <summary>
        /// <see cref="DeleteInfoType"/>
        /// </summary>
        public DeleteInfoType DeleteInfoType { get; set; }
        public string Path { get; set; }
    }

    public enum DeleteInfoType
    {
        /// <summary>
        /// Listed first, so a new DeleteInfo's type is NONE until set.
        /// </summary>
        NONE,
        FILE,
        FOLDER,
        URL,
    }
}
