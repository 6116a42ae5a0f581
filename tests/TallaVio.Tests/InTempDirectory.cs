using System;
using System.IO;
using Xunit;

// The self-tests and the program write fixed file names into the working directory.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TallaVio.Tests
{
    /// <summary>
    /// Runs each test in a fresh temporary working directory.
    /// </summary>
    public abstract class InTempDirectory : IDisposable
    {
        private readonly String mHome = Directory.GetCurrentDirectory();
        private readonly String mDir = Directory.CreateTempSubdirectory("tallavio").FullName;

        protected InTempDirectory()
        {
            Directory.SetCurrentDirectory(mDir);
        }

        protected static void CopySampleFloor()
        {
            File.Copy(Path.Combine(AppContext.BaseDirectory, "sampleFloor.xml"), "sampleFloor.xml");
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(mHome);
            Directory.Delete(mDir, true);
        }
    }
}
