/*
 * Runs tasks one after another per option instance while different instances run concurrently. The
 * first task for an id starts at once; later ones wait in that id's list. Each task's continuation
 * removes the head, then starts the next task or drops the empty list. Every task must be given
 * unstarted, since this class calls Start.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SyriNex.BusinessLogic.DataFlow
{
  public class OptionInstanceTasksQueue
  {
    public void EnqueueTask(int optionInstanceId, Task task)
    {
      lock (syncObj)
      {
        if (!oiTasksDictionary.ContainsKey(optionInstanceId))
        {
          // The continuation is attached before Start, so even a task that finishes at once still
          // advances the list.
          WrapTask(task, optionInstanceId);

          oiTasksDictionary.Add(optionInstanceId, new List<Task>() { task });
          task.Start();
        }
        else
        {
          WrapTask(task, optionInstanceId);
          oiTasksDictionary[optionInstanceId].Add(task);
        }
      }
    }

    private void WrapTask(Task task, int optionInstanceId)
    {
      // Remove recently finished task and start following one
      task.ContinueWith(x =>
        {
          lock (syncObj)
          {
            // The finished task is always at index 0, because only the head of a list is ever
            // running.
            oiTasksDictionary[optionInstanceId].RemoveAt(0);
            if (oiTasksDictionary[optionInstanceId].Count == 0)
            {
              oiTasksDictionary.Remove(optionInstanceId);
            }
            else
            {
              // Runs inside the lock; ExecuteSynchronously keeps the hand-off on the completing
              // task's thread.
              oiTasksDictionary[optionInstanceId][0].Start();
            }
          }
        },TaskContinuationOptions.ExecuteSynchronously);
    }
    private readonly IDictionary<int, IList<Task>> oiTasksDictionary = new Dictionary<int, IList<Task>>();
    private readonly object syncObj = new object();
  }
}
