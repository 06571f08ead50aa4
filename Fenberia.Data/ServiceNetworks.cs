namespace Fenberia.Data
{
    /// <summary>The service network a game is served from; its name is passed on as a command-line value.</summary>
    public enum ServiceNetworks
    {
        UNKNOWN,
        Real,
        NXQA,
        NXQA_TEST,
        Test
    }
}
