/*
 * Returns a project's import history as a new DataSet: one row per import with a non-empty file
 * name, its time converted to the user's zone, and an imported count of end minus start plus one,
 * so numbers 101 to 150 give 50.
 */
using System;

namespace Torrira.Data
{
    [Serializable]
    public class ImportationHistory : BaseBusinessClass
    {
        public ImportationHistory()
        {
        }
        public static System.Data.DataSet GetImportationHistory(int _projectId, int _userTimeZone)
        {
            return BaseBusinessClass.CreateProjectDbClient(_projectId).ExecuteQuery("select ihnumber,convert(varchar," + Torrira.Service.InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime("ihdatetime", true, _userTimeZone) + ",120) as ihdatetime,ihfilename,ihstartquest,ihendquest,ihendnumber-ihstartnumber+1 as importedcount from importhistory where isnull(ihfilename,'') != ''");
        }
    }
}
