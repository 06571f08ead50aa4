// Stand-in for the NCDevice capture library: the broadcast quality choice that the launcher's
// settings store as a number.
namespace NCDevice
{
    public enum Quality
    {
        VBR1080P_2500
    }
}
