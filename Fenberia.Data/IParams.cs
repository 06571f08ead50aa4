namespace Fenberia.Data
{
    /// <summary>A window or view model that takes the parameter it is shown with.</summary>
    public interface IParams
    {
        void SetParam(object parameter);
    }
}
