/*
 * Stores report repository items as rows of the SQL Server table UX_SD_RepoItems and implements
 * IRepository over it. The constructor creates the table if needed. Every operation builds a list
 * of SQLParameter values and passes it to RunSqlCommand, which opens a fresh connection kept in
 * the cnn field and returns a reader. The caller then closes that reader and calls
 * CloseSqlConnection. Because cnn and sqlcommand are single shared fields, each command must be
 * finished and released before the next one starts. CreateOrUpdateItem uses ContainsItem and
 * GetItem to choose between insert and update, and between writing file content or only metadata.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VelvaTo.SQLite.Repositories;
using combit.Reporting.Repository;

namespace VelvaTo.SQLite.Repositories
{
    public class SQLServerFileRepository : IRepository
    {
        #region PROPERTIES

        /// <summary>
        /// SQL Server connection
        /// </summary>
        private SqlConnection cnn;

        /// <summary>
        /// SQL command
        /// </summary>
        private SqlCommand sqlcommand;

        /// <summary>
        /// Connection string used for database
        /// </summary>
        private string _connetionString;
        /// <summary>
        /// Written into the ProjectID column on inserts. The column references UX_SD_Projects(ID),
        /// so that table must already exist when the create statement runs.
        /// </summary>
        private int _projectID;

        #endregion

        #region SQL

        /// <summary>
        /// Create table SQL if not exists
        /// </summary>
        private readonly string _createTable =
            "IF (NOT EXISTS (SELECT * " +
            "FROM INFORMATION_SCHEMA.TABLES " +
            "WHERE TABLE_NAME = 'UX_SD_RepoItems')) BEGIN CREATE TABLE UX_SD_RepoItems " +
            "( ItemID VARCHAR(200) NOT NULL PRIMARY KEY, Type VARCHAR(200), Description VARCHAR(500), Descriptor VARCHAR(MAX)," +
            " TimestampUTC BIGINT, FileContent VARBINARY(MAX), ProjectID INTEGER REFERENCES UX_SD_Projects(ID), JsonToSave VARCHAR(MAX)," +
            " QueryToSave VARCHAR(MAX), UX_SD_RepoItems_DataType_ID INTEGER); END";

        /// <summary>
        /// SQL to check Contains Item key in the database
        /// </summary>
        private readonly string _containsItemByID =
            "SELECT COUNT(*) FROM UX_SD_RepoItems WHERE ItemID = @ItemID";

        /// <summary>
        /// Deleting an ItemID that is not present affects no rows and raises no error.
        /// </summary>
        private readonly string _deleteItem =
            "DELETE FROM UX_SD_RepoItems WHERE ItemID = @ItemID";

        /// <summary>
        /// GetAllItems reads these columns by ordinal position, so reordering this select list
        /// changes what it reads. The statement has no WHERE clause, so rows of every ProjectID are
        /// returned.
        /// </summary>
        private readonly string _getAllItems =
            "SELECT ItemID, Type, Descriptor, TimestampUTC, LEN(FileContent) FROM UX_SD_RepoItems";

        /// <summary>
        /// Returns the FileContent column for a single item, which is null for rows inserted
        /// without content.
        /// </summary>
        private readonly string _loadItem =
            "SELECT FileContent FROM UX_SD_RepoItems WHERE ItemID = @ItemID";

        /// <summary>
        /// SQL update the report metadata descriptor on database
        /// </summary>
        private readonly string _setItemMetadata =
            "UPDATE UX_SD_RepoItems SET Descriptor = @Descriptor, JsonToSave = @JsonToSave WHERE ItemID = @ItemID";

        /// <summary>
        /// SQL update the report JSON data on database
        /// </summary>
        private readonly string _setItemMetadataJsonToSave =
            "UPDATE UX_SD_RepoItems SET JsonToSave = @JsonToSave, UX_SD_RepoItems_DataType_ID = @UX_SD_RepoItems_DataType_ID WHERE ItemID = @ItemID";

        /// <summary>
        /// SQL update the report query on database
        /// </summary>
        private readonly string _setItemMetadataQueryToSave =
            "UPDATE UX_SD_RepoItems SET QueryToSave = @QueryToSave, UX_SD_RepoItems_DataType_ID = @UX_SD_RepoItems_DataType_ID WHERE ItemID = @ItemID";

        /// <summary>
        /// Chosen when the item exists and no stream was given. FileContent, Type, ProjectID and
        /// JsonToSave are left as stored.
        /// </summary>
        private readonly string _updateSetMetadataOnly =
            "UPDATE UX_SD_RepoItems SET " +
            "Descriptor = @Descriptor, " +
            "TimestampUTC = @LastModificationUTC, " +
            "Description = @Description " +
            "WHERE ItemID = @ItemID";

        /// <summary>
        /// Chosen when the item exists and a stream was given, so the stored FileContent is
        /// replaced along with the metadata.
        /// </summary>
        private readonly string _updateWithoutMetadataOnly =
            "UPDATE UX_SD_RepoItems SET " +
            "Descriptor = @Descriptor, " +
            "TimestampUTC = @LastModificationUTC, " +
            "FileContent = @FileContent, " +
            "Description = @Description " +
            "WHERE ItemID = @ItemID";

        /// <summary>
        /// Chosen for a new item without a stream. FileContent stays null and JsonToSave is written
        /// as an empty string.
        /// </summary>
        private readonly string _insertSetMetadataOnly =
            "INSERT INTO UX_SD_RepoItems (ItemID, " +
            " Type, " +
            " Descriptor, " +
            " TimestampUTC, " +
            "ProjectID, " + 
            "JsonToSave, " +
            "Description) VALUES (@ItemID, @Type, @Descriptor, @LastModificationUTC, @ProjectID, @JsonToSave, @Description)";

        /// <summary>
        /// Chosen for a new item with a stream, so the row is written with its content in one
        /// statement.
        /// </summary>
        private readonly string _insertWithoutMetadataOnly =
            "INSERT INTO UX_SD_RepoItems (ItemID, " +
            " Type, " +
            " Descriptor, " +
            " TimestampUTC, " +
            " FileContent, " +
            "ProjectID, " +
            "JsonToSave, " +
            "Description)" +
            " VALUES  " +
            "(@ItemID, @Type, @Descriptor, @LastModificationUTC, @FileContent, @ProjectID, @JsonToSave, @Description)";

        #endregion


        #region PUBLIC METHODS

        /// <summary>
        /// Stores the connection settings and ensures the table exists.
        /// </summary>
        public SQLServerFileRepository(string connetionString, int projectID)
        {
            // A failure here is shown in a message box instead of being thrown, so the object is
            // still built. Every later call opens its own connection again.
            try
            {
                this._connetionString = connetionString;
                this._projectID = projectID;
                this.CreateTables();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Can not open connection ! " + ex.Message);
            }
        }


        /// <summary>
        /// Opens a new connection from the stored string, binds each SQLParameter by name and
        /// SqlDbType, and returns an open reader. The caller owns the reader and must close it,
        /// then call CloseSqlConnection. Pass an empty list for no parameters; a null list throws.
        /// </summary>
        public SqlDataReader RunSqlCommand(string query, List<SQLParameter> parameters)
        {
            SqlDataReader toReturn = null;
            // Replaces the shared field, so a connection from an earlier call that was not closed
            // can no longer be reached through cnn.
            cnn = new SqlConnection(this._connetionString);

            try
            {
                if (cnn != null && cnn.State == ConnectionState.Open)
                {
                    CloseSqlConnection();
                }
                cnn.Open();
                sqlcommand = new SqlCommand(query, cnn);
                foreach (var item in parameters)
                {
                    // Each value is sent with the declared type. For example, @LastModificationUTC
                    // goes as BigInt and @FileContent as VarBinary.
                    sqlcommand.Parameters.Add(item.Key, item.DbType).Value = item.Value;
                }
                toReturn = sqlcommand.ExecuteReader();
            }
            catch (Exception)
            {
                // On any failure the command is disposed and the connection closed before the
                // exception is rethrown to the caller.
                CloseSqlConnection();
                throw;
            }
            return toReturn;

        }

        /// <summary>
        /// Disposes the last command and closes the current connection. A second call is harmless
        /// because closing an already closed SqlConnection does nothing.
        /// </summary>
        private void CloseSqlConnection()
        {
            sqlcommand?.Dispose();
            cnn.Close();
        }
        /// <summary>
        /// The IF NOT EXISTS batch makes this repeatable, so constructing the repository again
        /// leaves an existing table and its rows untouched.
        /// </summary>
        private void CreateTables()
        {
            this.RunSqlCommand(this._createTable, new List<SQLParameter>()).Close();
            this.CloseSqlConnection();
        }

        /// <summary>
        /// ItemID is the primary key, so COUNT(*) is 0 or 1 and the result is true only for 1.
        /// </summary>
        public bool ContainsItem(string id)
        {
            int count = 0;
            var arguments = new List<SQLParameter>();
            arguments.Add(new SQLParameter { Key = "@ItemID", Value = id, DbType = SqlDbType.VarChar });
            var reader = this.RunSqlCommand(this._containsItemByID, arguments);

            while (reader.Read())
            {
                count = Convert.ToInt32(reader.GetValue(0));
            }

            // Close the reader, this is needed in order to close the sql connection
            reader.Close();

            // Close sql connection
            this.CloseSqlConnection();
            return (count == 1);
        }

        /// <summary>
        /// Writes one item. With a non-null stream the content is stored; with null, only the
        /// descriptor, timestamp and description are written.
        /// </summary>
        public void CreateOrUpdateItem(RepositoryItem item, String importUserData, Stream sourceStream)
        {
            byte[] content = null;
            bool withoutMetadataOnly;

            // The stream is copied from its current position to its end into a byte array before
            // any database call is made.
            if (sourceStream != null)
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    sourceStream.CopyTo(stream);
                    content = stream.ToArray();
                }
                withoutMetadataOnly = false;
            }
            else
            {
                withoutMetadataOnly = true;
            }


            // Whether the row exists decides between the UPDATE and INSERT statements below.
            bool alreadyInStore = this.ContainsItem(item.InternalID);

            RepositoryItem itemToSave;
            if (alreadyInStore)
            {
                // retrieve old item for complete information
                itemToSave = this.GetItem(item.InternalID);
                // Only the descriptor and timestamp come from the incoming item. ID and Type keep
                // the stored values.
                itemToSave.Descriptor = item.Descriptor;
                itemToSave.LastModificationUTC = item.LastModificationUTC;
            }
            else
            {
                itemToSave = new RepositoryItem(item.InternalID, item.Descriptor, item.Type, item.LastModificationUTC);
            }

            // For example, an existing item with a stream uses _updateWithoutMetadataOnly, while a
            // new item without a stream uses _insertSetMetadataOnly.
            string sql = alreadyInStore ?
                (withoutMetadataOnly ? _updateSetMetadataOnly : _updateWithoutMetadataOnly) :
                (withoutMetadataOnly ? _insertSetMetadataOnly : _insertWithoutMetadataOnly);

            var arguments = new List<SQLParameter>();
            arguments.Add(new SQLParameter { Key = "@ItemID", Value = itemToSave.InternalID, DbType = SqlDbType.VarChar });
            // Falls back to an empty string when the descriptor gives no display name for index 0.
            arguments.Add(new SQLParameter { Key = "@Description", Value = (itemToSave.ExtractDisplayName(0) != null ? itemToSave.ExtractDisplayName(0) : string.Empty), DbType = SqlDbType.VarChar });
            arguments.Add(new SQLParameter { Key = "@Type", Value = itemToSave.Type, DbType = SqlDbType.VarChar });
            arguments.Add(new SQLParameter { Key = "@Descriptor", Value = itemToSave.Descriptor, DbType = SqlDbType.VarChar });
            // ToBinary keeps the DateTime Kind in the 64-bit value, and GetAllItems restores it
            // with DateTime.FromBinary.
            arguments.Add(new SQLParameter { Key = "@LastModificationUTC", Value = itemToSave.LastModificationUTC.ToBinary(), DbType = SqlDbType.BigInt });
            arguments.Add(new SQLParameter { Key = "@ProjectID", Value = this._projectID, DbType = SqlDbType.Int });
            // Only the insert statements reference @JsonToSave, @Type and @ProjectID. Updates
            // ignore them, so the stored JSON, type and project survive an update.
            arguments.Add(new SQLParameter { Key = "@JsonToSave", Value = "", DbType = SqlDbType.VarChar });
            // @FileContent is bound only when a stream was given, matching the two statements that
            // reference it.
            if (!withoutMetadataOnly)
            {
                arguments.Add(new SQLParameter { Key = "@FileContent", Value = content, DbType = SqlDbType.VarBinary });
            }
            this.RunSqlCommand(sql, arguments).Close();
            this.CloseSqlConnection();
        }

        /// <summary>
        /// Removes the row by key; the reader from a DELETE is closed at once to release the
        /// connection.
        /// </summary>
        public void DeleteItem(string id)
        {
            var arguments = new List<SQLParameter>();
            arguments.Add(new SQLParameter { Key = "@ItemID", Value = id, DbType = SqlDbType.VarChar });
            this.RunSqlCommand(this._deleteItem, arguments).Close();
            this.CloseSqlConnection();
        }
        /// <summary>
        /// Reads every row into a list and closes the connection before returning, so callers can
        /// enumerate the result without an open connection.
        /// </summary>
        public IEnumerable<RepositoryItem> GetAllItems()
        {
            List<RepositoryItem> items = new List<RepositoryItem>();

            var arguments = new List<SQLParameter>();

            using (var reader = this.RunSqlCommand(this._getAllItems, arguments))
            {
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        // RepositoryItem takes ID, descriptor, type and then timestamp, so ordinal
                        // 2 is passed before ordinal 1.
                        items.Add(new RepositoryItem(reader.GetString(0),
                                                    reader.GetString(2), //item descriptor
                                                    reader.GetString(1),
                                                    DateTime.FromBinary(reader.GetInt64(3))));
                    }
                }
                reader.Close();
            }

            // Close sql connection
            this.CloseSqlConnection();
            return items;
        }

        /// <summary>
        /// Loads all items and returns the first with a matching InternalID, or null when none
        /// matches. CreateOrUpdateItem relies on this to fetch the stored row.
        /// </summary>
        public RepositoryItem GetItem(string id)
        {

            var query = this.GetAllItems().ToList();
            if (query.Count <= 0 || query.Where(x => x.InternalID == id).Count() <= 0)
                return null;
            return query.Where(x => x.InternalID == id).First();
        }

        /// <summary>
        /// Writes the stored bytes at the destination's current position. If the row is missing or
        /// FileContent is null, nothing is written.
        /// </summary>
        public void LoadItem(string id, Stream destinationStream, CancellationToken cancelToken)
        {
            byte[] content = null;

            var arguments = new List<SQLParameter>();
            arguments.Add(new SQLParameter { Key = "@ItemID", Value = id, DbType = SqlDbType.VarChar });
            var reader = this.RunSqlCommand(this._loadItem, arguments);

            while (reader.Read())
            {
                content = reader.GetValue(0) as byte[];
            }

            // Close the reader, this is needed in order to close the sql connection
            reader.Close();

            // Close sql connection
            this.CloseSqlConnection();

            if (content != null)
                destinationStream.Write(content, 0, content.Length);
        }
        /// <summary>
        /// Reports the lock as granted without touching the database.
        /// </summary>
        public bool LockItem(string id)
        {
            return true;
        }
        /// <summary>
        /// Does nothing, matching LockItem, which takes no lock.
        /// </summary>
        public void UnlockItem(string id)
        {

        }
        /// <summary>
        /// Sets the JSON and data type ID of one row and leaves the descriptor, content and
        /// timestamp unchanged. An unknown ItemID updates no rows.
        /// </summary>
        public void SetItemMetadataJsonToSave(string itemID, int dataTypeID,string jsonToSave)
        {
            var arguments = new List<SQLParameter>();
            arguments.Add(new SQLParameter { Key = "@ItemID", Value = itemID, DbType = SqlDbType.VarChar });
            arguments.Add(new SQLParameter { Key = "@UX_SD_RepoItems_DataType_ID", Value = dataTypeID, DbType = SqlDbType.Int });
            arguments.Add(new SQLParameter { Key = "@JsonToSave", Value = jsonToSave, DbType = SqlDbType.VarChar });
            RunSqlCommand(this._setItemMetadataJsonToSave, arguments).Close();
            CloseSqlConnection();
        }

        /// <summary>
        /// Like SetItemMetadataJsonToSave, but it writes QueryToSave instead of JsonToSave.
        /// </summary>
        public void SetItemMetadataQueryToSave(string itemID, int dataTypeID, string queryToSave)
        {
            var arguments = new List<SQLParameter>();
            arguments.Add(new SQLParameter { Key = "@ItemID", Value = itemID, DbType = SqlDbType.VarChar });
            arguments.Add(new SQLParameter { Key = "@UX_SD_RepoItems_DataType_ID", Value = dataTypeID, DbType = SqlDbType.Int });
            arguments.Add(new SQLParameter { Key = "@QueryToSave", Value = queryToSave, DbType = SqlDbType.VarChar });
            this.RunSqlCommand(this._setItemMetadataQueryToSave, arguments).Close();
            this.CloseSqlConnection();
        }

        /// <summary>
        /// Overwrites the descriptor and JSON without changing TimestampUTC.
        /// </summary>
        public void SetItemMetadata(string itemID, string descriptor, string jsonToSave)
        {
            var arguments = new List<SQLParameter>();
            arguments.Add(new SQLParameter { Key = "@ItemID", Value = itemID, DbType = SqlDbType.VarChar });
            arguments.Add(new SQLParameter { Key = "@Descriptor", Value = descriptor, DbType = SqlDbType.VarChar });
            arguments.Add(new SQLParameter { Key = "@JsonToSave", Value = jsonToSave, DbType = SqlDbType.VarChar });
            this.RunSqlCommand(this._setItemMetadata, arguments).Close();
            this.CloseSqlConnection();
        }
        #endregion

        /// <summary>
        /// Same query as LoadItem, but the bytes go into a new MemoryStream owned by the caller.
        /// The stream is empty when there is no content.
        /// </summary>
        public Stream LoadItemFileContent(string id)
        {
            byte[] content = null;
            Stream destinationStream = new MemoryStream();

            var arguments = new List<SQLParameter>();
            arguments.Add(new SQLParameter { Key = "@ItemID", Value = id, DbType = SqlDbType.VarChar });
            var reader = this.RunSqlCommand(this._loadItem, arguments);

            while (reader.Read())
            {
                content = reader.GetValue(0) as byte[];
            }

            // Close the reader, this is needed in order to close the sql connection
            reader.Close();

            // Close sql connection
            this.CloseSqlConnection();

            if (content != null)
                destinationStream.Write(content, 0, content.Length);
            // Rewinds the stream so the caller reads from the first byte written.
            destinationStream.Position = 0;
            return destinationStream;
        }
    }
}
