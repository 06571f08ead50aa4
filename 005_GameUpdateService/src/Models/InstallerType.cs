/*
 * Numeric installer kinds, with None as the zero default.
 */
namespace GameUpdateService.Models
{
    public enum InstallerType
    {
        None = 0,
        InstallShieldSilent = 1,
        InstallShieldNormalOrNSIS = 2,
        MSI = 3
    }
}
