/*
 * Before any test code runs, gives DALBEREX_SERVER a local address unless the environment already
 * sets one; tests run one at a time.
 */
using System;
using System.Runtime.CompilerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dalberex.Tests
{
    internal static class TestSetup
    {
        [ModuleInitializer]
        internal static void PointTheAppAtThisMachine()
        {
            if (Environment.GetEnvironmentVariable("DALBEREX_SERVER") == null)
            {
                Environment.SetEnvironmentVariable("DALBEREX_SERVER", "127.0.0.1:9");
            }
        }
    }
}
