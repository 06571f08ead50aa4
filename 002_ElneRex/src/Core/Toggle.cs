/*
 * A two-state switch where Off is the default value, 0, and On is 1.
 */
namespace Core
{
    internal enum Toggle
    {
        Off,
        On
    }
}
