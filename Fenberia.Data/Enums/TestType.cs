namespace Fenberia.Data.Enums
{
    /// <summary>The kind of test a game is open for (the game info's test type).</summary>
    public enum TestType
    {
        None,
        InternalTest,
        BetaTest
    }

    /// <summary>The state of a game's test (the game info's test state).</summary>
    public enum TestStatus
    {
        None,
        Preparing,
        Testing
    }
}
