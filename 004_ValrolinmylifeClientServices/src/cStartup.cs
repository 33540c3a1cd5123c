/*
 * Queues and replays file-system maintenance tasks kept line by line in the startup task file.
 * cStartup starts a cStartupThread. Given a task array, the thread appends each task's text line
 * to the file; given none, it reads the file into a cTaskManager and runs each task through
 * CategorizeTheTask. ConvertTasktoText writes a cTask as one line of '#'-separated fields, and
 * ConvertTextToTask reads it back. A task line is removed by id only after its directory work
 * completes, so a task that throws stays in the file for the next run.
 */
using System;
using System.IO;
using System.Windows.Forms;

using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.Services
{
    public class cStartup
    {

        public static bool mbShowMessageBoxForFirstInstallationDocumentsDataPathIsExists;

        /// <summary>
        /// Starts the worker thread in replay mode and returns at once; the thread object is not
        /// kept.
        /// </summary>
        public cStartup()
        {
            cStartupThread moStartUpThread = new cStartupThread();
        }
        /// <summary>
        /// The running flag is set before the thread starts, so it is already true when this
        /// constructor returns; the thread clears it after writing the tasks.
        /// </summary>
        public cStartup(cTask[] poTaskListToCreate)
        {
            cTaskManager.IsTaskRunning = true;
            cStartupThread moStartUpThread = new cStartupThread(poTaskListToCreate);
        }
      
    }


    /// <summary>
    /// Holds the tasks parsed from the startup file, plus static helpers that serialize tasks and
    /// edit that file.
    /// </summary>
    public class cTaskManager
    {
        cTask[] moTaskList;
        /// <summary>
        /// Static, so a single flag is shared by every instance and thread.
        /// </summary>
        static bool mbTaskIsRunning;

        public cTask[] TaskList { get => moTaskList; set => moTaskList = value; }
        public static bool IsTaskRunning { get => mbTaskIsRunning; set => mbTaskIsRunning = value; }

        public static string GenerateTaskId()
        {

            string msTaskId = "";
            try
            {

                Guid uniqueKey2Gen = Guid.NewGuid();
                // A GUID's 16 bytes encode to 24 Base64 characters ending in "==". Stripping '='
                // leaves 22, less one for each '+'. The epoch value is then appended. Base64 never
                // yields '#', so the id cannot break the field separator.
                msTaskId += Convert.ToBase64String(uniqueKey2Gen.ToByteArray()).Replace("=", "").Replace("+", "");
                msTaskId += cFileOperations.GetDateTimeNowEpoch().ToString();

            }
            catch (Exception e) { throw new Exception("Startup Lib: ", e); }

            return msTaskId;

        }

        /// <summary>
        /// Parses the given lines into TaskList at construction.
        /// </summary>
        public cTaskManager(String[] ptContentOfTaskFile)
        {
            ProcessTaskFile(ptContentOfTaskFile);
        }

        public cTaskManager(cTask[] poTaskList)
        {
        }

        public cTask[] GetTaskList()
        {
            return moTaskList;

        }

        /// <summary>
        /// Parses one task per line, in order. An empty file gives a zero-length array, not null. A
        /// line with fewer than ten fields throws and aborts the whole parse.
        /// </summary>
        public void ProcessTaskFile(String[] ptContentOfTaskFile)
        {

            moTaskList = new cTask[ptContentOfTaskFile.Length];

            for (int i = 0; i < ptContentOfTaskFile.Length; i++)
            {
                moTaskList[i] = ConvertTextToTask(ptContentOfTaskFile[i]);
            }

        }

        /// <summary>
        /// Dispatches on an exact, case-sensitive TaskName; an unknown name does nothing and its
        /// line stays in the file. Each branch ends by leaving the target directory existing and
        /// empty of old data, then removing the task line. Copies run before deletes, so if a copy
        /// throws, the source data is still in place.
        /// </summary>
        public void CategorizeTheTask(cTask poTask)
        {
            try
            {
                if (poTask.TaskName == "DeleteDataUploaderUserFolderOnAccountChangeTask")
                {
                    cFileOperations.DeleteDirectoriesRecursively(poTask.UserDataPath);
                    Directory.CreateDirectory(poTask.UserDataPathNew);
                    DeleteTaskFromApplicationStartupFile(poTask);
                }
                else if (poTask.TaskName == "BackupThenDeleteDataUploaderUserFolderOnAccountChangeTask")
                {
                    // The backup folder name is built from the user name and the old data path.
                    string puBackupPath = cFileOperations.moInstance.GetBackupDirectoryNameForGivenUserName(poTask.UserName, poTask.UserDataPath);

                    cFileOperations.CopyDirectoryRecursive(poTask.UserDataPath, puBackupPath);
                    cFileOperations.DeleteDirectoriesRecursively(poTask.UserDataPath);
                    System.IO.Directory.CreateDirectory(poTask.UserDataPathNew);
                    DeleteTaskFromApplicationStartupFile(poTask);
                }
                else if (poTask.TaskName == "ChangeTheUserDataPath")
                {
                    // Moves the data by copy, then delete. CreateDirectory does nothing if the
                    // copy already created the new path.
                    cFileOperations.CopyDirectoryRecursive(poTask.UserDataPath, poTask.UserDataPathNew);
                    cFileOperations.DeleteDirectoriesRecursively(poTask.UserDataPath);
                    Directory.CreateDirectory(poTask.UserDataPathNew);
                    DeleteTaskFromApplicationStartupFile(poTask);
                }
                else if (poTask.TaskName == "UserPrefPathChangedButGetBackupOfNewDirectoryPath")
                {
                    // Unlike the account-change backup, this backs up the contents of the new
                    // path, not the old one.
                    string puBackupPath = cFileOperations.moInstance.GetBackupDirectoryNameForGivenUserName(poTask.UserName, poTask.UserDataPathNew);

                    cFileOperations.CopyDirectoryRecursive(poTask.UserDataPathNew, puBackupPath);
                    cFileOperations.DeleteDirectoriesRecursively(poTask.UserDataPathNew);
                    Directory.CreateDirectory(poTask.UserDataPathNew);
                    DeleteTaskFromApplicationStartupFile(poTask);
                }
                else if (poTask.TaskName == "UserPrefPathChangedButDeleteNewDirectoryContentWithoutBackup")
                {
                    cFileOperations.DeleteDirectoriesRecursively(poTask.UserDataPathNew);
                    Directory.CreateDirectory(poTask.UserDataPathNew);
                    DeleteTaskFromApplicationStartupFile(poTask);

                }
            }
            catch (Exception e) { throw new Exception("Startup Lib: ", e); }
        }
        public void CreateDeleteDataUploaderUserFolderOnAccountChangeTask(cTask poTask)
        {
        }

        /// <summary>
        /// The field order must match the indexes in ConvertTextToTask. TaskConfigurationFilePath
        /// is written twice, as fields 3 and 7. A null field becomes empty text through
        /// concatenation, but TaskId must be non-null because ToString is called on it.
        /// </summary>
        public static String ConvertTasktoText(cTask poTask)
        {

            String ptLine = "";

            ptLine += poTask.TaskId.ToString() + "#";
            ptLine += poTask.TaskName + "#";
            ptLine += poTask.UserDataPath?.Replace('#', '|') + "#";
            ptLine += poTask.TaskConfigurationFilePath + "#";
            ptLine += poTask.UserName + "#";
            ptLine += poTask.UserNameNew + "#";
            ptLine += poTask.UserDataPathNew?.Replace('#', '|') + "#";
            ptLine += poTask.TaskConfigurationFilePath + "#";
            ptLine += poTask.ApplicationName + "#";
            // Example: "id#Name#C:\a#cfg#bob##C:\b#cfg#app#False". A '#' in a user data path is
            // stored as '|', which paths cannot hold; any '#' inside another field shifts
            // every later field on reading.
            ptLine += poTask.IsFinished;

            return ptLine;
        }

        /// <summary>
        /// Fields beyond index 9 are ignored, and fewer than ten throw IndexOutOfRangeException.
        /// TaskConfigurationFilePath is set from field 3 and then overwritten by field 7.
        /// IsFinished stays as text such as "False".
        /// </summary>
        public static cTask ConvertTextToTask(String ptLineOfTaskFile)
        {
            String[] lines = ptLineOfTaskFile.Split(new char[] { '#' });
            cTask moCTask = new cTask();
            moCTask.TaskId = lines[0];
            moCTask.TaskName = lines[1];
            moCTask.UserDataPath = lines[2].Replace('|', '#');
            moCTask.TaskConfigurationFilePath = lines[3];
            moCTask.UserName = lines[4];
            moCTask.UserNameNew = lines[5];
            moCTask.UserDataPathNew = lines[6].Replace('|', '#');
            moCTask.TaskConfigurationFilePath = lines[7];
            moCTask.ApplicationName = lines[8];
            moCTask.IsFinished = lines[9];


            return moCTask;
        }

        /// <summary>
        /// The duplicate check compares the whole line text. The same task with a different
        /// IsFinished or path therefore counts as new and is appended again. Returns false when an
        /// identical line already exists.
        /// </summary>
        public static bool WriteTaskToApplicationStartupFile(cTask poTask)
        {


            cFileOperations moFileHelper = new cFileOperations();
            string ptLine = ConvertTasktoText(poTask);

            if (IsTaskInTheList(cFileOperations.TextFileReader(cManufacturerConstants.SOFTWARE_DATAUPLOADER_STARTUP_FILE_LOCATION), ptLine))
            {
                return false;
            }
            else
            {
                moFileHelper.TextFileAppendLine(cManufacturerConstants.SOFTWARE_DATAUPLOADER_STARTUP_FILE_LOCATION, ptLine);
                return true;
            }


        }

        /// <summary>
        /// Rewrites the file: it clears it, then appends back every line whose parsed id differs.
        /// Every line carrying this id is dropped, not only an exact text match. Returns false and
        /// leaves the file untouched when the id is absent.
        /// </summary>
        public static bool DeleteTaskFromApplicationStartupFile(cTask poTask)
        {

            string puLine = ConvertTasktoText(poTask);
            string[] tmpContent = cFileOperations.TextFileReader(cManufacturerConstants.SOFTWARE_DATAUPLOADER_STARTUP_FILE_LOCATION);


            if (IsTaskIdInTheList(tmpContent, poTask.TaskId))
            {

                cFileOperations.moInstance.TextFileDeleteContent(cManufacturerConstants.SOFTWARE_DATAUPLOADER_STARTUP_FILE_LOCATION);
                for (int i = 0; i < tmpContent.Length; i++)
                {
                    if (ConvertTextToTask(tmpContent[i]).TaskId != poTask.TaskId)
                    {
                        cFileOperations.moInstance.TextFileAppendLine(cManufacturerConstants.SOFTWARE_DATAUPLOADER_STARTUP_FILE_LOCATION, tmpContent[i]);
                    }
                }

                return true;


            }
            else
            {
                return false;
            }


        }

        /// <summary>
        /// Ordinal string equality on whole lines; returns on the first match.
        /// </summary>
        public static bool IsTaskInTheList(String[] ptTaskList, String ptTaskLine)
        {

            for (int i = 0; i < ptTaskList.Length; i++)
            {

                if (ptTaskList[i] == ptTaskLine)
                {
                    return true;
                }

            }

            return false;

        }

        /// <summary>
        /// Each line is fully parsed to reach its id, so one malformed line makes the lookup throw.
        /// </summary>
        public static bool IsTaskIdInTheList(String[] ptTaskList, String ptTaskId)
        {

            for (int i = 0; i < ptTaskList.Length; i++)
            {

                if (ConvertTextToTask(ptTaskList[i]).TaskId == ptTaskId)
                {
                    return true;
                }

            }

            return false;

        }

    }

}
