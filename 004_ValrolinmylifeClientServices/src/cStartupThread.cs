/*
 * Runs the startup task work on a thread started from the constructor. With a task array, Init
 * appends each task to the startup file. Otherwise it reads that file into a cTaskManager and
 * executes the stored tasks in file order. Both paths end by clearing cTaskManager.IsTaskRunning;
 * that step is skipped if anything throws.
 */
using System;
using System.Threading;
using System.Windows.Forms;

using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.AppLanguage;


namespace Valrolin.mylife.Client.Services
{
    class cStartupThread
    {
        Thread moRunner;
        cTaskManager moTaskManager;

        /// <summary>
        /// Null selects replay mode in Init.
        /// </summary>
        public cTask[] moTaskList;

        public cStartupThread()
        {
            moRunner = new Thread(Init);
            moRunner.Start();
        }

        public cStartupThread(cTask[] poNewTasksToCreate)
        {
            moTaskList = poNewTasksToCreate;
            moRunner = new Thread(Init);
            moRunner.Start();
        }

        public void Init()
        {

            // This is a static, process-wide switch, so it affects every control, not only this
            // thread's work.
            Control.CheckForIllegalCrossThreadCalls = false;
            
            if (moTaskList!=null)
            {
                for (int i = 0; i < moTaskList.Length; i++)
                {
                    cTaskManager.WriteTaskToApplicationStartupFile(moTaskList[i]);
                }
            }
            else
            {
                getTaskFileContent();
                if (moTaskManager.TaskList == null)
                {
                    // Returning here skips clearing IsTaskRunning.
                    return;
                }
                for (int i = 0; i < moTaskManager.TaskList.Length; i++)
                {
                    moTaskManager.CategorizeTheTask(moTaskManager.TaskList[i]);


                }

            }
           
            cTaskManager.IsTaskRunning = false;
            
        }

        public void getTaskFileContent()
        {
            String[] contentOfTaskFile = cFileOperations.TextFileReader(cManufacturerConstants.SOFTWARE_DATAUPLOADER_STARTUP_FILE_LOCATION);
            
            moTaskManager = new cTaskManager(contentOfTaskFile);
         
        }


    }
}
