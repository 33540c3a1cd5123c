using System.IO;

namespace Valrolin.mylife.Core.Common.Tools
{
    /// <summary>
    /// File system helpers.
    /// </summary>
    public static class cIO
    {
        /// <summary>
        /// Free bytes available to the user on the drive that holds the path.
        /// </summary>
        public static ulong SpaceAvailable(string ptPath)
        {
            var loDrive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(ptPath)));
            return (ulong)loDrive.AvailableFreeSpace;
        }

        /// <summary>
        /// Copies all files and sub directories of the source into the target, creating the target
        /// when missing.
        /// </summary>
        public static void CopyDirectoryRecursively(DirectoryInfo poSource, DirectoryInfo poTarget, bool pbOverwrite = false)
        {
            Directory.CreateDirectory(poTarget.FullName);
            foreach (FileInfo loFile in poSource.GetFiles())
            {
                loFile.CopyTo(Path.Combine(poTarget.FullName, loFile.Name), pbOverwrite);
            }
            foreach (DirectoryInfo loSubDirectory in poSource.GetDirectories())
            {
                CopyDirectoryRecursively(loSubDirectory, new DirectoryInfo(Path.Combine(poTarget.FullName, loSubDirectory.Name)), pbOverwrite);
            }
        }

        /// <summary>
        /// Deletes everything inside the directory but keeps the directory itself.
        /// </summary>
        public static void DeleteDirectoryContentRecursively(DirectoryInfo poDirectory)
        {
            foreach (FileInfo loFile in poDirectory.GetFiles())
            {
                loFile.Delete();
            }
            foreach (DirectoryInfo loSubDirectory in poDirectory.GetDirectories())
            {
                loSubDirectory.Delete(true);
            }
        }

        /// <summary>
        /// Deletes the directory with all its content.
        /// </summary>
        public static void DeleteDirectoryRecursively(DirectoryInfo poDirectory)
        {
            poDirectory.Delete(true);
        }
    }
}
