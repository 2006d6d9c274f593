/*
 * An observable collection that reports its changes to a parent and keeps its items pointing back
 * at it. After each change, OnCollectionChanged notifies the parent if it implements
 * IExNotifyPropertyChanged. On add, replace or reset it then sets every IChild item's Parent to
 * this collection. NoError turns false once any item reports an error, while the IDataErrorInfo
 * members report nothing of their own. SaveState and RestoreState turn the items into a list of
 * SavedStateItem and back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.Serialization;
using landetro.NSM.Interfaces;

namespace landetro.NSM.Misc
{
	/// <summary>
	/// This class will behave like ObservableCollection but will add the 
	/// NoError implementation.
	/// </summary>
	/// <typeparam name="T">type that is holded up in the collection </typeparam>
	[Serializable()]
	[CollectionDataContract()]
	public class NSMObservableCollection<T> : ObservableCollection<T>,
		INSMCollection, IChild
		, IExDataErrorInfo, IParent, IPersistentState
	{
		/// <summary>
		/// Binary serialization skips this, so a deserialized collection has no parent until one is
		/// assigned.
		/// </summary>
		[NonSerialized]
		object _parent = null;
		public NSMObservableCollection()
			: base()
		{
		}
		public NSMObservableCollection(IEnumerable<T> collection)
			: base(collection)
		{
		}

		public NSMObservableCollection(List<T> list)
			: base(list)
		{
		}

		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			base.OnCollectionChanged(e);
			IExNotifyPropertyChanged parent = this.As<IChild>().Parent as IExNotifyPropertyChanged;
			if (parent != null)
				parent.ChildPropertyChanged(this, "CollectionChanged");
			DoReparent(e);
		}


		/// <summary>
		/// Remove and Move need no reparenting: removed items keep their old Parent, and moved
		/// items already point here.
		/// </summary>
		private void DoReparent(NotifyCollectionChangedEventArgs e)
		{
			bool bRequireReparent = e.Action == NotifyCollectionChangedAction.Add;
			bRequireReparent = bRequireReparent || e.Action == NotifyCollectionChangedAction.Replace;
			bRequireReparent = bRequireReparent || e.Action == NotifyCollectionChangedAction.Reset;
			if (!bRequireReparent)
				return;
			this.As<IParent>().Reparent();
			return;
		}

		void IParent.Reparent()
		{
			// This tests the declared item type, so with T as object, IChild items are not
			// reparented.
			if (!typeof(IChild).IsAssignableFrom(typeof(T)))
				return;
			foreach (T item in this)
			{
				IChild child = item as IChild;
				if (child == null)
					continue;
				child.Parent = this;
			}
		}
		virtual public bool NoError
		{
			get
			{
				//Make sure that we can talk about this class.
				if (!typeof(IExDataErrorInfo).IsAssignableFrom(typeof(T)))
					return true;
				// If one of them is not ok then return false
				foreach (T item in this)
				{
					IExDataErrorInfo itemToTest = item as IExDataErrorInfo;
					if (itemToTest == null)
						continue;
					if (itemToTest.NoError)
						continue;
					return false;
				}
				return true;
			}
		}

		string System.ComponentModel.IDataErrorInfo.Error
		{
			get { return string.Empty; }
		}

		string System.ComponentModel.IDataErrorInfo.this[string columnName]
		{
			get { return null; }
		}

		object IChild.Parent
		{
			get
			{
				return _parent;
			}
			set
			{
				_parent = value;
			}
		}

		object IPersistentState.SaveState()
		{
			List<SavedStateItem> results = new List<SavedStateItem>();
			foreach (T item in this)
			{
				results.Add(Ex.ToSavedItem(item));
			}
			return results;
		}

		void IPersistentState.RestoreState(object oldState)
		{
			// Clearing comes before the null check, so a null state leaves the collection empty.
			this.ClearItems();
			if (oldState == null)
				return;
			List<SavedStateItem> oldStates = oldState.As<List<SavedStateItem>>();
			foreach (SavedStateItem item in oldStates)
			{
				this.Add((T)Ex.FromSavedItem(item));
			}

		}
	}
}
