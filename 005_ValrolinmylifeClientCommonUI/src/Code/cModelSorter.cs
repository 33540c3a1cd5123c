/*
 * Orders models with an IComparer and wraps each one in a cPositionModel that reports whether it
 * is first, last, the only item or in between, for WPF binding. cModelSorter keeps a SortedList
 * keyed by model. Models the comparer rates equal share one key and sit in that key's list in
 * insertion order. Each position model holds a reference to that same SortedList, so its Position
 * is worked out again on every read. Add raises Position changes on the affected ends and then a
 * Reset CollectionChanged, and enumeration flattens the lists in key order.
 */
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Valrolin.mylife.Client.CommonUI.Code
{
	public class cPositionModel<T_Model> : INotifyPropertyChanged
	{
		public T_Model Model { get; }
		private SortedList<T_Model, List<cPositionModel<T_Model>>> moData;

		#region PropertyChanged

		public cPositionModel(SortedList<T_Model, List<cPositionModel<T_Model>>> poData, T_Model poEntry)
		{
			// The list is shared, not copied, so Position reflects later additions to this sorter.
			moData = poData;
			Model = poEntry;

			OnPropertyChanged("Model");
		}

		public event PropertyChangedEventHandler PropertyChanged;

		internal void OnPropertyChanged(string ptProperty)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(ptProperty));
			}
		}

		#endregion

		#region Properties 

		private ePosition GetPosition()
		{
			// An empty list gives DoesNotExist.
			if (!moData.Any())
			{
				return ePosition.DoesNotExist;
			}
			// Ends are compared by reference. The first entry of the first key is first, and the
			// last entry of the last key is last. For models A, B, C: A is First, C is Last, B is
			// InBetween, and a lone item is Single.
			var ltModelFirst = moData.First().Value.First().Model;
			var ltModelLast = moData.Last().Value.Last().Model;

			if ((object)ltModelFirst == (object)Model && (object)ltModelLast == (object)Model)
			{
				return ePosition.Single;
			}
			if ((object)ltModelFirst == (object)Model)
			{
				return ePosition.First;
			}
			if ((object)ltModelLast == (object)Model)
			{
				return ePosition.Last;
			}
			return ePosition.InBetween;
		}

		public ePosition Position => GetPosition();

		#region Actual Height

		private double mdActualHeight;

        public double ActualHeight
        {
            get
            {
                // FindResource throws if the resource is missing. A stored height below the
                // default is raised to it and kept; for example, with a default of 30, setting 20
                // reads back 30.
                var mdDefaultHeight = (double) Application.Current.FindResource("DefaultElementHeight");
                if (mdActualHeight < mdDefaultHeight)
                {
                    mdActualHeight = mdDefaultHeight;
                }
                return mdActualHeight;
            }
            set
            {
                mdActualHeight = value;
                OnPropertyChanged("ActualHeight");
            }
        }

		#endregion

		#endregion
	}

	public class cModelSorter<T_Model> : INotifyCollectionChanged, IEnumerable<cPositionModel<T_Model>>
	{
		#region Private Classes

		private class DefaultEqualityComparer : IEqualityComparer<T_Model>
		{
			#region Implementation of IEqualityComparer<in T_Model>

			/// <summary>
			/// Compares by reference only, whatever Equals the model type defines.
			/// </summary>
			public bool Equals(T_Model poModel1, T_Model poModel2)
			{
				return (object)poModel1 == (object)poModel2;
			}

			public int GetHashCode(T_Model poModel)
			{
				return poModel.GetHashCode();
			}

			#endregion
		}

		#endregion

		#region Private Members

		/// <summary>
		/// Keys are ordered and matched by the sort comparer, not by the equality comparer.
		/// </summary>
		public SortedList<T_Model, List<cPositionModel<T_Model>>> moSortedListList;

		private IEqualityComparer<T_Model> moEqualityComparer;

		#endregion


		#region      Constructors .. 

		public cModelSorter(IEnumerable<T_Model> poData, IComparer<T_Model> poSortComparer, IEqualityComparer<T_Model> poEqualityComparer  )
		{
			// The position models built here refer to loSortList, which then becomes
			// moSortedListList, so they stay tied to this instance.
			var loSortList = new SortedList<T_Model, List<cPositionModel<T_Model>>>(poSortComparer);

			foreach (T_Model ltEntry in poData)
			{
				AddInternal(ltEntry, loSortList);
			}
			moEqualityComparer = poEqualityComparer;
			moSortedListList = loSortList;

		}

		public cModelSorter(IEnumerable<T_Model> poData, IComparer<T_Model> poSortComparer)
			: this(poData, poSortComparer, new DefaultEqualityComparer())
		{
		}
			
		#endregion
		#region Implementation of INotifyCollectionChanged

		public event NotifyCollectionChangedEventHandler CollectionChanged;

		private void OnCollectionChangedAdd(object poItem)
		{
			// A Reset is raised whatever the item, so bound views rebuild in full instead of
			// inserting at an index.
			CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset ));
		}
		private void OnCollectionChangedRemove(cPositionModel<T_Model> poOldItem, int piIndex)
		{
			CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, poOldItem, piIndex));
		}

		private void OnCollectionChangedRemove(cPositionModel<T_Model> poOldItem)
		{
			CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, poOldItem));
		}

		#endregion

		/// <summary>
		/// Every entry is re-added to a list sorted by the new comparer. This creates new position
		/// models that point at the new list, and a Reset CollectionChanged is raised.
		/// </summary>
		public void SetSortComparer(IComparer<T_Model> poSortComparer)
		{
			// The loop reads the old list while filling the new one. Old position models are
			// dropped, and fresh ones refer to the new list.
			var loSortList = new SortedList<T_Model, List<cPositionModel<T_Model>>>(poSortComparer);

			foreach (var loPositionModel in this)
			{
				AddInternal(loPositionModel.Model, loSortList);
			}
			moSortedListList = loSortList;
			CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}


		private cPositionModel<T_Model> AddInternal(T_Model poModel, SortedList<T_Model, List<cPositionModel<T_Model>>> poSortedListList)
		{
			List<cPositionModel<T_Model>> loList;
			// TryGetValue uses the sort comparer, so a model that compares as 0 to an existing key
			// joins that key's list.
			if (!poSortedListList.TryGetValue(poModel, out loList))
			{
				loList = new List<cPositionModel<T_Model>>();
				poSortedListList.Add(poModel, loList);
			}
			var loPositionModel = new cPositionModel<T_Model>(poSortedListList, poModel);
			loList.Add(loPositionModel);
			return loPositionModel;
		}

		#region Get First And Last ...


		private cPositionModel<T_Model> First()
		{
			// Throws on an empty list; Add calls these only after checking Any or after adding an
			// item.
			return moSortedListList.First().Value.First();
		}
		private cPositionModel<T_Model> Last()
		{
			return moSortedListList.Last().Value.Last();
		}

		#endregion

		public void Add(T_Model poModel)
		{
			cPositionModel<T_Model> loFirst = null;
			cPositionModel<T_Model> loLast = null;
			cPositionModel<T_Model> loPositionModel = null;
			// The ends are captured before adding so they can be compared afterwards. For example,
			// with [1, 5], adding 0 makes 0 first, so both 1 and 0 get a Position change.
			if (moSortedListList.Any())
			{
				loFirst = First();
				loLast = Last();
			}
			loPositionModel = AddInternal(poModel, moSortedListList);

			var loNewFirst = First();
			var loNewLast = Last();

			if (!ReferenceEquals(loFirst, loNewFirst))
			{
				loFirst?.OnPropertyChanged("Position");
				loNewFirst.OnPropertyChanged("Position");
			}
			if (!ReferenceEquals(loLast, loNewLast))
			{
				loLast?.OnPropertyChanged("Position");
				loNewLast.OnPropertyChanged("Position");
			}

			// These notifications fire for every old and new end, whether or not it changed.
			loNewFirst?.OnPropertyChanged("Position");
			loFirst?.OnPropertyChanged("Position");
			loNewLast?.OnPropertyChanged("Position");
			loLast?.OnPropertyChanged("Position");

			OnCollectionChangedAdd(loPositionModel);
		}


		private List<cPositionModel<T_Model>> GetAsList()
		{
			return this.ToList();
		}

		#region Implementation of IEnumerable

		public IEnumerator<cPositionModel<T_Model>> GetEnumerator()
		{
			// Keys come in comparer order and each key's list in insertion order. For example,
			// with A(3), B(1), C(3) added in that order, the result is B, A, C.
			return moSortedListList.Values.SelectMany(loEntry =>loEntry, (loEntry, loInternalEntry)=> loInternalEntry).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion
	}



}
