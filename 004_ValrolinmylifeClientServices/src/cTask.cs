/*
 * Holds one startup task as plain string properties. cTaskManager round-trips each property
 * through one '#'-separated field of the startup file. Every value stays text, including
 * IsFinished, and TaskName is compared with fixed strings when the task runs.
 */
using System;

using System.Xml.Serialization;

using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.Services
{
    public class cTask
    {

        // Fields

        String mtTaskName;
        String mtApplicationName;
        /// <summary>
        /// Written as the last field; an unset value writes nothing after the final '#'.
        /// </summary>
        String mtIsFinished;
        String mtUserName;
        String mtUserNameNew;
        /// <summary>
        /// DeleteTaskFromApplicationStartupFile removes lines by this id, so tasks sharing an id
        /// are removed together.
        /// </summary>
        String mtTaskId;
        String mtUserDataPath;
        String mtUserDataPathNew;
        String mtTaskConfigurationFilePath;

        // Properties

        public string UserDataPath { get => mtUserDataPath; set => mtUserDataPath = value; }
        public string IsFinished { get => mtIsFinished; set => mtIsFinished = value; }
        public string UserDataPathNew { get => mtUserDataPathNew; set => mtUserDataPathNew = value; }
        public string UserName { get => mtUserName; set => mtUserName = value; }
        public string TaskName { get => mtTaskName; set => mtTaskName = value; }
        public string ApplicationName { get => mtApplicationName; set => mtApplicationName = value; }
        public string TaskConfigurationFilePath { get => mtTaskConfigurationFilePath; set => mtTaskConfigurationFilePath = value; }
        public string UserNameNew { get => mtUserNameNew; set => mtUserNameNew = value; }
        public string TaskId { get => mtTaskId; set => mtTaskId = value; }



        public enum TaskType
        {
            None,
            DeleteDataUploaderUserFolderOnAccountChange,
            CreateDirectoryForTheNewUserIfItIsNotExists

        }


    }
}
