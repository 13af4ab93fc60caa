/*
 * Answers permission questions for the current directory-server session by calling native
 * DirSrvCDLL functions with the client's SessionHandle and reading the unmanaged arrays they
 * return. It also queries the system directory server's primary SQL database for web-control
 * rules, object IDs and group state. The three rights readers walk DSC_PERM_STRUCT records in the
 * same way and free the native block in finally. SecureEnableControls combines the control rules
 * with GetUserRightsForObject to disable or hide controls, and GetUSMHierarchy builds a
 * comma-separated type and ID path from an item up to its context.
 */
using System;
using System.Collections;
using System.Data;
using System.Runtime.InteropServices;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Torrira.Common.Collections;
using Torrira.Common.DataAccessLayer;
using Torrira.Service;
using DirectoryServer;
namespace Torrira.Common.DirSrvSecurity
{
    [Serializable]
	/// <summary>
	/// Summary description for DirSrvSecurity.
	/// </summary>
	public class DirSrvSecurity : IDirectoryServerSecurity
	{
		/// <summary>
		/// Session wrapper whose SessionHandle is passed to every native call; only
		/// SecureEnableControls checks it for null.
		/// </summary>
		private DirectoryServerClient _client;

		public DirSrvSecurity(DirectoryServerClient client)
		{
			_client=client; 
		}

		/// <summary>
		/// Seed and Step are applied only when AutoIncrement is true, MaxLength only for string
		/// columns, and Unique is always false.
		/// </summary>
		protected DataColumn FillColumn(string ColumnName,bool AutoIncrement,int Seed,int Step,Type MyDataType,int MaxLength,bool AllowNull)
		{
			DataColumn MyColumn = new DataColumn(ColumnName);
			MyColumn.AutoIncrement = AutoIncrement;
			if (AutoIncrement)
			{
				MyColumn.AutoIncrementSeed = Seed;
				MyColumn.AutoIncrementStep = Step;
			}
			MyColumn.Unique = false;
			MyColumn.DataType = MyDataType;
			if (MyDataType == typeof(string))
			{
				MyColumn.MaxLength = MaxLength;
			}
			MyColumn.AllowDBNull = AllowNull;
			return MyColumn;
		}
		
		/// <summary>
		/// Returns one row per native permission record with its object type, subtype and code;
		/// when the native count is zero, the table is returned empty.
		/// </summary>
		unsafe public Torrira.Common.Collections.IVoxDataList GetUserRightsForObject(uint ObjectId)
		{
			IntPtr pSour = IntPtr.Zero;
			IntPtr pDest = IntPtr.Zero;
			int nOffset=0;
			uint i=0;
			int j=0;
			DataTable dt=null;
			DataRow dr=null;
			DataColumn dc=null;
			try
			{
				dt=new DataTable("UserRightsForObject");
				dc=FillColumn("ObjectType",false,0,0,typeof(uint),0,false);
				dt.Columns.Add(dc);
				dc=FillColumn("ObjectSubType",false,0,0,typeof(uint),0,false);
				dt.Columns.Add(dc);
				dc=FillColumn("Code",false,0,0,typeof(string),50,false);
				dt.Columns.Add(dc);

				// The native call writes the record count into i and returns a block of i
				// consecutive DSC_PERM_STRUCT records that must be released with DS_FreeMemory.
				pDest=DirSrvCDLL.DS_GetUserRightsForObject(ObjectId,ref i,_client.SessionHandle);
				// pSour keeps the block address for the finally block; reading moves nOffset, not
				// the pointer.
				pSour=pDest;
				if (i > 0)
				{
					// Each record is read as a 4-byte object type at offset 0, a 4-byte subtype at
					// 4 and a 50-byte name field from 8; nSize steps to the next record, so the
					// third record starts at 2 * nSize.
					int nSize=Marshal.SizeOf(default(DirSrvCDLL.DSC_PERM_STRUCT));
					byte[] bytes=new byte[100];
					for (uint n=0;n<i;n++)
					{
						dr=dt.NewRow();
						dr["ObjectType"]=Convert.ToUInt32(Marshal.ReadInt32(pDest,nOffset));
						dr["ObjectSubType"]=Convert.ToUInt32(Marshal.ReadInt32(pDest,nOffset+4));
						j=0;
						// j ends at the index of the first zero byte, which gives the name length;
						// for example, the bytes 'A','L','L',0 give j = 3. If none of the 50 bytes
						// is zero, j stays 0 and the code is empty.
						for (int k=0;k<50;k++) // MAX_PERMISSION_NAME_LENGTH
						{
							bytes[k]=Marshal.ReadByte(pDest,k+nOffset+8);
							if ((bytes[k]==0) && (j==0))
							{
								j=k;
							}
						}
						// The name bytes are decoded with Encoding.Default.
						dr["Code"]=Encoding.Default.GetString(bytes,0,j);
						dt.Rows.Add(dr);
						nOffset+=nSize;
					}
				}
				IVoxDataList dataList=new VoxDataList(dt);
				return(dataList);
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				if (pSour != IntPtr.Zero)
				{
					DirSrvCDLL.DS_FreeMemory( pSour.ToPointer() );
					pSour = System.IntPtr.Zero;
				}
			}
		}

