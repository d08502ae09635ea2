using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// The SDK, its server stand-in and the games keep process-wide state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ElviRix.Tests
{
    /// <summary>
    /// Points isolated storage (the SDK's settings and caches) at a fresh folder for each test
    /// run, before anything opens it, so runs do not see each other's players and scores.
    /// </summary>
    static class TestStorage
    {
        [ModuleInitializer]
        internal static void Init()
        {
            string folder = Path.Combine(Path.GetTempPath(), "elvirix-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
        }
    }
}
