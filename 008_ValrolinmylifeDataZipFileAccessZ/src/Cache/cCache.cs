/*
 * Tracks pending read and write tasks so callers can block until background work ends. Subclasses
 * register tasks through AddReadTask or AddWriteTask, and each task removes itself from its list
 * once it completes. WaitForAllTasks waits for reads and then writes, while Flush waits only for
 * writes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Cache
{
  public class cCache
  {
    private List<Task> moReadTasks;
    private List<Task> moWriteTasks;

    public cCache()
    {
      moReadTasks = new List<Task>();
      moWriteTasks = new List<Task>();
    }

    private void WaitForAllTasks(IEnumerable<Task> poTasks)
    {
      Task[] laTasks;
      // Copying the list under its lock lets finishing tasks remove themselves while WaitAll runs.
      // Null and canceled tasks are skipped.
      lock (poTasks)
        laTasks = new List<Task>(poTasks).Where(loTask => loTask != null && !loTask.IsCanceled).ToArray();
      Task.WaitAll(laTasks);
    }

    private void AddTask(List<Task> poTasks, Task poTask)
    {
      lock (poTasks)
        poTasks.Add(poTask);
      // A finished task removes itself from its list; access is locked on the list.
      poTask.ContinueWith(t => { lock (poTasks) poTasks.Remove(poTask); });
    }

    protected void AddReadTask(Task poTask)
    {
      AddTask(moReadTasks, poTask);
    }

    protected void AddWriteTask(Task poTask)
    {
      AddTask(moWriteTasks, poTask);
    }

    public void WaitForAllTasks()
    {
      WaitForAllTasks(moReadTasks);
      WaitForAllTasks(moWriteTasks);
    }

    public void Flush()
    {
      WaitForAllTasks(moWriteTasks);
    }
  }
}