		/// <summary>
		/// Returns true when any returned permission name matches sPermission or is "ALL". When the
		/// native call returns no records, the answer is whether the user is an administrator.
		/// </summary>
		unsafe public bool UserHasRightForObject(uint ObjectId,string sPermission)
		{
			IntPtr pSour=IntPtr.Zero;
			IntPtr pDest=IntPtr.Zero;
			int nOffset=0;
			uint i=0;
			int j=0;
			try
			{
				pDest=DirSrvCDLL.DS_GetUserRightsForObject(ObjectId,ref i,_client.SessionHandle);
				pSour=pDest;
				if (i > 0)
				{
					int nSize=Marshal.SizeOf(default(DirSrvCDLL.DSC_PERM_STRUCT));
					byte[] bytes=new byte[100];
					for (uint n=0;n<i;n++)
					{
						int tid=Marshal.ReadInt32(pDest,nOffset);
						int tsid=Marshal.ReadInt32(pDest,nOffset+4);
						j=0;
						for (int k=0;k<50;k++) // MAX_PERMISSION_NAME_LENGTH
						{
							bytes[k]=Marshal.ReadByte(pDest,k+nOffset+8);
							if ((bytes[k]==0) && (j==0))
							{
								j=k;
							}
						}
						string str=Encoding.Default.GetString(bytes,0,j);
						// The comparison is case-sensitive, so "all" does not grant every right.
						if ((String.Compare(sPermission,str,false)==0)||(String.Compare("ALL",str,false)==0))
						{
							// Returning here still runs the finally block, so the native block is
							// freed.
							return(true);
						}
						nOffset+=nSize;
					}
				}
				else
				{
					if (IsUserAdministrator()) return(true);
				}
				return(false);
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				if (pSour != IntPtr.Zero)
				{
					DirSrvCDLL.DS_FreeMemory( pSour.ToPointer() );
					pSour = System.IntPtr.Zero;
				}
			}
		}

