namespace ElneRex.Common
{
    /// <summary>
    /// What a <see cref="SecondaryAuthMessage"/> asks of the second-factor view.
    /// </summary>
    public enum SecondaryAuthAction
    {
        SetTop
    }
}
