/*
 * Tracks a dirty state for each distinct value in a concurrent dictionary, with the values as
 * keys. Values enter as INIT through the constructor or Add, and Set moves them between states,
 * raising DirtyStateChanged only when the state really changes. Queries check one value or the
 * whole set, and enumeration yields the values.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Cache
{
    public class cDirtyValueContainer<T> : IEnumerable<T>
    {
        /// <summary>
        /// NOT_AVAILABLE is never stored by Add; Set uses it as the old state of a value it has not
        /// seen before.
        /// </summary>
        public enum eDirtyState
        {
            NOT_AVAILABLE,
            INIT,
            DIRTY,
            CLEAN
        }

        private ConcurrentDictionary<T, eDirtyState> moDataTable = new ConcurrentDictionary<T, eDirtyState>();

        public cDirtyValueContainer(IEnumerable<T> poValues)
        {
            foreach (var loValue in poValues)
            {
                this.Add(loValue);
            }
        }

        /// <summary>
        /// A value that is new, or already present and still INIT, ends as INIT. A value already
        /// moved to DIRTY or CLEAN makes the update delegate throw, so an existing state is never
        /// reset by Add.
        /// </summary>
        public void Add(T poValue)
        {
            moDataTable.AddOrUpdate(poValue, eDirtyState.INIT, (key, oldValue) =>
            {
                if (oldValue != eDirtyState.INIT)
                {
                    throw new ArgumentException(poValue + " already existing");
                }
                return eDirtyState.INIT;
            });
        }

        /// <summary>
        /// An unknown value returns false for every state, including NOT_AVAILABLE.
        /// </summary>
        public bool IsState(T poValue, eDirtyState peDirtyState)
        {
            eDirtyState loDirtyState;
            return moDataTable.TryGetValue(poValue, out loDirtyState) && loDirtyState == peDirtyState;
        }

        /// <summary>
        /// Set also adds a value that was never added; for example, Set(x, DIRTY) on an unknown x
        /// stores DIRTY and reports the change as NOT_AVAILABLE to DIRTY.
        /// </summary>
        public void Set(T poValue, eDirtyState peDirtyState)
        {
            eDirtyState loOldDirtyState;
            if (!moDataTable.TryGetValue(poValue, out loOldDirtyState))
            {
                loOldDirtyState = eDirtyState.NOT_AVAILABLE;
            }
            moDataTable[poValue] = peDirtyState;

            if (loOldDirtyState != peDirtyState && DirtyStateChanged != null)
            {
                DirtyStateChanged(this, new DirtyStateEventArgs<T>(poValue, loOldDirtyState, peDirtyState));
            }
        }

        public void SetDirty(T poDirtyValue)
        {
            Set(poDirtyValue, eDirtyState.DIRTY);
        }

        public void SetClean(T poCleanValue)
        {
            Set(poCleanValue, eDirtyState.CLEAN);
        }

        public bool IsAny(eDirtyState peDirtyState)
        {
            return moDataTable.Any(loItem => loItem.Value == peDirtyState);
        }

        /// <summary>
        /// On an empty container All returns true, so IsAll(CLEAN) is true before any value exists.
        /// </summary>
        public bool IsAll(eDirtyState peDirtyState)
        {
            return moDataTable.All(loKvp => loKvp.Value == peDirtyState);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return moDataTable.Keys.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return moDataTable.Keys.GetEnumerator();
        }

        public delegate void DirtyStateHandler(object poSender, DirtyStateEventArgs<T> poEventArgs);

        public class DirtyStateEventArgs<T1> : EventArgs
        {
            public eDirtyState OldState { get; private set; }

            public eDirtyState NewState { get; private set; }

            public T1 Key { get; private set; }

            public DirtyStateEventArgs(T1 poKey, eDirtyState peOldState, eDirtyState peNewState)
            {
                this.OldState = peOldState;
                this.NewState = peNewState;
                this.Key = poKey;
            }

        }
        public event DirtyStateHandler DirtyStateChanged;
    }
}
