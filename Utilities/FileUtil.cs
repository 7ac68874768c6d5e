using System.IO;       // System

namespace ElreVan.Utilities
{
    public class FileUtil
    {

        /// <summary>
        /// 对应Windows Server 2003 raidll=2.bat，将SourceFolderPath目录下所有文件和子文件，全部复制（Overwrite）到DestinationFolderPath下
        /// raidll=2.bat 包含有以下3个命令:
        /// md c:\raidll  （先建立目标文件夹）
        /// for /r ../i " %%i" in (*) do copy /y "%%i" c:\raidll 		
        /// for /D %%i in (*.*) do xcopy "%%i" c:\raidll\%%i\ /s /y （实际由于最后一个/会报告类型问题，去掉最后一个/或加*确认后能再copy）没有作用
        /// </summary>
        public static void CopyFolder(string sourceFolderPath, string destinationFolderPath)
        {
            Tracer.LogEntrace(sourceFolderPath, destinationFolderPath);
            // CreateDirectory does nothing when the folder already exists, so copying onto an
            // existing tree works. Same-named files there are replaced below.
            Directory.CreateDirectory(destinationFolderPath); // Create的时候如果目录内容不为空不会引起异常
            // Copy all files under the source folder to the destination folder
            foreach (string filename in Directory.GetFiles(sourceFolderPath))
            {
                // Nothing is caught here, so the first failed copy or recursion stops the whole
                // operation and the exception reaches the caller.
                File.Copy(filename, Path.Combine(destinationFolderPath, Path.GetFileName(filename)), true);
            }
            // Copy all sub folders recursively
            foreach (string subfolder in Directory.GetDirectories(sourceFolderPath))
            {
                // The destination subfolder takes the source folder's own name, e.g. C:\src\a is
                // copied to dest\a.
                CopyFolder(subfolder, Path.Combine(destinationFolderPath, new DirectoryInfo(subfolder).Name));
            }
            Tracer.LogExit();
        }

        /// <summary>
        /// 类似于Windows的Directory递归Copy功能
        /// 将SourcePath目录下所有的文件和子目录完全复制到DestinationPath目录下
        /// </summary>
        /// <param name="SourcePath">Copy From</param>
        /// <param name="DestinationPath">Copy To</param>
        /// <param name="overwriteexisting">Whether Copy Overwrite existing files</param>
        public static bool CopyDirectory(string SourcePath, string DestinationPath, bool overwriteexisting)
        {
            return CopyDirectory(SourcePath, DestinationPath, overwriteexisting, false);
        }

        /// <summary>
        /// 类似于Windows的Directory递归Copy功能
        /// 将SourcePath目录下所有的文件和子目录完全复制到DestinationPath目录下，Copy文件时不Overwrite文件
        /// </summary>
        /// <param name="SourcePath">Copy From</param>
        /// <param name="DestinationPath">Copy To</param>
        public static bool CopyDirectory(string SourcePath, string DestinationPath)
        {
            return CopyDirectory(SourcePath, DestinationPath, false, false);
        }

        /// <summary>
        /// 类似于Windows的Directory递归Copy功能
        /// 将SourcePath目录下所有的文件和子目录完全复制到DestinationPath目录下
        /// </summary>
        /// <param name="SourcePath">Copy From</param>
        /// <param name="DestinationPath">Copy To</param>
        /// <param name="overwriteexisting">Whether Copy Overwrite existing files</param>
        /// <param name="quitOnFailure">Whether quit on failure, if an error occurred</param>
        public static bool CopyDirectory(string SourcePath, string DestinationPath, bool overwriteexisting, bool quitOnFailure)
        {
            Tracer.LogEntrace(SourcePath, DestinationPath, overwriteexisting, quitOnFailure);
            bool ret = true;
            try
            {
                // Both paths get a trailing directory separator, the backslash on Windows, e.g.
                // "C:\src" becomes "C:\src\"; a path that already ends with one is left as is.
                SourcePath = SourcePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? SourcePath : SourcePath + Path.DirectorySeparatorChar;
                DestinationPath = DestinationPath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? DestinationPath : DestinationPath + Path.DirectorySeparatorChar;

                if (Directory.Exists(SourcePath))
                {
                    if (!Directory.Exists(DestinationPath))
                        Directory.CreateDirectory(DestinationPath); // Create的时候如果目录内容不为空不会引起异常

                    foreach (string fls in Directory.GetFiles(SourcePath))
                    {
                        FileInfo flinfo = new FileInfo(fls);
                        // With overwriteexisting false, File.Copy throws when the target exists.
                        // The catch below turns that into false and skips the rest of this folder.
                        File.Copy(fls, Path.Combine(DestinationPath, flinfo.Name), overwriteexisting);
                    }

                    foreach (string drs in Directory.GetDirectories(SourcePath))
                    {
                        DirectoryInfo drinfo = new DirectoryInfo(drs);
                        // A failed subfolder makes the result false. Without quitOnFailure the
                        // remaining sibling folders are still copied.
                        if (!CopyDirectory(drs, Path.Combine(DestinationPath, drinfo.Name), overwriteexisting, quitOnFailure))
                        {
                            ret = false;
                            if (quitOnFailure) break;
                        }
                    }
                }
                else
                    Tracer.Log(@"Source folder does not exist while copying: {0}", SourcePath);
            }
            catch (System.Exception ex)
            {
                // Any exception at this level ends this folder's copy and is reported as false, so
                // the parent applies its own quitOnFailure rule.
                Tracer.LogException(ex);
                ret = false;
            }
            Tracer.LogExit(ret);
            return ret;
        }
    }
}
