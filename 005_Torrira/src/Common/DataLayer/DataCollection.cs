/*
 * Provides a list of DataObject items that accepts only one exact runtime type, the one set in
 * ObjectType, and can save all of them in a transaction. Add links each item to the collection's
 * Parent, so a change in an item also marks the parent object as modified. Items can be found by a
 * property's string value, sorted on any property through the reflection-based GenericSort
 * comparer, and enumerated as DataObject through a typed enumerator.
 */
using System;
using System.Collections;
using System.Data;
using System.Reflection;

using Torrira.Service;

namespace Torrira.Common.DataLayer
{
	
	[Serializable]
	public class DataCollection : System.Collections.CollectionBase, IPersistable
	{

		#region Members

		private System.Type _objectType;
		private DataObject _dataObject;

		#endregion

		#region Properties

		public System.Type ObjectType
		{
			get { return _objectType; }
			set { _objectType = value; }
		}

		public DataObject Parent
		{
			get { return _dataObject; }
			set { _dataObject = value; }
		}

		#endregion

		#region Constructors

		public DataCollection()
		{
		}

		public DataCollection(DataCollection iteValue)
		{
			// ObjectType is copied before AddRange runs so that the type check in Add passes.
			_objectType = iteValue.ObjectType;
			this.AddRange(iteValue);
		}

		public DataCollection(DataObject[] iteValue)
		{
			// An empty array leaves ObjectType null, and Add then throws for every item until
			// ObjectType is set.
			if (iteValue.Length > 0)
				_objectType = iteValue[0].GetType();
			this.AddRange(iteValue);
		}

		/// <summary>
		/// Each item decides from its own state whether to insert, update, delete or do nothing.
		/// </summary>
		public void Save(IDbTransaction transaction)
		{
			foreach (DataObject obj in this)
			{
				obj.Save(transaction);
			}
		}
		#endregion

		#region Methods

		public DataObject this[int intIndex]
		{

			get { return (DataObject)List[intIndex]; }
			set { List[intIndex] = value; }
		}

		public void sort(string SortMethod, string SortOrder)
		{
			GenericSort qSort = new GenericSort(SortMethod, SortOrder);
			this.InnerList.Sort(qSort);
		}
		public int Add(DataObject iteValue)
		{
			// This is an exact type match, so an instance of a subclass of ObjectType is rejected.
			if (iteValue.GetType() == _objectType)
			{
				// Parent is passed down so that MarkUpdated on the item also marks the owning
				// object; Insert below does not set Parent.
				iteValue.Parent = Parent;
				return List.Add(iteValue);
			}
			else
			{
				throw new System.Exception("Invalid Object Type");
			}
		}

		public void AddRange(DataObject[] iteValue)
		{
			for (int i = 0; i < iteValue.Length; i++)
			{
				Add(iteValue[i]);
			}
		}

		public void AddRange(DataCollection iteValue)
		{
			for (int i = 0; i < iteValue.Count; i++)
			{
				Add(iteValue[i]);
			}
		}

		/// <summary>
		/// Compares the named property's ToString with valueToLocate and returns the first matching
		/// index. It returns -1 when nothing matches, and also when the property is missing or a
		/// value is null, because any exception is caught.
		/// </summary>
		public int Locate(string fieldName,string valueToLocate)
		{
			int intCtr = -1;
			try
			{
				foreach (DataObject obj in this)
				{
					intCtr++;
					if (obj.GetType().GetProperty(fieldName).GetValue(obj, null).ToString() == valueToLocate)
						return intCtr;
				}
				return -1;
			}
			catch
			{
				return -1;
			}
		}

		public bool Contains(DataObject iteValue)
		{
			return List.Contains(iteValue);
		}

		public void CopyTo(DataObject[] iteArray, int intIndex)
		{
			List.CopyTo(iteArray, intIndex);
		}

		public int IndexOf(DataObject iteValue)
		{
			return List.IndexOf(iteValue);
		}

		public void Insert(int intIndex, DataObject iteValue)
		{

			if (iteValue.GetType() == _objectType)
			{
				List.Insert(intIndex, iteValue);
			}
			else
			{
				throw new System.Exception("Invalid Object Type");
			}

		}

		/// <summary>
		/// Hides CollectionBase.GetEnumerator so that foreach yields DataObject items; calls made
		/// through IEnumerable still reach the base enumerator.
		/// </summary>
		public new DataObjectEnumerator GetEnumerator()
		{
			return new DataObjectEnumerator(this);
		}

		public void Remove(DataObject iteValue)
		{
			if (iteValue.GetType() == _objectType)
			{
				List.Remove(iteValue);
			}
			else
			{
				throw new System.Exception("Invalid Object Type");
			}
		}

		public class DataObjectEnumerator : System.Collections.IEnumerator
		{

			private System.Collections.IEnumerator iEnBase;

			private System.Collections.IEnumerable iEnLocal;

			public DataObjectEnumerator(DataCollection iteMappings)
			{
				this.iEnLocal = iteMappings;
				// iEnLocal is typed as IEnumerable, so this call reaches CollectionBase's
				// enumerator rather than the hiding method above, which avoids recursion.
				this.iEnBase = iEnLocal.GetEnumerator();
			}

			public DataObject Current
			{
				get
				{
					return (DataObject)iEnBase.Current;
				}
			}

			object System.Collections.IEnumerator.Current
			{
				get
				{
					return iEnBase.Current;
				}
			}

			public bool MoveNext()
			{
				return iEnBase.MoveNext();
			}

			bool System.Collections.IEnumerator.MoveNext()
			{
				return iEnBase.MoveNext();
			}

			public void Reset()
			{
				iEnBase.Reset();
			}

			void System.Collections.IEnumerator.Reset()
			{
				iEnBase.Reset();
			}
		}

		#endregion

	}

	/// <summary>
	/// Summary description for GenericSort
	/// </summary>
	[Serializable]
	public class GenericSort : IComparer
	{
	    private string _sortMethodName;
		private string _sortOrder;

		public GenericSort(string sortMethodName,string sortOrder)
		{
			_sortMethodName = sortMethodName;
			_sortOrder = sortOrder;
		}

		/// <summary>
		/// Reads the named property from both objects; the values must implement IComparable, and
		/// the first must not be null. "ASC" in any letter case sorts ascending. Any other order,
		/// null included, swaps the arguments so the sort is descending.
		/// </summary>
		public int Compare(object x, object y)
		{
	        IComparable c1 = (IComparable) x.GetType().GetProperty(_sortMethodName).GetValue(x, null);
	        IComparable c2 = (IComparable)y.GetType().GetProperty(_sortMethodName).GetValue(y, null);
	        if (_sortOrder != null && _sortOrder.ToUpper().Equals("ASC"))
				return c1.CompareTo(c2);
			else
				return c2.CompareTo(c1);
		}
	}
}
