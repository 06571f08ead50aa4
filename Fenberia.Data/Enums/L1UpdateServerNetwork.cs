namespace Fenberia.Data.Enums
{
    /// <summary>
    /// L1 update server a game is updated from. Members carry the names and numbers of
    /// PRIRAVIO.Lineage1.ServerType, because GetServerType maps the two by name.
    /// </summary>
    public enum L1UpdateServerNetwork
    {
        DEV_ALPHA,
        DEV_BETA,
        SANDBOX_BETA,
        RC,
        RC_TEST,
        CLONE,
        TEST,

        LIVE_KOREA = 7,
        LIVE_JAPAN,
        LIVE_TAIWAN,

        DEV_REMASTER_ALPHA = 10,
        DEV_REMASTER_BETA,
        RC_REMASTER_LIVE,
        RC_REMASTER_TEST,
        KOREA_REMASTER_LIVE,
        KOREA_REMASTER_CLONE,
        KOREA_REMASTER_TEST
    }
}
