/*
 * Holds one saved filter row (a project ID, a filter ID, a title and an XML payload) as a
 * DataObject, and provides a collection type that fills itself with such rows through FilterInfoDB
 * queries. Each property setter calls MarkUpdated before it stores the value. Insert, Update and
 * Delete pass the fields and PrimaryKey to FilterInfoDB inside the caller's transaction.
 */
using System;
using System.Data;

using Torrira.Common.DataAccessLayer;
using Torrira.Common.DataLayer;

namespace Torrira.Common.Data
{
	[Serializable]
	/// <summary>
	/// Summary description for FilterInfo.
	/// </summary>
	public class FilterInfo : Torrira.Common.DataLayer.DataObject
	{
		#region ALL CLASS VARIABLES DECLARATION
		private int _filterID;
		private int _projectID;
		private string _filterTitle;
		private string _dataXML;
		#endregion

		public FilterInfo()
		{
		}
		#region ALL PROPERTIES
		public int FilterID 
		{
			get { return _filterID; }
			set 
			{ 
				// MarkUpdated runs on every assignment, even when the new value equals the old
				// one.
				MarkUpdated();
				_filterID = value;
			}
		}

		public int ProjectID 
		{
			get { return _projectID; }
			set 
			{ 
				MarkUpdated();
				_projectID = value;
			}
		}
		public string FilterTitle
		{
			get{ return _filterTitle; }
			set 
			{ 
				MarkUpdated();
				_filterTitle = value; 
			}
		}
		public string DataXML
		{
			get{ return _dataXML; }
			set 
			{ 
				MarkUpdated();
				_dataXML = value; 
			}
		}
       #endregion

		public override void Delete(IDbTransaction transaction)
		{
			FilterInfoDB.Delete(transaction, PrimaryKey);
		}

		public override void Insert(IDbTransaction transaction)
		{
			// The key returned by FilterInfoDB is kept in PrimaryKey, so later Update and Delete
			// calls on this object address the new row; FilterID is sent as an ordinary column,
			// not as the key.
			PrimaryKey = FilterInfoDB.Insert(transaction, ProjectID, FilterID, FilterTitle, DataXML);
		}

		public override void Update(IDbTransaction transaction)
		{
			FilterInfoDB.Update(transaction, PrimaryKey, ProjectID, FilterID, FilterTitle, DataXML);
		}
	}
}

namespace Torrira.Common.Data
{
	[Serializable]
	/// <summary>
	/// Summary description for FilterInfos.
	/// </summary>
	public class FilterInfos : DataCollection
    {
		public FilterInfos() 
        {
			// Sets FilterInfo as the item type that the base collection holds.
			ObjectType = typeof(FilterInfo);
        } 
   
		public void GetAll() 
		{
			FilterInfoDB.GetAll(this);
		}
		
        public void GetByProjectIDAndName(int projectID, string filterTitle)
        {
            FilterInfoDB.GetByProjectIDAndName(this, projectID, filterTitle);
        }

        public void GetByFilterID(int filterID)
        {
            FilterInfoDB.GetByFilterID(this, filterID);
        }

        public void GetByFiltersID(string filterIDList)
        {
            // The ID list is passed on as one string, and its format is decided by FilterInfoDB.
            FilterInfoDB.GetByFiltersID(this, filterIDList);
        }

        public void GetByProjectID(int projectID,bool addBlank=false)
        {
            // addBlank defaults to false and is forwarded unchanged.
            FilterInfoDB.GetByProjectID(this, projectID, addBlank);
        }
	}
}
