/*
 * Runs SQL against SQLite database files through connections shared per file path. A static,
 * lock-guarded dictionary hands out one reference-counted DbConnection per path; each SQLiteAccess
 * takes a reference in its constructor and returns it in Dispose, and the last release closes the
 * connection. Every command runs inside that connection's single transaction, which is begun on
 * first use and shared by all instances on the path, so writes persist only after some instance
 * calls Commit. After Dispose, the query methods throw a Parameter error.
 */
using System;
using System.Collections.Generic;

using System.Data.SQLite;
using System.Data;

using Sharp.RenbeTix.ElnoVo;

namespace Sharp.RenbeTix.SHPenDataAccess
{
    class SQLiteAccess : IDisposable
    {
        protected string path;
        protected DbConnection dbConnection;
        protected IDataReader reader;

        /// <summary>
        /// Callers must pair each OpenConnection with one ReleaseConnection for the same path.
        /// Opening a path already present increments its count, while a new DbConnection starts at
        /// 1; releasing at count 1 disposes and removes the entry, so the next open creates a fresh
        /// connection. Releasing an unknown path does nothing.
        /// </summary>
        protected class DbConnectionDictionary : Dictionary<string, DbConnection>
        {
            public DbConnection OpenConnection(string path)
            {
                // Locking the dictionary serializes lookup, counting and removal, so two threads
                // cannot both create a connection for one path.
                lock (this)
                {
                    DbConnection con = null;
                    TryGetValue(path, out con);
                    if (con != null)
                    {
                        con.ReferenceCnt++;
                    }
                    else
                    {
                        con = new DbConnection(path);
                        Add(path, con);
                    }

                    return con;
                }
            }

