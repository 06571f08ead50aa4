namespace Fenberia.Data.Models.NPData
{
    /// <summary>A reply that is told apart by its status code.</summary>
    public class BaseResponseResult<T>
    {
        public T HttpCode { get; set; }
    }
}
