namespace Fenberia.Data.AppLanguages
{
    /// <summary>
    /// Windows locale ids of the languages the launcher and its streamer know.
    /// </summary>
    public enum LCID
    {
        English = 0x0009,
        ChineseTraditional = 0x0404,
        German = 0x0407,
        EnglishUnitedStates = 0x0409,
        French = 0x040C,
        Italian = 0x0410,
        Japanese = 0x0411,
        Korean = 0x0412,
        Portuguese = 0x0416,
        Russian = 0x0419,
        Thai = 0x041E,
    }
}
