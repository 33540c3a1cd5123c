using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Cache
{
  /// <summary>
  /// Tracks running read and write tasks so callers can wait for them; Flush waits only for writes.
  /// </summary>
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
      // The list is copied first because continuations remove tasks while we wait; canceled tasks
      // are skipped, since WaitAll would throw for them.
      Task.WaitAll(new List<Task>(poTasks).Where(loTask => loTask != null && !loTask.IsCanceled).ToArray());
    }

    private void AddTask(List<Task> poTasks, Task poTask)
    {
      poTasks.Add(poTask);
      // A finished task removes itself from its list; this List is not synchronised.
      poTask.ContinueWith(t => poTasks.Remove(poTask));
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
      // Reads are waited for before writes.
      WaitForAllTasks(moReadTasks);
      WaitForAllTasks(moWriteTasks);
    }

    public void Flush()
    {
      WaitForAllTasks(moWriteTasks);
    }
  }
}
