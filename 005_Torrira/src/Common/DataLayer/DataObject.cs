/*
 * Defines the base for persistable rows by tracking a change state that Save turns into one call
 * of the Insert, Update or Delete override. A new object starts as Inserted, and assigning
 * PrimaryKey marks it Unchanged, as for a loaded row. The Mark methods move between states only
 * along fixed transitions, and MarkUpdated also walks up the Parent chain.
 */
using System;
using System.Data;

namespace Torrira.Common.DataLayer
{
    [Serializable]
    public abstract class DataObject : IPersistable
    {
        #region Members

        private DataObject _dataObject;
        private DataState _state;
        private DataPrimaryKey _key;

        #endregion

        #region Constructors

        public DataObject(DataPrimaryKey key)
        {
            _key = key;
        }

        public DataObject()
        {
            _state = DataState.Inserted;
        }
        #endregion

        #region Abstract Classes

        public abstract void Update(IDbTransaction transaction);
        public abstract void Delete(IDbTransaction transaction);
        public abstract void Insert(IDbTransaction transaction);
        #endregion

        #region Properties

        public DataObject Parent
        {
            get { return _dataObject; }
            set { _dataObject = value; }
        }

        public DataState State
        {
            get { return _state; }
        }

        public DataPrimaryKey PrimaryKey
        {
            get { return _key; }
            set
            {
                _state = DataState.Unchanged;
                _key = value;
            }
        }
        #endregion

        #region Methods


        public void Save(IDbTransaction transaction)
        {
            // An Unchanged object, or one in any other state not listed here, is skipped.
            switch (_state)
            {
                case DataState.Modified:
                    Update(transaction);
                    break;
                case DataState.Inserted:
                    Insert(transaction);
                    break;
                case DataState.Deleted:
                    Delete(transaction);
                    break;
            }
        }


        public void MarkDeleted()
        {
            // Deleting an object that was never saved returns it to Unchanged, so Save skips it
            // instead of issuing a Delete.
            _state = _state != DataState.Inserted ? DataState.Deleted : DataState.Unchanged;
        }

        public void MarkInserted()
        {
            _state = _state == DataState.Unchanged ? DataState.Inserted : _state;
        }

        public void MarkUpdated()
        {
            // Only an Unchanged object becomes Modified, so Inserted and Deleted objects keep
            // their state; the parent is marked even when this object's own state does not change.
            _state = _state == DataState.Unchanged ? DataState.Modified : _state;
            if (Parent != null)
                Parent.MarkUpdated();
        }

        public void MarkUnchanged()
        {
            _state = _state == DataState.Modified ? DataState.Unchanged : _state;
        }

        public void MarkUnDeleted()
        {
            _state = _state == DataState.Deleted ? DataState.Modified : _state;
        }
        #endregion

    }
}
