// Stand-in for the native packing library's read-type enum (PackingLibrary); only the value the launcher sets.
namespace PackingLibrary
{
    public enum ReadTypeInDll
    {
        AUTO_DETECT
    }
}
