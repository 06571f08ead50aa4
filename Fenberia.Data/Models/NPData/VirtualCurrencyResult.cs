using System.Collections.Generic;

namespace Fenberia.Data.Models.NPData
{
    public class VirtualCurrencyResult
    {
        /// <summary>Null when the reply carried no balances.</summary>
        public IList<BalanceInfo> Balances { get; set; }
    }
}
