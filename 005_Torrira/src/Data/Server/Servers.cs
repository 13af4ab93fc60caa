/*
 * Builds a ServersListForGrid dataset with one row per item that GetDataListFromItemID returns
 * under the given group. Each row's ID fetches its VxServer, whose computer name becomes an
 * HTML-encoded cell, wrapped in a link when the server has kind 10011u. Exceptions are rethrown to
 * the caller.
 */
using System;
using System.Net;
using DirectoryServer;
using Torrira.Business.Servers.DataSets;
using Torrira.Common.Collections;

namespace Torrira.Data.Server
{
	class ServersGroupList
	{ 
	}

	[Serializable]
	public class ServersList
	{

		public static ServersListForGrid GetServerListDataSet(DirectoryServerClient _directoryServerClient,uint _underGroupID)
		{              
			ServersListForGrid dsList = new ServersListForGrid();

			IVoxDataList Servers = null;
			try
			{               
				Servers = _directoryServerClient.GetDataListFromItemID(_underGroupID,7u,0,false);

				if (Servers != null)
				{
					string Name;
					string DNSIP;
					string DNSIPPages = "";
					uint id;
					for (int i = 0; i < Servers.RowCount(); i++)
					{

						id = Servers.GetRowUIntValue(i,"ID");
						Name = Servers.GetRowStringValue(i,"Name");
						VxServer vxser = (VxServer)_directoryServerClient.GetServerById(id);
						 
						// Encoding keeps the computer name literal when the cell is rendered as
						// HTML.
						DNSIPPages = WebUtility.HtmlEncode(vxser.GetPagePropertyValue
							(vxser.GetKind(0),
							"System.ComputerName",
							""));
                        if (vxser.HasKind(10011u))
                        {
                            string domain = vxser.GetPagePropertyValue(10011u, "Domain", "");
                            // The link points at intweb.dll under the server's Domain value and
                            // carries the current session GUID. The whole URL is HTML-encoded so
                            // that quotes stay inside the href attribute.
                            domain += "/intweb.dll?imode=1&iaction=11&SessionGUID=" + vxser.GetDirectoryServerClient().GetSessionGuid();
                            DNSIPPages = "<a target=\"_blank\" href=\"" + WebUtility.HtmlEncode(domain) + "\">" + DNSIPPages + "</a>";
                        }
						DNSIP = DNSIPPages;

						dsList.Servers.AddServersRow(id,Name,DNSIP);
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
