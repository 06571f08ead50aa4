/*
 * Common operations for one pack file or for a hash-split set of packs. Callers can add, remove,
 * write and finalize entries without knowing which one they hold.
 */
namespace PRIRAVIO.Lineage1
{
    public interface IPackingLibrary
    {
        bool CheckAndTransformIndex();
        bool AddElement(string filePath);
        bool AddElement(string filePath, string fileName);
        bool RemoveElement(string fileName);
        bool WriteIndex();
        void FinalizeCommander();
        void SetOptimizingProgress(L1UpdateProvider.StatusProgress progress);
        void SetExceptionInfo(PackingModule.InternalException exception);
    }
}
