namespace Fenberia.Data.Models.NPData
{
    /// <summary>Maintenance state the policy service reports for the launcher.</summary>
    public class NPPolicyMaintenanceResult
    {
        public PolicyMaintenanceStatus maintenanceStatus { get; set; }

        public void SetStatus(PolicyMaintenanceStatus status)
        {
            maintenanceStatus = status;
        }
    }
}
