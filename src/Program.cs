/*
 * Grants the Everyone group full control over a Temporary folder and a scan.jpg file that sit
 * beside the running executable, creating the folder first if it is missing. Main builds both
 * paths from the assembly's location, then calls the folder helper and then the file helper,
 * stopping at the first failure. Every failure shows the same administrator message and sets exit
 * code 2, while success leaves the default exit code. The helpers report their result as a string
 * instead of throwing, and Main checks it against "OK".
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace WordScannerPluginInstaller
{
    class Program
    {
        static void Main(string[] args)
        {
            string strPath = "";
            string strFolder = "";
            string strJPGSamplePath = "";
            string strError = "You have to be local Administrator of the workstation to install Word Scanner Plug-in. Please show this message to your system administrator.";

            try
            {
                //get full Path of the plugin install Folder
                strPath = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
                // CodeBase is a file URI, and LocalPath turns it into a filesystem path. Replacing
                // the slashes lets LastIndexOf("\\") find the executable's directory, so
                // C:\Tools\Setup.exe yields C:\Tools.
                strPath = new Uri(strPath).LocalPath.Replace("/", "\\");

                //get path od the Temporary folder
                strFolder = strPath.Substring(0, strPath.LastIndexOf("\\")) + "\\Temporary";

                //get path od the scan.jpg file
                strJPGSamplePath = strPath.Substring(0, strPath.LastIndexOf("\\")) + "\\scan.jpg";

                //create if not Temporary folder exist
                if (!Directory.Exists(strFolder))
                {
                    Directory.CreateDirectory(strFolder);
                }

            }
            catch
            {
                // Any exception in the block above, including CreateDirectory being refused, is
                // reported as missing administrator rights.
                MessageBox.Show(strError);

                Environment.ExitCode = 2;

                return;
            }


            //add Full Access Rights to Temporary folder for Everyone

            String strReturn;

            // Only the exact string "OK" counts as success, and any other returned value is
            // treated as failure.
            strReturn = AddFullPermissionsOnFolderForUser(strFolder);

            if (strReturn != "OK")
            {
                MessageBox.Show(strError);
                Environment.ExitCode = 2;

                return;
            }

            //add Full Access Rights to scan.jpg file for Everyone

            strReturn = AddFullPermissionsOnFileForUser(strJPGSamplePath);

            // If scan.jpg does not exist, GetAccessControl throws, the helper returns a failure
            // string, and the administrator message is shown.
            if (strReturn != "OK")
            {
                MessageBox.Show(strError);
                Environment.ExitCode = 2;

                return;
            }



        }

        public static String AddFullPermissionsOnFolderForUser(String p_strPath)
        {
            // S-1-1-0 is the well-known SID for Everyone, and the SID does not depend on the
            // language of the group name.
            SecurityIdentifier objIDWordUsers = new SecurityIdentifier("S-1-1-0");

            try
            {
                DirectoryInfo objDirInfo = new DirectoryInfo(p_strPath);

                DirectorySecurity objDirSecurity = objDirInfo.GetAccessControl();
                // ContainerInherit passes the rule down to subfolders and ObjectInherit passes it
                // to files. With PropagationFlags.None, both rules also apply to the folder
                // itself.
                objDirSecurity.AddAccessRule
                    (new FileSystemAccessRule(objIDWordUsers,
                    FileSystemRights.FullControl,
                    InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow));
                objDirSecurity.AddAccessRule
                    (new FileSystemAccessRule(objIDWordUsers,
                    FileSystemRights.FullControl,
                    InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow));

                // The added rules exist only in memory until they are written back here, and this
                // write needs permission to change the folder's ACL.
                objDirInfo.SetAccessControl(objDirSecurity);

                return "OK";
            }
            catch (Exception)
            {

                return "Error";
            }
        }

        public static String AddFullPermissionsOnFileForUser(String p_strPath)
        {
            SecurityIdentifier objIDWordUsers = new SecurityIdentifier("S-1-1-0");

            try
            {
                FileInfo objFileInfo = new FileInfo(p_strPath);

                FileSecurity objFileSecurity = objFileInfo.GetAccessControl();

                // Files cannot pass rules on to anything, so this overload takes no inheritance or
                // propagation flags.
                objFileSecurity.AddAccessRule(new FileSystemAccessRule(objIDWordUsers, FileSystemRights.FullControl, AccessControlType.Allow));

                objFileInfo.SetAccessControl(objFileSecurity);

                return "OK";
            }
            catch (Exception)
            {
                return "ERROR";
            }

        }


    }
}
