using Fenberia.Data.Enums;

namespace Fenberia.Data.Models.NPData
{
    /// <summary>Which second factor an answer is for.</summary>
    public class SecondaryAuthDetail
    {
        public SecondaryAuthType SecondaryAuthType { get; set; }
    }
}
