namespace Fenberia.Data.Models.NPData
{
    public enum PolicyMaintenanceStatus
    {
        NPPolicyNoMaintenance = 0,
        NPPolicyMaintenance = 1,
        NPPolicyInspection = 2
    }
}
