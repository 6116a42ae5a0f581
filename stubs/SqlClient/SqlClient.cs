// Stand-in for SQL Server and its client System.Data.SqlClient, which these machines can't have.
// It keeps the members the project calls and hands the work to SQLite (Microsoft.Data.Sqlite)
// in-process: a connection opens the file named after its Initial Catalog ("OfficeDemo" ->
// OfficeDemo.db) in the working directory. No credentials are checked. It takes in the T-SQL the
// project sends that SQLite reads otherwise: DROP TABLE dbo.X, DEFAULT NEWID(), UNIQUEIDENTIFIER
// columns that compare regardless of case, and 'yyyyMMdd HH:mm:ss' datetime literals.
using System;
using System.Data.Common;
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{
    public sealed class SqlConnection
    {
        internal readonly SqliteConnection mInner;

        public SqlConnection(String connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            SqliteConnectionStringBuilder sqlite = new SqliteConnectionStringBuilder();
            sqlite.DataSource = (String)builder["Initial Catalog"] + ".db";
            sqlite.Pooling = false;
            mInner = new SqliteConnection(sqlite.ToString());
        }

        public void Open()
        {
            mInner.Open();
            mInner.CreateFunction("NEWID", () => Guid.NewGuid().ToString());
        }

        public void Close()
        {
            mInner.Close();
        }

        public SqlTransaction BeginTransaction()
        {
            return new SqlTransaction(mInner.BeginTransaction());
        }
    }

    public sealed class SqlTransaction
    {
        internal readonly SqliteTransaction mInner;

        internal SqlTransaction(SqliteTransaction aInner)
        {
            mInner = aInner;
        }

        public void Commit()
        {
            mInner.Commit();
        }

        public void Rollback()
        {
            mInner.Rollback();
        }
    }

    public sealed class SqlParameter
    {
        internal readonly String mName;
        internal readonly Object mValue;

        /// <summary>
        /// Unlike SqlClient, which refuses a SqlParameter already held by another command's
        /// collection, this stub keeps only the name and value, so one instance can be added to
        /// several commands without error.
        /// </summary>
        public SqlParameter(String parameterName, Object value)
        {
            mName = parameterName;
            mValue = value;
        }
    }

    public sealed class SqlParameterCollection
    {
        private readonly SqliteParameterCollection mInner;

        internal SqlParameterCollection(SqliteParameterCollection aInner)
        {
            mInner = aInner;
        }

        public void AddRange(SqlParameter[] values)
        {
            foreach (SqlParameter parameter in values)
                mInner.AddWithValue(parameter.mName, parameter.mValue);
        }
    }

    public sealed class SqlCommand
    {
        private readonly SqliteCommand mInner;

        public SqlParameterCollection Parameters { get; }

        public SqlCommand(String cmdText, SqlConnection connection)
            : this(cmdText, connection, null)
        {
        }

        public SqlCommand(String cmdText, SqlConnection connection, SqlTransaction transaction)
        {
            mInner = connection.mInner.CreateCommand();
            mInner.CommandText = FromTransactSql(cmdText);
            mInner.Transaction = (transaction == null) ? null : transaction.mInner;
            Parameters = new SqlParameterCollection(mInner.Parameters);
        }

        public int ExecuteNonQuery()
        {
            return mInner.ExecuteNonQuery();
        }

        public SqlDataReader ExecuteReader()
        {
            return new SqlDataReader(mInner.ExecuteReader());
        }

        // Rewrites the T-SQL forms the project sends into the ones SQLite reads.
        private static String FromTransactSql(String aText)
        {
            String text = Regex.Replace(aText, @"\bdbo\.", "");
            text = Regex.Replace(text, @"\bUNIQUEIDENTIFIER\b", "UNIQUEIDENTIFIER COLLATE NOCASE", RegexOptions.IgnoreCase);
            return Regex.Replace(text, @"\bDEFAULT\s+NEWID\(\)", "DEFAULT (NEWID())", RegexOptions.IgnoreCase);
        }
    }

    public sealed class SqlDataReader
    {
        private readonly SqliteDataReader mInner;

        internal SqlDataReader(SqliteDataReader aInner)
        {
            mInner = aInner;
        }

        public bool IsClosed
        {
            get { return mInner.IsClosed; }
        }

        public bool Read()
        {
            return mInner.Read();
        }

        public void Close()
        {
            mInner.Close();
        }

        public Guid GetGuid(int i)
        {
            return Guid.Parse(mInner.GetString(i));
        }

        public String GetString(int i)
        {
            return mInner.GetString(i);
        }

        public int GetInt32(int i)
        {
            return mInner.GetInt32(i);
        }

        public bool GetBoolean(int i)
        {
            return mInner.GetBoolean(i);
        }

        public DateTime GetDateTime(int i)
        {
            DateTime value;
            if (DateTime.TryParseExact(mInner.GetString(i), "yyyyMMdd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out value))
                return value;
            return mInner.GetDateTime(i);
        }
    }
}
