namespace Fenberia.Controls
{
    /// <summary>
    /// Outcome of an alert or confirm window. None: closed without a choice (or no prompt shown).
    /// The callers name the accepting and refusing choices differently; those names are aliases.
    /// The accepting choice is the default (zero) value, as the callers that compare with default read it.
    /// </summary>
    public enum ConfirmWindowResult
    {
        OK = 0,
        Ok = OK,
        Yes = OK,
        ClickOk = OK,
        PrimaryButton = OK,
        Cancel = 1,
        No = Cancel,
        Close = Cancel,
        SecondaryButton = Cancel,
        None = 2
    }
}
