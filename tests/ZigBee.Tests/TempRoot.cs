using System;
using System.IO;
using Shared.IO;
using Xunit;

// The library keeps its files, its Config and its gateways in static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZigBee.Tests
{
    static class TempRoot
    {
        /// <summary>Points FileUtils.RootPath at a new empty folder and returns it.</summary>
        public static string Use()
        {
            string root = Path.Combine(Path.GetTempPath(), "zigbee-tests-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(root);
            FileUtils.RootPath = root;
            return root;
        }
    }
}
