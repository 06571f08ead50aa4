// Stand-in for the platform SDK (NP.Sdk.Core): how a platform call ended.
namespace NP.Sdk.Core
{
    public enum ApiResultStatus
    {
        Success,
        Failure,
        Exception
    }
}
