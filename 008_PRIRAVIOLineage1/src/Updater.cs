/*
 * PackingVersion chooses the index format that PackingLibrary.CheckAndTransformIndex converts to.
 * ServerType fixes the live group at 7 and the remaster group at 10; the other entries count up
 * from each fixed value.
 */
using System.Net.Sockets;
using System.Security.Policy;

namespace PRIRAVIO.Lineage1
{
    public enum PackingVersion
    {
        ORIGINAL_PACKING,           // 기존 패킹 라이브러리
        DIVISION_PACKING,
        REMASTER_PACKING,           // 리마스터
    };

    public enum ServerType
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
    };
}
