namespace ElneRex.ViewModels
{
    /// <summary>
    /// Message keys the additional-agreement dialog sends through the default Messenger when it is
    /// confirmed or cancelled.
    /// </summary>
    public static class AdditionalAgreementDialogConstant
    {
        public const string OKDialogMessageKey = "AdditionalAgreementDialog_OK";

        public const string CancelDialogMessageKey = "AdditionalAgreementDialog_Cancel";
    }
}
