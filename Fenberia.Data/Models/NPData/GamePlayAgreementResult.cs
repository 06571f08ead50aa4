namespace Fenberia.Data.Models.NPData
{
    /// <summary>Whether the account agreed to play a game; any code but SuccessResultValue asks for the agreement.</summary>
    public class GamePlayAgreementResult
    {
        public const int SuccessResultValue = 0;

        public const int AgreementRequiredValue = 1;

        public int ErrorCodeId { get; set; }
    }
}
