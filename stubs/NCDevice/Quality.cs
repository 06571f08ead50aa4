// Stand-in for NCDevice (streaming-device library): the broadcasting quality the launcher saves as
// its default (AppSettings.BroadcastingQuality).
namespace NCDevice
{
    public enum Quality
    {
        VBR1080P_2500,
    }
}
