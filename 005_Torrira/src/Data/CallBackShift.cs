/*
 * Loads, copies and saves a project's calling shifts from the Shift table, with one SELECT shared
 * between Fill and Update. CopyFrom marks the target's rows deleted and appends renumbered copies.
 * Update validates week days, stamps rows and writes through the same SELECT.
 */
using Torrira.Common.DataAccessLayer;
using System;
using System.Data;


namespace Torrira.Data
{
#pragma warning disable 1591

    [Serializable]
	public class CallBackShift : BaseBusinessClass
	{
		#region Fields

		private string _sql = "SELECT [ShiShift],[ShiWeekDay],[shiStarttime],[ShiEndTime],[projectId],[modifiedBy],[modified] FROM [Shift]";

		#endregion

		#region Methods

		public CallBackShift()
		{
		}

		/// <summary>
		/// Tables.Add(name) throws if the DataSet already holds a table with that name, so each
		/// DataSet can be filled only once per name.
		/// </summary>
		public void Fill(uint _projectID, DataSet _dataset, string _tablename, int _userTimeZone)
		{
			VxDbClient dbClient = CreateProjectDbClient((int)_projectID);
			dbClient.ExecuteQuery(_sql, _dataset.Tables.Add(_tablename), true);
		}
		/// <summary>
		/// Highest ShiShift among rows not marked deleted, or 0 when none are left.
		/// </summary>
		public static int GetIndex(DataTable _dataTable)
		{
			int index = 0;
			foreach (DataRow row in _dataTable.Rows)
			{
				if (row.RowState != DataRowState.Deleted && (int)row["ShiShift"] > index)
				{
					index = (int)row["ShiShift"];
				}
			}
			return index;
		}

		public void CopyFrom(uint _projectID, DataTable _dataTable, int _userTimezone)
		{
			DataSet ds = new DataSet();

			DataRow row = null;

			Fill(_projectID, ds, "CopyFrom", _userTimezone);
			int count = _dataTable.Rows.Count;
			// Deleting runs from the last row to the first because deleting a newly added row
			// removes it from the collection and shifts the later indexes. Rows marked deleted are
			// skipped by GetIndex, so the new numbers restart at 1.
			for (int i = count - 1; i >= 0; i--)
			{
				_dataTable.Rows[i].Delete();
			}

			foreach (DataRow _row in ds.Tables["CopyFrom"].Rows)
			{
				row = _dataTable.NewRow();
				row["ShiShift"] = GetIndex(_dataTable) + 1;
				row["ShiWeekDay"] = _row["ShiWeekDay"];
				row["shiStarttime"] = _row["shiStarttime"];
				row["ShiEndTime"] = _row["ShiEndTime"];
				_dataTable.Rows.Add(row);
			}
		}

		/// <summary>
		/// Validate returns null on success, unlike the rule validation, which returns an empty
		/// string, so this check tests for null.
		/// </summary>
		public int Update(uint _projectID, int _userID, DataSet _dataset, string _tablename, int _userTimeZone)
		{
			string errorMessage = Validate(_projectID, _userID, _dataset.Tables[_tablename]);

			if (errorMessage != null)
			{
				throw new Exception(errorMessage);
			}
			VxDbClient dbClient = CreateProjectDbClient((int)_projectID);
			VxDataTools.StampInsertedAndModifiedRows(_projectID, _userID, _dataset.Tables[_tablename]);
			return dbClient.UpdateFromSelectWithTable(_dataset, _tablename, _sql);
		}

		private string AddComma(string _value, string _msg)
		{
			if (_msg != "")
			{
				return " ,  " + _value;
			}
			return _value;
		}

		/// <summary>
		/// Stamps every live row and reports each one missing ShiWeekDay, using rowIndex, which
		/// counts only rows not marked deleted.
		/// </summary>
		private string Validate(uint _projectID, int _userID, DataTable _dataTable)
		{
			bool flag = true;
			string msg = "##Global_FieldRequired_InGrid## :";
			string msginLine = "";
			int rowIndex = 0;
			foreach (DataRow row in _dataTable.Rows)
			{
				msginLine = "";
				if (row.RowState != DataRowState.Deleted)
				{
					rowIndex++;
					#region Mandatory Fields
					// Mandatory Fields
					if (row["ShiWeekDay"] == DBNull.Value)
					{
						msginLine = msginLine + AddComma("##Global_WeekDay##", msginLine);
					}
					#endregion
				}
				if (row.RowState != DataRowState.Deleted)
				{
					VxDataTools.StampRow(_projectID, _userID, row);
				}
				#region Save
				if (msginLine != "")
				{
					msg = msg + Environment.NewLine + "- ##GridRow## #" + rowIndex + ", ##Field## [" + msginLine + "] ";
					flag = false;
				}
				#endregion
			}
			if (flag)
			{
				return null;
			}
			else
			{
				return msg;
			}
		}


		#endregion
	}
#pragma warning restore 1591

}
