/*
 * Hands out IDs for a named table from the stored procedure up_get_NextID on the system database.
 * Each read of NextID runs the procedure once with a NumberCount of 1 and stores the result in
 * both fields. CurrentID then returns that value again without a database call. It throws until a
 * read of NextID has stored a nonzero value.
 */
using System;
using System.Data;
using Torrira.Service;

namespace Torrira.Common.Data
{
    [Serializable]
    public class IDGenerator
    {
        private int _currentID;
        private int _nextID;
        private string _tableName;

        /// <summary>
        /// Constructor
        /// </summary>
        public IDGenerator()
        { }

        /// <summary>
        /// This param indicates for which the ids will be applied for
        /// </summary>
        public string TableName
        {
            get { return _tableName; }
            set { _tableName = value; }
        }

        /// <summary>
        /// Return the current id
        /// </summary>
        public int CurrentID
        {
            get
            {
                if (_currentID == 0)
                {
                    throw new Exception("An ID must be generated at least once before getting current ID");
                }

                return _currentID;
            }
        }

        /// <summary>
        /// Return the next available id
        /// </summary>
        public int NextID
        {
            // Every read of this property is a new procedure call, so keep the value it returns,
            // or use CurrentID to see it again.
            get
            {
                IProviderFactory providerFactory = ProviderFactory.Instance;
                IDbConnection connection = providerFactory.GetSystemDBConnection();
               
                IDbCommand command = providerFactory.GetStoredProcCommand("up_get_NextID", connection);
                command.Parameters.Add(providerFactory.GetParameterValue("NumberCount", DbType.Int32, 1));
                command.Parameters.Add(providerFactory.GetParameterValue("TableName", DbType.String, _tableName));
                
                connection.Open();
                try
                {
                    IDataReader reader = providerFactory.GetReader(command);
                    // The first column of the last row wins. If the procedure returns no row, both
                    // fields keep their earlier values, so a first read then returns 0.
                    while (reader.Read())
                    {
                        _nextID = reader.GetInt32(0);
                        _currentID = _nextID;
                    }
                }
                finally
                {
                    connection.Close();
                }

                return _nextID;
            }
        }
    }
}
