/*
 * Maps rows of the Transfert table, each holding an id, file name, size and status, to
 * TransfertObject instances and back. TransfertObject is a DataObject whose property setters call
 * MarkUpdated. Its Insert, Delete and Update overrides forward to the static TransfertDB methods,
 * and DataObject.Save picks one of them from the object's state. TransfertObjects is a collection
 * typed to TransfertObject that fills itself through TransfertDB's reader helpers, either from a
 * given connection or from the system database connection that the provider factory supplies.
 */
using System;
using System.Data;

using Torrira.Common.DataLayer;
using Torrira.Service;

namespace Torrira.Common.Data
{
	/// <summary>
	///  Class that encapsulates all data logic necessary 
	///  to add/query transferts.
	/// </summary>
	[Serializable]
	public class TransfertObject : DataObject
	{
		private int id;
		private string filename;
		private long filesize;
		private int status;

		public TransfertObject()
		{
		}

		public override void Insert(IDbTransaction transaction)
		{
			TransfertDB.Insert(transaction, this);
		}

		public override void Delete(IDbTransaction transaction)
		{
			TransfertDB.Delete(transaction, this.Id);
		}

		public override void Update(IDbTransaction transaction)
		{
			TransfertDB.Update(transaction, this);
		}

		public int Id
		{
			get
			{
				return this.id;
			}
			set
			{
				// MarkUpdated changes the state only from Unchanged to Modified, so a new object
				// stays Inserted while its properties are being filled.
				MarkUpdated();
				this.id = value;
			}
		}

		public string Filename
		{
			get
			{
				return this.filename;
			}
			set
			{
				MarkUpdated();
				this.filename = value;
			}
		}

		public long Filesize
		{
			get
			{
				return this.filesize;
			}
			set
			{
				MarkUpdated();
				this.filesize = value;
			}
		}

		public int Status
		{
			get
			{
				return this.status;
			}
			set
			{
				MarkUpdated();
				this.status = value;
			}
		}
	}

	[Serializable]
	public class TransfertObjects : DataCollection
	{
		public TransfertObjects()
		{
			// DataCollection.Add rejects any object whose exact type differs from this one.
			ObjectType = typeof(TransfertObject);
		}

		public void GetAll(IDbConnection connection)
		{
			string sqlquery = "SELECT Id, Filename, Filesize, Status FROM Transfert";
			IDbCommand command = ProviderFactory.Instance.GetSqlCommand(connection, sqlquery);
			TransfertDB.GetListInfos(this, command);
		}

		/// <summary>
		/// The query leaves out Id, so objects filled here keep Id 0.
		/// </summary>
		public void GetCurrentFiles()
		{

			string sqlquery = "SELECT Filename, Filesize, Status FROM Transfert";
			var providerfactory = ProviderFactory.Instance;
			IDbConnection sysdbconnection = providerfactory.GetSystemDBConnection();
			IDbCommand command = providerfactory.GetSqlCommand(sysdbconnection,sqlquery);

			TransfertDB.GetFilesInfos(this, command);

		}

		public void GetCurrentFiles(string username, string context, string password)
		{

			string sqlquery = "SELECT Filename, Filesize, Status FROM Transfert";
			var providerfactory = ProviderFactory.Instance;
			// Works like the overload above, but the system connection is built from the caller's
			// credentials.
			IDbConnection sysdbconnection = providerfactory.GetSystemDBConnection(username, context, password);
			IDbCommand command = providerfactory.GetSqlCommand(sysdbconnection, sqlquery);

			TransfertDB.GetFilesInfos(this, command);

		}

	}

	[Serializable]
	public class TransfertDB
	{
		public TransfertDB()
		{
		}

		// helper function
		public static void GetListInfos(TransfertObjects list, IDbCommand command)
		{
			command.Connection.Open();
			IDataReader reader = ProviderFactory.Instance.GetReader(command);
			try
			{
				// The ordinals are looked up once before the loop rather than once per row.
				int ordinal_Id = reader.GetOrdinal("Id");
				int ordinal_Filename = reader.GetOrdinal("Filename");
				int ordinal_Filesize = reader.GetOrdinal("Filesize");
				int ordinal_Status = reader.GetOrdinal("Status");

				while (reader.Read())
				{
					TransfertObject to = new TransfertObject();

					to.Id = reader.GetInt32(ordinal_Id);
					to.Filename = reader.GetString(ordinal_Filename);
					// Filesize is read as a 32-bit int and widened to long.
					to.Filesize = reader.GetInt32(ordinal_Filesize);
					to.Status = reader.GetInt32(ordinal_Status);
					list.Add(to);
				}

			}
			finally
			{
				reader.Close();
				command.Connection.Close();
			}
		}

		/// <summary>
		/// Works like GetListInfos but without the Id column, to match the GetCurrentFiles query.
		/// </summary>
		public static void GetFilesInfos(TransfertObjects list, IDbCommand command)
		{
			command.Connection.Open();
			IDataReader reader = ProviderFactory.Instance.GetReader(command);
			try
			{
				int ordinal_Filename = reader.GetOrdinal("Filename");
				int ordinal_Filesize = reader.GetOrdinal("Filesize");
				int ordinal_Status = reader.GetOrdinal("Status");

				while (reader.Read())
				{
					TransfertObject to = new TransfertObject();

					to.Filename = reader.GetString(ordinal_Filename);
					to.Filesize = reader.GetInt32(ordinal_Filesize);
					to.Status = reader.GetInt32(ordinal_Status);
					list.Add(to);
				}

			}
			finally
			{
				reader.Close();
				command.Connection.Close();
			}
		}

		public static void ExecuteQuery(IDbConnection connection, string sqlquery)
		{
			IProviderFactory factory = ProviderFactory.Instance;
			IDbCommand command = factory.GetSqlCommand(connection, sqlquery);

			connection.Open();
			command.ExecuteNonQuery();
			connection.Close();

		}

		public static void Delete(IDbTransaction transaction, int Id)
		{
		}

		public static void Insert(IDbTransaction transaction, TransfertObject to)
		{
			string sqlquery = "INSERT INTO Transfert (Id, Filename, Filesize, Status) VALUES (@Id, @Filename, @Filesize, @Status)";

			// The id comes from IDGenerator for the Transfert table and overwrites any Id the
			// caller set; the setter's MarkUpdated leaves the object Inserted.
			IDGenerator idGenerator = new IDGenerator();
			idGenerator.TableName = "Transfert";
			to.Id = idGenerator.NextID;

			IProviderFactory factory = ProviderFactory.Instance;
			IDbCommand command = factory.GetSqlCommand(transaction.Connection, sqlquery);
			// Enlisting the command in the caller's transaction lets PersistenceManager commit or
			// roll it back together with the other saves.
			command.Transaction = transaction;

			command.Parameters.Add(factory.GetParameterValue("Id", DbType.Int32, to.Id));
			command.Parameters.Add(factory.GetParameterValue("Filename", DbType.String, to.Filename));
			command.Parameters.Add(factory.GetParameterValue("Filesize", DbType.Int32, to.Filesize));
			command.Parameters.Add(factory.GetParameterValue("Status", DbType.Int32, to.Status));

			// The connection is opened only when closed, because a connection carrying a
			// transaction is normally already open.
			if (command.Connection.State == ConnectionState.Closed)
			{
				command.Connection.Open();
			}

			factory.ExecuteNonQuery(command);
		}

		public static void Update(IDbTransaction transaction, TransfertObject to)
		{
		}
	}
}
