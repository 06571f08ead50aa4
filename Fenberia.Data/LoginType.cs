namespace Fenberia.Data
{
    public enum LoginType
    {
        Normal,
        Auto,
        Email,
        SocialNetwork,
        Google,
        Facebook,
        Apple
    }
}
