/*
 * Keeps the most recent distinct items up to a fixed count, oldest first. Enqueueing an item
 * already present moves it to the back. Once the count is exceeded, the oldest items are dropped
 * from the front. Remove rebuilds the queue without the item.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Valrolin.mylife.Client.Services
{
   public class cFixedSizeQueue<T>
   {
      private ConcurrentQueue<T> moQueue = new ConcurrentQueue<T>();
      private uint miSize;
      private object moLock = new object();

      public cFixedSizeQueue(uint piSize)
      {
         miSize = piSize;
      }

      public void Enqueue(T poObj)
      {
         if (moQueue.Any())
         {
            var loLastIndexObj = moQueue.Last();
            if (EqualityComparer<T>.Default.Equals(loLastIndexObj, poObj))
            {
               // Re-adding the newest item changes nothing, so the rebuild in Remove is skipped.
               return;
            }
            Remove(poObj);

            lock (moLock)
            {
               moQueue.Enqueue(poObj);
               while (moQueue.Count > miSize && moQueue.TryDequeue(out T loResult)) ;
            }
         }
         else
         {
            lock (moLock)
            {
               moQueue.Enqueue(poObj);
            }
         }
      }

      public void Remove(T poObj)
      {
         lock (moLock)
         {
            if (moQueue.Contains(poObj))
            {
               moQueue = new ConcurrentQueue<T>(moQueue.Where((loPredicate) => !loPredicate.Equals(poObj)));
            }
         }
      }

      public List<T> ToList()
      {
         lock (moLock)
         {
            // Returns a copy, so the caller's list is unaffected by later changes.
            return new List<T>(moQueue.ToArray());
         }
      }
   }
}
