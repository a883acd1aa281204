/*
 * Checks that setting up the application folders under a test brand creates the temporary folder,
 * and that tearing them down empties it of files and subfolders while a file in the ini folder
 * stays in place.
 */
using System.IO;
using calravia.WSConfig.Common.StaticManagers;
using Xunit;

namespace calravia.tests
{
    public class AppFolderTests
    {
        [Fact]
        public void InitCreatesFoldersAndUninitEmptiesOnlyTemporaryOnes()
        {
            AppFolderManager.Brand = "calraviaTests";
            AppFolderManager.SwFriendlyNameWithVersion = "folders";
            AppFolderManager.InitAppFolders((int)FolderTypes.LogFolder);
            string temp = AppFolderManager.GetFolder(FolderTypes.TemporaryFolder);
            string ini = AppFolderManager.GetFolder(FolderTypes.IniFolder);
            Assert.True(Directory.Exists(temp));
            File.WriteAllText(Path.Combine(temp, "a.txt"), "a");
            Directory.CreateDirectory(Path.Combine(temp, "sub"));
            File.WriteAllText(Path.Combine(ini, "keep.ini"), "k");

            // A file and a subfolder both go into the temporary folder, so the emptiness check
            // below covers both kinds of entry.
            AppFolderManager.UninitAppFolders();

            Assert.Empty(Directory.GetFileSystemEntries(temp));
            Assert.True(File.Exists(Path.Combine(ini, "keep.ini")));
        }
    }
}