		/// <summary>
		/// Returns one flag per requested name, in the same order, and returns null for null input.
		/// Unlike UserHasRightForObject, an empty rights list has no administrator fallback, so
		/// every flag is false.
		/// </summary>
		unsafe public bool[] UserHasRightsForObject(uint ObjectId,string[] sPermissions)
		{
			bool[] retVal=null;
			if (sPermissions == null) return(null);
			retVal=new bool[sPermissions.Length];
			IntPtr pSour=IntPtr.Zero;
			IntPtr pDest=IntPtr.Zero;
			int nOffset=0;
			uint i=0;
			int j=0;
			// Holds each distinct permission name once; duplicates in the native list are skipped
			// before Add.
			Hashtable hashTable=new Hashtable();
			try
			{
				pDest=DirSrvCDLL.DS_GetUserRightsForObject(ObjectId,ref i,_client.SessionHandle);
				pSour=pDest;
				if (i > 0)
				{
					int nSize=Marshal.SizeOf(default(DirSrvCDLL.DSC_PERM_STRUCT));
					byte[] bytes=new byte[100];
					for (uint n=0;n<i;n++)
					{
						int tid=Marshal.ReadInt32(pDest,nOffset);
						int tsid=Marshal.ReadInt32(pDest,nOffset+4);
						j=0;
						for (int k=0;k<50;k++) // MAX_PERMISSION_NAME_LENGTH
						{
							bytes[k]=Marshal.ReadByte(pDest,k+nOffset+8);
							if ((bytes[k]==0) && (j==0))
							{
								j=k;
							}
						}
						string str=Encoding.Default.GetString(bytes,0,j);
						if (!hashTable.ContainsKey(str))
						{
							hashTable.Add(str, str);
						}
						nOffset+=nSize;
					}
				}
				// An "ALL" record sets every flag to true, so {"Read","Write"} gives {true,true}.
				if (hashTable.ContainsKey("ALL"))
				{
					for(int n =0;n<sPermissions.Length;n++)
					{
						retVal[n]=true;
					}
				}
				else
				{
					for(int n =0;n<sPermissions.Length;n++)
					{
						if (hashTable.ContainsKey(sPermissions[n]))
						{
							retVal[n]=true;
						}
						else
						{
							retVal[n]=false;
						}
					}
				}
				return(retVal);
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				if (pSour != IntPtr.Zero)
				{
					DirSrvCDLL.DS_FreeMemory( pSour.ToPointer() );
					pSour = System.IntPtr.Zero;
				}
			}
		}

		public void CreateCompany(string sCompany)
		{
			// The name is trimmed and an empty result is rejected; each single quote then becomes
			// an underscore, so " A'B " is sent as "A_B".
			sCompany=sCompany.Trim();
			if (sCompany.Length==0)	throw new System.ApplicationException("CreateCompany : invalid name.");
			sCompany=sCompany.Replace("'","_");
			// Any native result other than DS_OPERATION_SUCCEEDED becomes an ApplicationException.
			if (DirSrvCDLL.DS_CreateCompany(sCompany,_client.SessionHandle)!= (uint)DirSrvCDLL.OperationResult.DS_OPERATION_SUCCEEDED)
				throw new System.ApplicationException("CreateCompany : Failed.");
		}

		public void DeleteCompany(uint id)
		{
			// Id 0 is rejected before the native call is made.
			if (id==0)	throw new System.ApplicationException("DeleteCompany : invalid id.");
			if (DirSrvCDLL.DS_DeleteCompany(id,_client.SessionHandle)!= (uint)DirSrvCDLL.OperationResult.DS_OPERATION_SUCCEEDED)
				throw new System.ApplicationException("DeleteCompany : DS_DeleteCompany failed.");
		}

		/// <summary>
		/// Reads i consecutive 4-byte values from the native block. A zero count gives an empty
		/// array, while any exception gives null instead of being thrown.
		/// </summary>
		unsafe public uint[] GetUserCreationRights()
		{
			uint[] result=null;
			uint i=0;
			IntPtr pSour=IntPtr.Zero;
			IntPtr pDest=IntPtr.Zero;
			try
			{
				pDest=DirSrvCDLL.DS_GetUserCreationRights(ref i,_client.SessionHandle);
				pSour=pDest;
				result=new uint[i];
				int nOffset=0;
				for (uint n=0;n<i;n++)
				{
					// Each value is read as Int32 and cast to uint, which keeps the bit pattern;
					// the offset advances 4 bytes per entry.
					result[n]=(uint)Marshal.ReadInt32(pDest,nOffset);
					nOffset+=4;
				}
			}
			catch
			{
				result=null;
			}
			finally
			{
				if (pSour != IntPtr.Zero)
				{
					DirSrvCDLL.DS_FreeMemory( pSour.ToPointer() );
					pSour = System.IntPtr.Zero;
				}
			}
			return(result);
		}

