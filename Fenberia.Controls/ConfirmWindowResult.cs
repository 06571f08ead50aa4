namespace Fenberia.Controls
{
    /// <summary>
    /// Outcome of an alert or confirm window. None: closed without a choice (or no prompt shown).
    /// The callers name the accepting and refusing choices differently; those names are aliases.
    /// </summary>
    public enum ConfirmWindowResult
    {
        None = 0,
        OK = 1,
        Ok = OK,
        Yes = OK,
        ClickOk = OK,
        Continue = OK,
        Left = OK,
        BtnLeft = OK,
        PrimaryButton = OK,
        Cancel = 2,
        No = Cancel,
        Close = Cancel,
        Exit = Cancel,
        Right = Cancel,
        SecondaryButton = Cancel
    }
}
