using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Program.Tests
{
    internal static class TestProcessSetup
    {
        /// <summary>
        /// Logger.Instance is made on first use without a lock, and two test classes running in
        /// parallel could each make one: the second reconfigures log4net while the first reads
        /// its appenders. Making it once before any test runs keeps that from happening.
        /// </summary>
        [ModuleInitializer]
        internal static void Setup()
        {
            _ = global::AldeNo.Logger.Instance;
            // The updaters wait on pool threads for socket answers with 2-3 s timeouts while
            // their completions need pool threads too; on a 2-core machine the pool would add
            // threads too slowly for tests running side by side.
            ThreadPool.GetMinThreads(out var workers, out var completions);
            ThreadPool.SetMinThreads(Math.Max(workers, 32), completions);
        }
    }
}
