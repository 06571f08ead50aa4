/*
 * Checks whether a business model is backed by a game subscription, rejecting null, free or
 * product-less models before querying the launcher service.
 */
using Core;
using Fenberia.Data;
using Fenberia.Data.Models;
using Fenberia.Data.Models.NPData;
using System;
using System.Threading.Tasks;

namespace ElneRex
{
    public class BusinessModelValidator
    {
        
        public static async Task<bool> HasGameSubscriptionAsync(BusinessModel businessModel)
        {
            if (businessModel == null)
            {
                AldeNo.Logger.Instance.Debug($"BusinessModel is null");
                return false;
            }
            // Free models never query the service.
            if (businessModel.Kind == BusinessModelKind.Free)
            {
                return false;
            }
            if (string.IsNullOrEmpty(businessModel.ProductId))
            {
                AldeNo.Logger.Instance.Debug($"GetGameSubscriptionAsync");
                return false;
            }
            var result = await LauncherServiceLocatorReader.Invoke().GetGameSubscriptionAsync(businessModel.ProductId);
            int returnCode;
            // Only a parsable return code at or below zero counts: "0" or "-1" gives true, while
            // "3", text or a null result gives false.
            if (result != null
                && int.TryParse(result.ReturnCode, out returnCode)
                && returnCode <= 0)
            {
                return true;
            }
            return false;
        }
    }
}