		/// <summary>
		/// Returns true when a creation right equals objectType or is 0, so rights {5,0} allow any
		/// type. An empty list falls back to IsUserAdministrator, and a null list or any exception
		/// gives false.
		/// </summary>
		public bool CanCreateObjectType(uint objectType)
		{
			bool retVal=false;
			uint[] creationRights=null;
			try
			{
				creationRights=GetUserCreationRights();
				if (creationRights!=null)
				{
					if (creationRights.Length==0)
					{
						if (IsUserAdministrator()) return(true);
					}
					else
					{
						for (int n=0;n<creationRights.Length;n++)
						{
							if ((creationRights[n]==objectType)||(creationRights[n]==0))
							{
								retVal=true;
								break;
							}
						}
					}
				}
			}
			catch
			{
				retVal=false;
			}
			return(retVal);
		}


		/// <summary>
		/// Disables or hides controls on the named page for rights the user lacks on _objectID.
		/// Nothing happens for a null or empty control array, a null _client, or a missing system
		/// server or SQL server.
		/// </summary>
		public void SecureEnableControls(string _pageName,uint _objectID, Control[] _controls)
		{
			DirectoryServerClient directoryClient=null;
			IVxSQLServer SQLServer=null;
			string sConnectionString=String.Empty;
			string sCommand=String.Empty;
			IVoxDataList dataList=null;
			Hashtable hashTable=null;
			Hashtable hashIndex=null;
			string key=null;
			bool hasAdmin=false;
			
			if ((_controls==null)||(_controls.Length==0))
			{
				return;
			}
			try
			{
				hashIndex=new Hashtable();
				directoryClient=DirectoryServerService.Instance.GetSystemDirectoryServer(0xFFFFFFFF);
				if (directoryClient !=null)
				{
					SQLServer=directoryClient.GetPrimarySqlServer();
				}
				if ((_client==null)||(SQLServer==null)) return;
				// compute control index
				for(int n =0;n<_controls.Length;n++)
				{
					// Maps each control ID to its array index so rule rows can find controls by
					// name; two controls with the same ID make Hashtable.Add throw.
					hashIndex.Add(_controls[n].ID.ToString(),n);
				}
				// find controls
				sConnectionString=SQLServer.SqlServer.GetConnectionString(SQLServer.SystemDatabase,true);

				VxDbClient client = new VxDbClient(VxDbType.MsSql,sConnectionString);
				// Single quotes in the page name are doubled so the name stays inside the SQL
				// literal, and a null page name is treated as empty.
				sCommand=
					"SELECT wc.[controlName],o.[TypeName],a.[ActionCode],wcp.[MissingAction] "+
					"FROM [tblWebControlPermission] AS wcp "+
					"INNER JOIN [tblWebControl] AS wc ON wc.[Id]=wcp.[ControlId] "+
					"INNER JOIN [tblWebPage] AS wp ON wp.[Id]=wc.[PageId] "+
					"INNER JOIN [USM_xActionInObjectType] AS x ON x.[Id]=wcp.[PermissionId] "+
					"INNER JOIN [USM_Action] AS a ON a.[ActionId]=x.[ActionId] "+
					"INNER JOIN [USM_ObjectType] AS o ON o.[ObjectTypeId]=x.[ObjectTypeId]"+
					String.Format(" WHERE wp.[Name]='{0}'",(_pageName ?? String.Empty).Replace("'","''"));

				// Each result row links a control name to an object type name, an action code and
				// a MissingAction letter.
				DataSet result = client.ExecuteQuery(sCommand);
				if (result !=null && result.Tables !=null && result.Tables.Count >0)
				{
					// get user rights on object
					dataList=GetUserRightsForObject(_objectID);
					if (dataList==null)	return;
					hashTable=new Hashtable();
					for (int n=0;n<dataList.RowCount();n++)
					{
						// User rights become keys of the form "type;code", so type 7 with code
						// READ gives "7;READ". The key "0;ALL" sets hasAdmin, and once it is set
						// no control is changed.
						key=String.Format("{0};{1}",dataList.GetRowUIntValue(n,"ObjectType"),dataList.GetRowStringValue(n,"Code"));
						if (!hasAdmin)
						{
							hasAdmin=(String.Compare("0;ALL",key,false)==0);
						}
						if (!hashTable.ContainsKey(key))
						{
							hashTable.Add(key,null);
						}
					}
					// process query
					foreach(DataRow dr in result.Tables[0].Rows)
					{
						// Type names ending in _ctnr map to a specific container kind or else to
						// KIND_CTNR, and other listed names map to their kind. All comparisons
						// ignore case, and an unlisted name leaves KIND_UNKNOWN so the rule row is
						// skipped.
						string objectType=dr["TypeName"].ToString();
						uint nObjectType=(uint)DirSrvCDLL.KIND.KIND_UNKNOWN;
						if (objectType.ToLower().EndsWith("_ctnr"))
						{
							nObjectType=(uint)DirSrvCDLL.KIND.KIND_CTNR;
							if (String.Compare("MACHINE_CTNR",objectType,true)==0)
							{
								nObjectType=(uint)DirSrvCDLL.KIND.KIND_MACHINE_CTNR;
							}
							else if (String.Compare("USERS_CTNR",objectType,true)==0)
							{
								nObjectType=(uint)DirSrvCDLL.KIND.KIND_USERS_CTNR;
							}
							else if (String.Compare("SCHEDULE_CTNR",objectType,true)==0)
							{
								nObjectType=(uint)DirSrvCDLL.KIND.KIND_SCHEDULE_CTNR;
							}
							else if (String.Compare("SYSTEM_CONFIG_CTNR",objectType,true)==0)
							{
								nObjectType=(uint)DirSrvCDLL.KIND.KIND_SYSTEM_CONFIG_CTNR;
							}
							else if (String.Compare("USERS_CTNR",objectType,true)==0)
							{
								nObjectType=(uint)DirSrvCDLL.KIND.KIND_USERS_CTNR;
							}
							else if (String.Compare("MACHINE_CTNR",objectType,true)==0)
							{
								nObjectType=(uint)DirSrvCDLL.KIND.KIND_MACHINE_CTNR;
							}
							else if (String.Compare("SCHEDULE_CTNR",objectType,true)==0)
							{
								nObjectType=(uint)DirSrvCDLL.KIND.KIND_SCHEDULE_CTNR;
							}
							
						}
						else if (String.Compare("PROJECT",objectType,true)==0)
						{
							nObjectType=(uint)DirSrvCDLL.KIND.KIND_PROJECT;
						}
						else if (String.Compare("USER",objectType,true)==0)
						{
							nObjectType=(uint)DirSrvCDLL.KIND.KIND_USER;
						}
						else if (String.Compare("MACHINE",objectType,true)==0)
						{
							nObjectType=(uint)DirSrvCDLL.KIND.KIND_MACHINE;
						}
						else if (String.Compare("SCHEDULE",objectType,true)==0)
						{
							nObjectType=(uint)DirSrvCDLL.KIND.KIND_SCHEDULE;
						}
						else if (String.Compare("STORE",objectType,true)==0)
						{
							nObjectType=(uint)DirSrvCDLL.KIND.KIND_STORE;
						}
						else if (String.Compare("QUESTIONNAIRE",objectType,true)==0)
						{
							nObjectType=(uint)DirSrvCDLL.KIND.KIND_QUESTIONNAIRE;
						}
						else if (String.Compare("PHONE_TEMPLATE",objectType,true)==0)
						{
							nObjectType=(uint)DirSrvCDLL.KIND.KIND_PHONE_TEMPLATE;
						}
						else if (String.Compare("REPORT",objectType,true)==0)
						{
							nObjectType=(uint)DirSrvCDLL.KIND.KIND_REPORT;
						}
						else if (String.Compare("CONTEXT",objectType,true)==0)
						{
							nObjectType=(uint)DirSrvCDLL.KIND.KIND_CONTEXT;
						}
						if (nObjectType != (uint)DirSrvCDLL.KIND.KIND_UNKNOWN)
						{
							// The rule key uses the numeric kind so that it matches the keys built
							// from the user's rights.
							key=String.Format("{0};{1}",nObjectType,dr["ActionCode"]);
							if (!hasAdmin)
							{
								if (!hashTable.ContainsKey(key))
								{
									string sControl=dr["ControlName"].ToString();
									// Rules naming controls that are not in the passed array are
									// ignored.
									if (hashIndex.ContainsKey(sControl))
									{
										Control c=_controls[(int)hashIndex[sControl]];
										if (c!=null)
										{
											// Only the first character of MissingAction is used:
											// 'D' disables the control (Enabled=false for
											// WebControl, Disabled=true for HtmlControl), 'H'
											// hides it, and any other letter leaves it alone. An
											// empty value throws here.
											char cmaction=dr["MissingAction"].ToString()[0];
											switch(cmaction)
											{
												case 'D': // disable
													if (c is WebControl)
														((WebControl)c).Enabled=false;
													else if (c is HtmlControl)
														((HtmlControl)c).Disabled=true;
													break;
												case 'H': // hide
													c.Visible=false;
													break;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			catch
			{
				throw;
			}
		}

		public IVoxDataList GetContexts()
		{
			// Asks the client for items of kind KIND_CONTEXT from item 0, with the other arguments
			// fixed.
			IVoxDataList dataList=_client.GetDataListFromItemID(0,(uint)DirSrvCDLL.KIND.KIND_CONTEXT,0,true,0);
			return(dataList);
		}

		public bool IsUserSuperAdministrator()
		{
			bool retVal=false;
			try
			{
				// True only when the native answer equals VXD_BOOLEAN.TRUE; exceptions are
				// rethrown rather than turned into false.
				retVal=((DirSrvCDLL.VXD_BOOLEAN)DirSrvCDLL.VXD_BOOLEAN.TRUE==
					DirSrvCDLL.DS_IsUserSuperAdministrator(_client.SessionHandle));
			}
			catch (Exception e)
			{
				retVal=false;
				throw e;
			}
			return(retVal);
		}

		public bool IsUserAdministrator()
		{
			bool retVal=false;
			try
			{
				// Same check as IsUserSuperAdministrator, made against the administrator query.
				retVal=((DirSrvCDLL.VXD_BOOLEAN)DirSrvCDLL.VXD_BOOLEAN.TRUE==
					DirSrvCDLL.DS_IsUserAdministrator(_client.SessionHandle));
			}
			catch (Exception e)
			{
				retVal=false;
				throw e;
			}
			return(retVal);
		}


		/// <summary>
		/// Builds comma-separated TYPE,ID pairs starting with item _id and following parent links.
		/// It returns null when a root item's context name is unset or unlisted.
		/// </summary>
		public string GetUSMHierarchy(uint _id)
		{
			string retVal=null;
			string context=null;
			try
			{
				DirectoryItem currentDirectoryItem;
				System.Collections.Generic.List<DirectoryItem> stack=new System.Collections.Generic.List<DirectoryItem>();

				currentDirectoryItem=_client.GetItem(_id);
				stack.Add(currentDirectoryItem);
				// The walk stops after adding an item whose ID is 0 or 1 or whose type is
				// KIND_CONTEXT. A root item's name is remembered as the context only when the walk
				// passes through that item.
				while (currentDirectoryItem.ID!=0 && (currentDirectoryItem.ID !=1) && (currentDirectoryItem.Type!=(long)KIND.KIND_CONTEXT))
				{
					if ((long)KIND.KIND_ROOT == currentDirectoryItem.Type)
					{
						context=currentDirectoryItem.Name;
					}
					currentDirectoryItem=_client.GetItem(currentDirectoryItem.ParentID);
					// A failed parent lookup ends the walk and keeps the items collected so far.
					if ((null == currentDirectoryItem) || (null == currentDirectoryItem.GetType())) break; // failed to get item
					stack.Add(currentDirectoryItem);
				}
				for (int n=0;n<stack.Count;n++)
				{
					currentDirectoryItem=(DirectoryItem)stack[n];
					// Every item adds its label and then its ID; for a project 42 under a root 3
					// named "Projects" under context 5, this gives
					// "PROJECT,42,PROJECT_CTNR,3,CONTEXT,5".
					if (retVal!=null) retVal+=",";
					switch((uint)currentDirectoryItem.Type)
					{
						case (uint)KIND.KIND_PROJECT:
							retVal+="PROJECT";
							break;
						case (uint)KIND.KIND_USER:
							retVal+="USER";
							break;
						case (uint)KIND.KIND_USERS_CTNR:
							retVal+="USERS_CTNR";
							break;
						case (uint)KIND.KIND_MACHINE:
							retVal+="MACHINE";
							break;
						case (uint)KIND.KIND_MACHINE_CTNR:
							retVal+="MACHINE_CTNR";
							break;
						case (uint)KIND.KIND_SCHEDULE:
							retVal+="SCHEDULE";
							break;
						case (uint)KIND.KIND_SCHEDULE_CTNR:
							retVal+="SCHEDULE_CTNR";
							break;
						case (uint)KIND.KIND_SYSTEM_CONFIG_CTNR:
							retVal+="SYSTEM_CONFIG_CTNR";
							break;
						case (uint)KIND.KIND_STORE:
							retVal+="STORE";
							break;
						case (uint)KIND.KIND_QUESTIONNAIRE:
							retVal+="QUESTIONNAIRE";
							break;
						case (uint)KIND.KIND_PHONE_TEMPLATE:
							retVal+="PHONE_TEMPLATE";
							break;
						case (uint)KIND.KIND_REPORT:
							retVal+="REPORT";
							break;
						case (uint)KIND.KIND_CONTEXT:
							retVal+="CONTEXT";
							break;
						case (uint)KIND.KIND_ROOT:
						{
							// Root items take their label from the remembered context name,
							// compared case-sensitively, and any name not listed makes the whole
							// result null.
							if (context==null) return(null);
							if (String.Compare(context,"Questionnaires",StringComparison.CurrentCulture)==0)
							{
								retVal+="QUESTIONNAIRE_CTNR";
							}
							else if(String.Compare(context,"Workstations",StringComparison.CurrentCulture)==0)
							{
								retVal+="MACHINE_CTNR";
							}
							else if(String.Compare(context,"WebSpaces",StringComparison.CurrentCulture)==0)
							{
								retVal+="STORE_CTNR";
							}
							else if(String.Compare(context,"Reports",StringComparison.CurrentCulture)==0)
							{
								retVal+="REPORT_CTNR";
							}
							else if((String.Compare(context,"PhoneTemplates",StringComparison.CurrentCulture)==0) ||	(String.Compare(currentDirectoryItem.Name,"Phone Templates",StringComparison.CurrentCulture)==0))
							{
								retVal+="PHONE_TEMPLATE_CTNR";
							}
							else if(String.Compare(context,"GlobalSchedules",StringComparison.CurrentCulture)==0)
							{
								retVal+="SCHEDULE_CTNR";
							}
							else if(String.Compare(context,"Projects",StringComparison.CurrentCulture)==0)
							{
								retVal+="PROJECT_CTNR";
							}
							else if(String.Compare(context,"Settings",StringComparison.CurrentCulture)==0)
							{
								retVal+="SETTINGS_CTNR";
							}
							else if(String.Compare(context,"Users",StringComparison.CurrentCulture)==0)
							{
								retVal+="USERS_CTNR";
							}
							else
							{
								// unknown
								return(null);
							}
							break;
						}
					}
					retVal+=","+currentDirectoryItem.ID.ToString() ;
				}
				// When the first item is a PROJECT_CTNR carrying the template-project kind and the
				// second pair is also PROJECT_CTNR, only the first label is replaced. For example,
				// "PROJECT_CTNR,3,PROJECT_CTNR,2,CONTEXT,5" becomes
				// "PROJECT,3,PROJECT_CTNR,2,CONTEXT,5".
				if (retVal.IndexOf("PROJECT_CTNR,")==0)
				{
					currentDirectoryItem=(DirectoryItem)stack[0];
					if (currentDirectoryItem.HasKind((uint)KIND.KIND_TEMPLATE_PROJECT))
					{
						string[] strElements=retVal.Split(",".ToCharArray());
						if (strElements.Length > 3)
						{
							if (String.Compare(strElements[2],"PROJECT_CTNR",true)==0)
							{
								retVal="PROJECT";
								for (int n=1;n<strElements.Length;n++)
								{
									retVal+=",";
									retVal+=strElements[n];
								}
							}
						}
					}
				}
				else if (retVal.IndexOf("PROJECT,")==0)
				{
					// For a project directly under a project container, the project ID and the
					// container label are dropped: "PROJECT,42,PROJECT_CTNR,3,CONTEXT,5" becomes
					// "PROJECT,3,CONTEXT,5".
					string[] strElements=retVal.Split(",".ToCharArray());
					if (strElements.Length > 3)
					{
						if (String.Compare(strElements[2],"PROJECT_CTNR",true)==0)
						{
							retVal="PROJECT";
							for (int n=3;n<strElements.Length;n++)
							{
								retVal+=",";
								retVal+=strElements[n];
							}
						}
					}
				}
			}
			catch (Exception xce)
			{
				retVal=null;
				throw xce;
			}
			return(retVal);
		}


		/// <summary>
		/// Reads the StaticValue of the USMId row in tblPages for _k_Id through a parameterized
		/// query. It returns 0 when no SQL server is available or the value is null or DBNull.
		/// </summary>
		public uint GetObjectUSMID(uint _k_Id)
		{
			VxDbClient client=null;
			DirectoryServerClient systemClient=null;
			IVxSQLServer sqlServer=null;
			try
			{
				systemClient=DirectoryServerService.Instance.GetSystemDirectoryServer(0xFFFFFFFF);
				if (systemClient!=null)
				{
					sqlServer=systemClient.GetPrimarySqlServer();
				}
				if (sqlServer==null)
				{
					return(0);
				}
				// get SQL connection string
				string sConnectionString=sqlServer.SqlServer.GetConnectionString(sqlServer.SystemDatabase,true);
				client = new VxDbClient(VxDbType.MsSql,sConnectionString);
				string commandText=
					"SELECT StaticValue FROM tblPages WHERE (k_Id = @k_Id AND Name='USMId')";
				object result = client.RetrieveScalar(
					commandText,
					new VxDbParameter[]
					{
						new VxDbParameter( VxDbType.MsSql, "@k_Id",   (Int32)_k_Id),
					});
				if (result!=null && result!=DBNull.Value)
				{
					return(Convert.ToUInt32(result));
				}
			}
			catch (Exception xce)
			{
				throw xce;
			}
			finally
			{
				// The database client is disposed on every exit path, including the early return
				// before it exists.
				if (client!=null)
				{
					client.Dispose();
					client=null;
				}
			}
		   return(0);
		}		
		
		/// <summary>
		/// Runs sp_GetUserAliasesState for the context and user, and returns true only when the
		/// result parses to the integer 3. Empty arguments, no SQL server, a null or DBNull result,
		/// or non-numeric text all give false.
		/// </summary>
		public bool IsUserActiveInGroups(string _contextName,string _userName)
		{
			VxDbClient client=null;
			DirectoryServerClient systemClient=null;
			IVxSQLServer sqlServer=null;
			try
			{
				if (String.IsNullOrEmpty(_contextName) || String.IsNullOrEmpty(_userName) )
				{
					return(false);
				}
				systemClient=DirectoryServerService.Instance.GetSystemDirectoryServer(0xFFFFFFFF);
				if (systemClient!=null)
				{
					sqlServer=systemClient.GetPrimarySqlServer();
				}
				if (sqlServer==null)
				{
					return(false);
				}
				// get SQL connection string
				string sConnectionString=sqlServer.SqlServer.GetConnectionString(sqlServer.SystemDatabase,true);
				client = new VxDbClient(VxDbType.MsSql,sConnectionString);
				object result =client.RetrieveScalarStoredProc(
					"sp_GetUserAliasesState",
					new VxDbParameter[]{
						new VxDbParameter( VxDbType.MsSql, "@contextName",_contextName),
						new VxDbParameter( VxDbType.MsSql, "@userName",_userName)
					});	
				if (result == null || DBNull.Value == result)
				{
					return false;
				}
				int state=0;
				if (! int.TryParse(result.ToString(), out state))
				{
					return false;
				}
				return state==3;
			}
			catch (Exception xce)
			{
				throw xce;
			}
			finally
			{
				if (client!=null)
				{
					client.Dispose();
					client=null;
				}
			}
			
		}

	}
}