            public void ReleaseConnection(string path)
            {
                lock (this)
                {
                    DbConnection con = null;
                    TryGetValue(path, out con);

                    if (con != null)
                    {
                        con.ReferenceCnt--;
                        if (con.ReferenceCnt <= 0)
                        {
                            con.Dispose();
                            Remove(path);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// コネクションオブジェクトディクショナリ
        /// </summary>
        protected static DbConnectionDictionary connections = new DbConnectionDictionary();

        protected class DbConnection : IDisposable
        {
            public int ReferenceCnt { get; set; }

            public SQLiteConnection Connection { get; private set; }
            private SQLiteTransaction _transaction;
            /// <summary>
            /// Begins a ReadCommitted transaction on first access and returns that same one until
            /// Commit clears it, so every command built by GetDbCommand joins it.
            /// </summary>
            public SQLiteTransaction Transaction
            {
                get
                {
                    lock (this)
                    {
                        if (_transaction == null)
                        {
                            _transaction = Connection.BeginTransaction(IsolationLevel.ReadCommitted);
                        }

                        return _transaction;
                    }
                }
            }

            public DbConnection(string path)
            {
                this.ReferenceCnt = 1;
                // Opens the file immediately with SQLite format version 3; an open failure throws
                // from the constructor before OpenConnection adds the entry.
                string param = string.Format("Data Source={0};Version=3", path);
                Connection = new SQLiteConnection(param);
                Connection.Open();
            }

            /// <summary>
            /// Does nothing when no transaction has been started. The finally block disposes and
            /// clears the transaction on success and on failure alike, so the next command begins a
            /// new one.
            /// </summary>
            public void Commit()
            {
                lock (this)
                {
                    if (_transaction != null)
                    {
                        try
                        {
                            _transaction.Commit();
                        }
                        catch (Exception e)
                        {
                            // A failed commit is logged and rolled back, then rethrown so the
                            // caller learns that nothing was saved; a failed rollback is only
                            // logged.
                            SHPenException.Get(e);
                            try
                            {
                                _transaction.Rollback();
                            }
                            catch (Exception rolle)
                            {
                                SHPenException.Get(rolle);
                            }
                            throw;
                        }
                        finally
                        {
                            _transaction.Dispose();
                            _transaction = null;
                        }
                    }
                }
            }

            /// <summary>
            /// An uncommitted transaction is disposed here without being committed, before the
            /// connection is closed.
            /// </summary>
            public void Dispose()
            {
                if (_transaction != null)
                {
                    _transaction.Dispose();
                    _transaction = null;
                }
                if (Connection != null)
                {
                    Connection.Dispose();
                    Connection = null;
                }
            }
        }


        public SQLiteAccess(string path)
        {
            this.path = path;
            dbConnection = connections.OpenConnection(this.path);
        }

        protected IDbCommand GetDbCommand(DbConnection connection, string query, Dictionary<string, object> condition = null, Dictionary<string, object> parameters = null)
        {
            IDbCommand cmd = null;
            if (connection != null)
            {
                cmd = new SQLiteCommand(connection.Connection);
                cmd.CommandText = query;
                cmd.Transaction = connection.Transaction;
                if (condition != null)
                {
                    foreach (string key in condition.Keys)
                    {
                        IDbDataParameter param = cmd.CreateParameter();
                        param.ParameterName = "@" + SQLiteAccess.WhereMark + key;
                        param.Value = condition[key];
                        cmd.Parameters.Add(param);
                    }
                }
                if (parameters != null)
                {
                    foreach (string key in parameters.Keys)
                    {
                        IDbDataParameter param = cmd.CreateParameter();
                        param.ParameterName = "@" + key;
                        param.Value = parameters[key];
                        cmd.Parameters.Add(param);
                    }
                }
            }
            else
            {
                throw new SHPenException(SHPenException.Errors.DBAccess);
            }

            return cmd;
        }



        public void Execute(string query)
        {
            if (IsParamError())
            {
                throw new SHPenException(SHPenException.Errors.Parameter);
            }

            using (IDbCommand cmd = GetDbCommand(dbConnection, query))
            {
                cmd.ExecuteNonQuery();
            }
        }

        public object Scalar(string query, Dictionary<string, object> condition = null)
        {
            if (IsParamError())
            {
                throw new SHPenException(SHPenException.Errors.Parameter);
            }
            object value;
            using (IDbCommand cmd = GetDbCommand(dbConnection, query, condition))
            {
                value = cmd.ExecuteScalar();
            }
            return value;
        }

        public void Insert(string query, Dictionary<string, object> parameters = null, Dictionary<string, object> condition = null)
        {
            if (IsParamError())
            {
                throw new SHPenException(SHPenException.Errors.Parameter);
            }

            using (IDbCommand cmd = GetDbCommand(dbConnection, query, condition, parameters))
            {
                cmd.ExecuteNonQuery();
            }
        }

        public void Update(string query, Dictionary<string, object> parameters = null, Dictionary<string, object> condition = null)
        {
            if (IsParamError())
            {
                throw new SHPenException(SHPenException.Errors.Parameter);
            }

            using (IDbCommand cmd = GetDbCommand(dbConnection, query, condition, parameters))
            {
                cmd.ExecuteNonQuery();
            }
        }

        public void Delete(string query, Dictionary<string, object> condition = null)
        {
            if (IsParamError())
            {
                throw new SHPenException(SHPenException.Errors.Parameter);
            }

            using (IDbCommand cmd = GetDbCommand(dbConnection, query, condition))
            {
                cmd.ExecuteNonQuery();
            }
        }


        public const string WhereMark = "w_";
        /// <summary>
        /// Iterator: nothing, including the parameter check, runs until enumeration starts. Each
        /// step yields the same reader positioned on the next row, so values must be read before
        /// moving on. After the last row the reader is disposed; if enumeration stops early the
        /// command is still disposed, and the reader field is cleaned up later by Dispose.
        /// </summary>
        public IEnumerable<IDataRecord> DataReader(string query, Dictionary<string, object> condition = null)
        {
            if (IsParamError())
            {
                throw new SHPenException(SHPenException.Errors.Parameter);
            }

            using (IDbCommand cmd = GetDbCommand(dbConnection, query, condition))
            {
                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    yield return reader;
                }
                reader.Dispose();
                reader = null;
            }
        }

        /// <summary>
        /// After Dispose this silently does nothing instead of throwing like the query methods.
        /// </summary>
        public void Commit()
        {
            if (!IsParamError())
            {
                dbConnection.Commit();
            }
        }

        private bool IsParamError()
        {
            if (dbConnection == null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Clearing dbConnection before the release keeps a second Dispose from releasing the
        /// shared reference twice. Uncommitted work stays in the shared transaction until the
        /// connection's last reference is released.
        /// </summary>
        public void Dispose()
        {
            if (reader != null)
            {
                reader.Dispose();
                reader = null;
            }
            if (dbConnection != null)
            {
                dbConnection = null;
                connections.ReleaseConnection(path);
            }
        }
    }


}
