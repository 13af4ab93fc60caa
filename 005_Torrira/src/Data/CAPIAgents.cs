/*
 * Exposes a project's agents as an editable DataSet and writes agenda edits back to
 * directory-server users. GetProjectAgents builds an "Agents" table, fills it per user and accepts
 * its changes. UpdateProjectAgents later saves only the rows the caller edited in between, and
 * only their MaxAgendaAppointments and AgendaNote.
 */
using System;
using System.Data;
using DirectoryServer;
using Torrira.Common.Collections;
using Torrira.Service;

namespace Torrira.Data
{
    [Serializable()]
    public class CAPIAgents : BaseBusinessClass
    {
        public static DataSet GetProjectAgents(int _projectId)
        {
            return GetProjectAgents(_projectId, DirectoryServerService.Instance.GetSystemDirectoryServer(uint.MaxValue));
        }

        public static DataSet GetProjectAgents(int _projectId, DirectoryServerClient _dirSrvClient)
        {
            DataSet _result = new DataSet();
            VoxDataList _agents = (VoxDataList)_dirSrvClient.GetAgents((uint)_projectId);

            // Copy() gives a detached table, so adding the two agenda columns leaves the table
            // behind the GetAgents list unchanged.
            _result.Tables.Add(_agents.Table.Copy());
            _result.Tables[0].TableName = "Agents";
            _result.Tables[0].Columns.Add("MaxAgendaAppointments", typeof(int));
            _result.Tables[0].Columns.Add("AgendaNote", typeof(string));

            //Fill the table
            foreach (DataRow _row in _result.Tables[0].Rows)
            {
                VxUser _user = (VxUser)_dirSrvClient.GetUser((uint)_row["ID"]);
                if (_user != null)
                {
                    // A blank full name keeps the Name that came from the agent list; rows with no
                    // matching user keep both new columns as DBNull.
                    if (_user.FullName.Trim().Length > 0)
                        _row["Name"] = _user.FullName;
                    _row["MaxAgendaAppointments"] = _user.MaxAgendaAppointments;
                    _row["AgendaNote"] = _user.AgendaNote;
                }
            }
            // Resets row states, so only edits made after this call show up as Modified to
            // UpdateProjectAgents.
            _result.AcceptChanges();
            return _result;
        }

        public static void UpdateProjectAgents(DataSet _agentsDataSet)
        {
            DirectoryServerClient _dirSrvClient = DirectoryServerService.Instance.GetSystemDirectoryServer(uint.MaxValue);
            foreach (DataRow _row in _agentsDataSet.Tables["Agents"].Rows)
            {
                // Added and Deleted rows are ignored; of an edited row only the two agenda columns
                // are written back, so edits to Name are never saved.
                if (_row.RowState == DataRowState.Modified)
                {
                    UInt32 _interviewerId = (UInt32)_row["ID"];
                    VxUser _user = (VxUser)_dirSrvClient.GetUser(_interviewerId);
                    if (_user != null)
                    {
                        _user.MaxAgendaAppointments = Convert.ToInt32(_row["MaxAgendaAppointments"]);
                        _user.AgendaNote = _row["AgendaNote"].ToString();
                        _user.Save();
                    }
                }
            }
        }


        public CAPIAgents()
        { }

    }
}
