using System.Runtime.CompilerServices;

namespace Program.Tests
{
    internal static class LoggerInitializer
    {
        /// <summary>
        /// Logger.Instance is made on first use without a lock, and two test classes running in
        /// parallel could each make one: the second reconfigures log4net while the first reads
        /// its appenders. Making it once before any test runs keeps that from happening.
        /// </summary>
        [ModuleInitializer]
        internal static void CreateLogger() => _ = global::AldeNo.Logger.Instance;
    }
}
