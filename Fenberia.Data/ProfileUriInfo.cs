namespace Fenberia.Data
{
    /// <summary>A profile link; a popup link opens in its own window.</summary>
    public class ProfileUriInfo : UriInfo
    {
        public bool IsPopup { get; set; }
    }
}
