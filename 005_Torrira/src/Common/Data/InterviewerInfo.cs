/*
 * Holds one interviewer record: number, initial and name. Every setter flags the object as updated
 * before storing the value, even when the value is unchanged. The Insert, Update and Delete
 * overrides forward these fields to InterviewerInfoDB inside the caller's transaction.
 */
using System;
using System.Data;
using Torrira.Common.DataLayer;

namespace Torrira.Common.Data
{
    [Serializable]
    public class InterviewerInfo : DataObject
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public InterviewerInfo()
        { }

        private int _number;
        public int Number
        {
            get
            {
                return _number;
            }
            set
            {
                MarkUpdated();
                _number = value;
            }
        }

        private string _initial;
        public string Initial
        {
            get
            {
                return _initial;
            }
            set
            {
                MarkUpdated();
                _initial = value;
            }
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                MarkUpdated();
                _name = value;
            }
        }

        //-----------------------------------------------------
        // DataObject members
        //-----------------------------------------------------

        public override void Delete(IDbTransaction transaction)
        {
            InterviewerInfoDB.Delete(transaction, PrimaryKey);
        }

        public override void Insert(IDbTransaction transaction)
        {
            // Replaces the key with one built from Number, and Update and Delete then use that key
            // to find the row.
            PrimaryKey = InterviewerInfoDB.Insert(transaction, Number, Initial, Name);
        }

        public override void Update(IDbTransaction transaction)
        {
            // The row is found through PrimaryKey, so a changed Number is not stored by Update;
            // only Initial and Name are written.
            InterviewerInfoDB.Update(transaction, 
                                   PrimaryKey,
                                   Number ,
                                   Initial , 
                                   Name);
        }
    }
}
