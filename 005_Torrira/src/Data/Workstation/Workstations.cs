/*
 * Builds a WorkstationsListForGrid dataset with one row per item that GetDataListFromItemID
 * returns under the given group. ID, Name and Status come from the list row, and ComputerName,
 * StationNo and ProntoId come from the workstation fetched by that ID. Exceptions are rethrown to
 * the caller.
 */
using System;
using DirectoryServer;
using Torrira.Business.Workstation.DataSets;
using Torrira.Common.Collections;

namespace Torrira.Data.Workstation
{
	class WorkstationsGroupList    
	{

	}

	[Serializable]
	public class WorkstationsList
	{     
		public static WorkstationsListForGrid GetWorkstationListDataSet(DirectoryServerClient _directoryServerClient,uint _underGroupID)
		{     
			WorkstationsListForGrid dsList = new WorkstationsListForGrid();
			IVoxDataList Workstations = null;
			try
			{      
				Workstations = _directoryServerClient.GetDataListFromItemID(_underGroupID,7u,0,false);       
				if (Workstations != null)
				{          
					string Name;
					string ComputerName;
		   
					int iStatus;
					int iStationNo;
					int iProntoGroupID;

					uint id;
					for (int i = 0; i < Workstations.RowCount(); i++)
					{        
						id = Workstations.GetRowUIntValue(i,"ID");
						Name = Workstations.GetRowStringValue(i,"Name");

						iStatus = Workstations.GetRowIntValue(i,"Status");

                        IVxWorkStation workStation = _directoryServerClient.GetWorkStation(id);
                        ComputerName = workStation.ComputerName;
                        iStationNo = workStation.StationNo;
                        iProntoGroupID = workStation.ProntoId;

						// The argument order here differs from the order the values are read in,
						// so any reordering must still match AddWorkstationsRow's parameters.
						dsList.Workstations.AddWorkstationsRow(id,iStatus,Name,iProntoGroupID,ComputerName,iStationNo);
					}
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return dsList;        
		}
	}
}
