namespace Fenberia.Data.Enums
{
    /// <summary>A role an account holds for a game or the launcher.</summary>
    public enum MyRoles
    {
        Member,
        Staff,
        Test,
        BetaTest,
        BeginningTest,
        Manke
    }
}
