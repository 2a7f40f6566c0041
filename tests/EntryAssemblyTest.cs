using System;
using System.Reflection;
using Xunit;

// Logger's settings and the console are shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RecoveryUtility.Tests
{
    /// <summary>
    /// LogLib.Logger names its log files after the entry assembly, which a test domain lacks.
    /// Running this assembly's empty Main makes it the entry assembly, as Zeppelin.exe is in the
    /// program.
    /// </summary>
    public abstract class EntryAssemblyTest
    {
        static EntryAssemblyTest()
        {
            if (Assembly.GetEntryAssembly() == null)
            {
                AppDomain.CurrentDomain.ExecuteAssembly(typeof(EntryAssemblyTest).Assembly.Location);
            }
        }

        public static void Main()
        {
        }
    }
}
