/*
 * Drives the installer's Program by reflection and checks its results. RunMain invokes the
 * non-public static Main with no arguments. While it runs, an Application.Idle handler closes the
 * first open form each time and counts it. The tests share a "Temporary" path beside the test
 * assembly, which RemoveTemporary clears whether it is a folder or a file.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace WordScannerPluginInstaller.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Uri.LocalPath turns the CodeBase URI into a file path.
        /// </summary>
        static readonly string strInstallFolder = Path.GetDirectoryName(new Uri(typeof(Program).Assembly.CodeBase).LocalPath);
        static readonly string strTemporary = Path.Combine(strInstallFolder, "Temporary");

        //run Main as the installer is run, closing each message box it shows
        static int RunMain()
        {
            int intBoxes = 0;
            EventHandler objCloser = (s, e) =>
            {
                if (Application.OpenForms.Count > 0)
                {
                    intBoxes++;
                    Application.OpenForms[0].Close();
                }
            };
            // Reset so the exit code asserted afterwards comes from this run of Main alone.
            Environment.ExitCode = 0;
            Application.Idle += objCloser;
            try
            {
                typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                // Unhooking in finally keeps the closer out of later tests even when Main throws.
                Application.Idle -= objCloser;
            }
            return intBoxes;
        }

        static void RemoveTemporary()
        {
            if (Directory.Exists(strTemporary)) Directory.Delete(strTemporary, true);
            // A file check is needed too, because the last test puts a file at this path.
            if (File.Exists(strTemporary)) File.Delete(strTemporary);
        }

        [Fact]
        public void RightsHelpersReturnTheirErrorOnMissingPaths()
        {
            string strMissing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

            Assert.Equal("Error", Program.AddFullPermissionsOnFolderForUser(strMissing));
            Assert.Equal("ERROR", Program.AddFullPermissionsOnFileForUser(strMissing));
        }

        [Fact]
        public void RunCreatesTemporaryBesideTheExeThenShowsTheMessageWithoutRights()
        {
            RemoveTemporary();

            Assert.Equal(1, RunMain());
            Assert.True(Directory.Exists(strTemporary));
            Assert.Equal(2, Environment.ExitCode);
        }

        [Fact]
        public void RunShowsTheMessageWhenTemporaryCannotBeCreated()
        {
            RemoveTemporary();
            // An empty file at the path stops a folder being created there.
            File.WriteAllText(strTemporary, "");
            try
            {
                Assert.Equal(1, RunMain());
                Assert.Equal(2, Environment.ExitCode);
            }
            finally
            {
                RemoveTemporary();
            }
        }
    }
}
