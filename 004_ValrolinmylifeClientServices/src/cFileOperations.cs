/*
 * Helpers and process-wide state for the client's local data folders and small text files.
 * Deletion, copy and directory-check routines work either on a path the caller passes or on a
 * per-platform folder built by GetNewPatientPreferencesPath. Several routines log errors through
 * aLogger and go on, while the directory-creation helpers wrap errors in a new Exception carrying
 * the path. Each constructor stores itself in the static moInstance, and platform, cloud patient
 * count, online service and emergency patient sit in static fields that every instance shares.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.Data.EntitiesWS;
using Valrolin.mylife.Client.Entities;

namespace Valrolin.mylife.Client.Services
{
    public class cFileOperations
    {
        /// <summary>
        /// Both constructors assign this field, so it always holds the most recently constructed
        /// instance.
        /// </summary>
        public static cFileOperations moInstance;
        /// <summary>
        /// Set only by the ePlatform constructor; the parameterless constructor leaves whatever an
        /// earlier instance stored, or the enum's default value.
        /// </summary>
        public static ePlatform moPlatform;
        public static string mtPatientPreferencesPath;
        public static cPatient moEmergencySelectedPatient;
        public static int miPatientCountAtCloud;
        public static bool mbInstanceCreated = false;

        public static cOnlineService moOnlineService;
        public static cUserPreferences moUserPreferencesForInitControlCache;

        /// <summary>
        /// Per-instance list that stays null until setOnlinePatientList is called.
        /// </summary>
        private List<cPatientRightsDTO> moOnlinePatientList = null;

        public cFileOperations(ePlatform poPlatform)
        {
            moPlatform = poPlatform;
            moInstance = this;
        }

        /// <summary>
        /// Does not touch moPlatform, so getPlatformInformation on this instance returns the
        /// platform stored by an earlier construction.
        /// </summary>
        public cFileOperations()
        {
            moInstance = this;
        }

        public cPatient getEmergencySelectedPatient()
        {
            return moEmergencySelectedPatient;
        }

        public static Dictionary<String, Object> WebCacheForSessionPatientList = new Dictionary<string, object>();

        public static void DeletePatientDataInsideOfTheGivenDirectory(string ptDirectoryPath)
        {
            // Only files ending in .mylife are removed, at any depth; the directories themselves
            // stay. This search is outside the try, so a missing or unreadable directory throws to
            // the caller, while a single failed delete is logged and the loop moves on to the next
            // file.
            string[] fileNames = Directory.GetFiles(ptDirectoryPath, "*.mylife", SearchOption.AllDirectories);
            foreach (string file in fileNames)
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception ee)
                {
                    aLogger.LogException(typeof(cFileOperations), ee, " File Delete Error.");
                }
            }
        }

        public static void DeleteDirectoriesRecursively(string ptDirectorySourcePath)
        {
            try
            {
                // Lists directories at every depth. When a parent is deleted recursively before
                // one of its nested entries comes up, the later Delete for that entry throws; the
                // inner catch logs it and the loop continues. Files directly inside the root and
                // the root itself are kept.
                string[] fileNames = Directory.GetDirectories(ptDirectorySourcePath, "*", SearchOption.AllDirectories);
                foreach (string file in fileNames)
                {
                    try
                    {
                        Directory.Delete(file, true);
                    }
                    catch (Exception ee)
                    {
                        aLogger.LogException(typeof(cFileOperations), ee, " File Delete Error.");
                    }
                }
            }
            catch (Exception ee)
            {
                aLogger.LogException(typeof(cFileOperations), ee, " DeleteDirectoriesRecursively Error. Directory. ");
            }
        }

        private void DeleteDirectoryContentRecursively(string ptPath)
        {
        }

        private void DirectoryMoveAsOld(string ptOldDirectoryPathToRename)
        {
            // ToFileTime is the current local time as 100-nanosecond ticks, so repeated calls give
            // distinct names, e.g. "C:\data\p1" becomes "C:\data\p1_old_<ticks>".
            string newDirectoryName = ptOldDirectoryPathToRename + "_old_" + DateTime.Now.ToFileTime();
            try
            {
                var oDirectoryInfo = new DirectoryInfo(ptOldDirectoryPathToRename);
                // When newDirectoryName is a rooted path, Path.Combine returns it unchanged, so
                // the folder is renamed beside the original. A root directory has a null Parent,
                // and the resulting exception is logged.
                oDirectoryInfo.MoveTo(Path.Combine(oDirectoryInfo.Parent.FullName, newDirectoryName));
            }
            catch (Exception ee)
            {
                aLogger.LogException(GetType(), ee, " Rename patient directory data as null");
            }
        }

        public bool IsThisFirstStartOrInstallation()
        {
            try
            {
                // A missing settings directory is taken as first start. An invalid path that makes
                // DirectoryInfo throw also yields true.
                DirectoryInfo result = new DirectoryInfo(cManufacturerConstants.SOFTWARE_APPLICATION_SETTINGS_PATH);
                if (result.Exists == true)
                { return false; }
                //if it does not exist then return true. this is the first starting of the application
                return true;
            }
            catch (Exception ee)
            {
                aLogger.LogException(GetType(), ee, "Could not detect the directory location.");
                return true;
            }
        }

        public bool IsApplicationDefaultDataPathIsExists(ePlatform poValue)
        {
            try
            {
                // Only the DataUploaderWindows31 platform is checked; every other platform, and
                // any exception, gives false.
                if (poValue == ePlatform.DataUploaderWindows31)
                {
                    DirectoryInfo result = new DirectoryInfo(cManufacturerConstants.SOFTWARE_APPLICATION_DATAUPLOADER_DOCUMENTS_PATH_FOR_USER);
                    if (result.Exists == true)
                    { return true; }
                    return false;
                }
                else
                { return false; }
            }
            catch (Exception ee)
            {
                aLogger.LogException(GetType(), ee, "Could not detect the directory location.");
                return false;
            }
        }

        public bool SearchDirectoryContainsAnyMyLifeDataFile(string ptDirectoryPath)
        {
            // Returns true as soon as the recursive search yields any .mylife file and false when
            // it yields none. An exception from GetFiles itself reaches the caller.
            string[] fileNames = Directory.GetFiles(ptDirectoryPath, "*.mylife", SearchOption.AllDirectories);
            foreach (string file in fileNames)
            {
                try
                {
                    return true;
                }
                catch (Exception ee)
                {
                    aLogger.LogException(typeof(cFileOperations), ee, " File Delete Error.");
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// With a null path the per-platform folder is used; otherwise the given path is created
        /// when missing. A creation failure is rethrown with the path in the message. Every call
        /// that does not throw returns false.
        /// </summary>
        public static bool ControlPatientDirectoryExistsOrNot(ePlatform poCurrentPlatform, bool pbCreateIfNotExists, string ptUserDirectoryPath)
        {
            if (ptUserDirectoryPath == null)
            {
                // GetNewPatientPreferencesPath already creates the folder, so the check that
                // follows normally finds it present.
                string newPath = GetNewPatientPreferencesPath(poCurrentPlatform);
                if (!Directory.Exists(newPath))
                {
                    try
                    {
                        Directory.CreateDirectory(newPath);
                    }
                    catch (Exception ee)
                    { throw new Exception("Can not create data directory: " + newPath, ee); }
                }
            }
            else
            {
                if (!Directory.Exists(ptUserDirectoryPath))
                {
                    try
                    {
                        Directory.CreateDirectory(ptUserDirectoryPath);
                    }
                    catch (Exception ee)
                    { throw new Exception("Can not create data directory: " + ptUserDirectoryPath, ee); }
                }
            }
            return false;
        }

        /// <summary>
        /// Same flow as ControlPatientDirectoryExistsOrNot: the per-platform folder when the path
        /// is null, otherwise the given path, created when missing and returning false whenever it
        /// does not throw.
        /// </summary>
        public static bool ControlPatientApplicationDataDirectoryExistsOrNot(ePlatform poCurrentPlatform, bool pbCreateIfNotExists, string ptUserDataDirectoryPath)
        {
            if (ptUserDataDirectoryPath == null)
            {
                string newPath = GetNewPatientPreferencesPath(poCurrentPlatform);
                if (!Directory.Exists(newPath))
                {
                    try
                    {
                        Directory.CreateDirectory(newPath);
                    }
                    catch (Exception ee)
                    { throw new Exception("Can not create data directory: " + newPath, ee); }
                }
            }
            else
            {
                if (!Directory.Exists(ptUserDataDirectoryPath))
                {
                    try
                    {
                        Directory.CreateDirectory(ptUserDataDirectoryPath);
                    }
                    catch (Exception ee)
                    { throw new Exception("Can not create data directory: " + ptUserDataDirectoryPath, ee); }
                }
            }
            return false;
        }

        public static string GetNewPatientPreferencesPath(ePlatform poPlatform)
        {
            string newPath = "";
            try
            {
                if (poPlatform == ePlatform.DataUploaderWindows31)
                {
                    // The result is Documents\Valrolin\DataUploader for the current user.
                    newPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Valrolin", "DataUploader");
                }
                else if (poPlatform == ePlatform.ApplicationWindows21)
                {
                    // Gives Documents\Valrolin\<APPLICATION_NAME> for the current user.
                    newPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Valrolin", cManufacturerConstants.APPLICATION_NAME);
                }
                else
                {
                    // Every platform other than the two above shares this fixed root.
                    newPath = "C:\\Valrolin";
                }
                // CreateDirectory does nothing when the folder exists, so calling this repeatedly
                // is harmless. A failure is rethrown with the attempted path.
                Directory.CreateDirectory(newPath);
            }
            catch (Exception ee)
            { throw new Exception("Can not create data directory: " + newPath, ee); }
            return newPath;
        }

        public static void CopyDirectoryRecursive(string ptSourcePath, string ptDestinationPath)
        {
            try
            {
                foreach (string dirPath in Directory.GetDirectories(ptSourcePath, "*", SearchOption.AllDirectories))
                {
                    // Replace swaps every occurrence of the source text, e.g. source "C:\a" and
                    // destination "D:\b" turn "C:\a\x\y" into "D:\b\x\y".
                    Directory.CreateDirectory(dirPath.Replace(ptSourcePath, ptDestinationPath));
                }
                // Creates the destination even when the source has no subdirectories, so the file
                // copies below have a target folder.
                Directory.CreateDirectory(ptDestinationPath);
                //Copy all the files & Replaces any files with the same name
                foreach (string newPath in Directory.GetFiles(ptSourcePath, "*.*", SearchOption.AllDirectories))
                {
                    // Overwrite is true, so same-named files in the destination are replaced. An
                    // exception stops the remaining copies and is logged, which can leave a
                    // partial copy behind.
                    File.Copy(newPath, newPath.Replace(ptSourcePath, ptDestinationPath), true);
                }
            }
            catch (Exception ee)
            {
                aLogger.LogException(typeof(cFileOperations), ee, "CopyDirectoryRecursive failed.");
            }
        }

        public static void GetActiveWebServiceServerListFromCentralServer()
        {
        }

        public bool BackupValidator(string ptSourcePath, string ptDestinationPath)
        {
            return false;
        }

        public static string[] TextFileReader(string ptWay)
        {
            try
            {
                // Holds at most 1000 lines. A 1500-line file returns only its first 1000, and a
                // 3-line file returns an array of length 3.
                string[] arr = new String[1000];
                System.IO.StreamReader file = new System.IO.StreamReader(@ptWay);

                // Peek returns -1 at end of stream, so the loop stops there or at the 1000-line
                // cap, whichever comes first.
                int counter = 0; while (file.Peek() >= 0)
                {
                    arr[counter] = file.ReadLine();
                    counter++;
                    if (counter >= 1000)
                        break;
                }
                file.Close();
                // Copies only the filled slots, so the result's length equals the number of lines
                // read. A read error instead returns an empty array.
                string[] taker = new string[counter];
                for (int c = 0; c < taker.Length; c++)
                {
                    taker[c] = arr[c];
                }
                return taker;
            }
            catch (Exception ee)
            {
                aLogger.LogException(typeof(cFileOperations), ee, "Could not detect the directory location.");
                return new string[0];
            }
        }

        public void TextFileCreate(string ptFileLocation)
        {
            try
            {
                // CreateText creates the file or truncates an existing one, leaving it empty.
                using (StreamWriter writer = File.CreateText(ptFileLocation))
                {
                    writer.Write(string.Empty);
                    writer.Close();
                }
            }
            catch (Exception ee)
            {
                aLogger.LogException(typeof(cFileOperations), ee, "Could not detect the directory location.");
            }
        }

        /// <summary>
        /// Writes the text as one line, ending it with a newline.
        /// </summary>
        public void TextFileAppendLine(string ptFileLocation, string ptLineToAppend)
        {
            try
            {
                FileInfo t = new FileInfo(ptFileLocation);
                if (!t.Exists)
                {
                    // Disposing the FileStream returned by Create releases its handle before the
                    // StreamWriter opens the same file.
                    t.Create().Dispose();
                }
                // The true argument opens in append mode, so existing content is kept and the line
                // goes at the end.
                using (StreamWriter writer = new StreamWriter(ptFileLocation, true))
                {
                    writer.WriteLine(ptLineToAppend);
                    writer.Close();
                }
            }
            catch (Exception ee)
            {
                aLogger.LogException(typeof(cFileOperations), ee, "Could not detect the directory location.");
            }
        }

        public void TextFileDeleteContent(string ptFileLocation)
        {
            try
            {
                // Without the append flag the writer truncates an existing file to zero length, or
                // creates it when absent.
                using (System.IO.StreamWriter file = new System.IO.StreamWriter(ptFileLocation))
                {
                    file.Write(string.Empty);
                    file.Close();
                    file.Dispose();
                }
            }
            catch (Exception ee)
            {
                aLogger.LogException(typeof(cFileOperations), ee, "Could not detect the directory location.");
            }
        }

        public string GetBackupDirectoryNameForGivenUserName(string ptUserLoginName, string ptOldSourcePath)
        {
            string Username = "";
            string UserOrganization = "";

            try
            {
                // For "user@org" this gives "user". A null login throws here, and the fallback
                // name is used.
                Username = ptUserLoginName.Split('@')[0];
            }
            catch
            {
                Username = "Valrolin";
            }

            try
            {
                // Input without '@' splits into one element, so index 1 throws and the
                // organization falls back to "Mylife".
                UserOrganization = ptUserLoginName.Split('@')[1];
            }
            catch
            {
                UserOrganization = "Mylife";
            }
            // Example: "user@org" with "C:\data" gives "C:\data_old_user_at_org_<FileTime ticks>".
            return ptOldSourcePath + "_old_" + Username + "_at_" + UserOrganization + "_" + DateTime.Now.ToFileTime();
        }

        public static Int32 GetDateTimeNowEpoch()
        {
            // Whole seconds since 1970-01-01 UTC, e.g. 1970-01-02 00:00 UTC gives 86400. The
            // fractional part is dropped by the cast.
            return (Int32)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        }

        public ePlatform getPlatformInformation()
        {
            return moPlatform;
        }

        public static int GetPatientCountAtCloud()
        {
            return miPatientCountAtCloud;
        }

        /// <summary>
        /// Static, so the count is shared by every instance and caller in the process.
        /// </summary>
        public static void SetPatientCountAtCloud(int piCountOfTheUser)
        {
            miPatientCountAtCloud = piCountOfTheUser;
        }
        public static void setPatientListSynchronizer()
        {
        }
        public static void setOnlineDataSource(cOnlineService poOnlineService)
        {
            // Stored statically, so every instance sees the last service set.
            moOnlineService = poOnlineService;
        }
        public List<cPatientRightsDTO> getOnlinePatientList()
        {
            // Returns the stored list reference itself, or null before any set call.
            return (moOnlinePatientList);
        }
        public void setOnlinePatientList(List<cPatientRightsDTO> poOnlinePatientList)
        {
            moOnlinePatientList = poOnlinePatientList;
        }

        public void updatePatientStatusOnOnline(ePlatform poPlatformInformation)
        {
        }
    }
}
