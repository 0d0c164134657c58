/*
 * Keeps a SQLite table of pending SQL backup jobs, one row per hash of job ID, backup type and
 * database name, and reaches it through one shared connection held by a lazily created instance.
 * InsertRow adds or replaces a row as unfinished. FlagRow marks a row finished, and RemoveRow
 * deletes the requested row together with every finished row. RetrieveAllPendingJobs pushes each
 * unfinished job into SQLBackupManager's queue. Commands on the connection run under the static
 * TableLock, and DestroyedInstance closes the connection so the next Instance call reopens the
 * file.
 */
using System;
using System.Threading;
using ZetaLongPaths;
using System.Data.SQLite;
using Dalvonia.SQLBackupManager;
using Dalvonia.CommonTypes;
using SharedLib;


namespace Dalvonia.SQLBackupManager
{
    public class SQLPendingBackups
    {
        #region METHODS

        /// <summary>
        /// Leaves myConnection null; only the private constructor, reached through Instance, opens
        /// the database.
        /// </summary>
        public SQLPendingBackups() {}
        /// <summary>
        /// Opens the connection first, then creates the Jobs table only if the file exists at that
        /// point. An exception from opening or creating is logged, not thrown, so the instance is
        /// still built and cached, possibly with a null or unopened connection.
        /// </summary>
        private SQLPendingBackups(string pendingBackupsFile)
        {
            SQLiteConnectionStringBuilder connectionString = new SQLiteConnectionStringBuilder();
            connectionString.DataSource = pendingBackupsFile;

            try
            {
                myConnection = new SQLiteConnection(connectionString.ConnectionString);
                myConnection.Open();

                if (ZlpIOHelper.FileExists(pendingBackupsFile))
                    CreateTable();
            } catch (Exception ex) { CoreStaticMembers.ologger.LogException(ex.Message, ex); }
         }

        /// <summary>
        /// Creates the instance on the first call from the path in Settings, under padlock so
        /// concurrent first calls open only one connection; later calls return the cached instance
        /// until DestroyedInstance clears it.
        /// </summary>
        public static SQLPendingBackups Instance()
        {
            lock (padlock)
            {
                if (instance != null)
                    return instance;

                instance = new SQLPendingBackups(Settings.GetInstance()._DalvoniaPaths.PendingSQLBackupDBPath);
                return instance;
            }
        }
        /// <summary>
        /// Closes the cached instance's connection and clears it without taking padlock; the next
        /// Instance() opens a new connection.
        /// </summary>
        public static void DestroyedInstance()
        {
            instance?.myConnection?.Dispose();
            instance = null;
        }

        private void CreateTable()
        {            
            try
            {
                // IF NOT EXISTS makes repeated opens harmless; HashKey as primary key is what lets
                // InsertRow replace a row with the same key.
                new SQLiteCommand("CREATE TABLE IF NOT EXISTS Jobs (HashKey TEXT PRIMARY KEY, JobID TEXT, BackupType INT, InsertionDate TEXT, Finished INT)", myConnection).ExecuteNonQuery();
            } catch (Exception ex) { CoreStaticMembers.ologger.LogException(ex.Message, ex); }
            
        }


        /// <summary>
        /// The three values are joined with underscores before hashing, e.g. job "J1", type 2,
        /// database "Sales" hash the string "J1_2_Sales". FlagRow and RemoveRow compare the decimal
        /// ToString form of the UInt64 with HashKey, so InsertRow callers need to pass that same
        /// form.
        /// </summary>
        public static ulong CalculateHash(string JobID, int BkpType, string DatabaseName)
        {
            return Convert.ToUInt64(HashGenerator.sComputeHashForString(JobID + "_" + BkpType + "_" + DatabaseName, false));
        }

        public void InsertRow(string HashKey, string JobID, int BackupType)
        {
            lock (TableLock)
            {
                try
                {
                    int FlagFinished = 0;

                    // Written in the form SQLite's DateTime() reads, so RetrieveAllPendingJobs
                    // orders the rows by it.
                    string dateTimeNow = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");

                    // OR REPLACE on the HashKey primary key means inserting a job again overwrites
                    // its row, resetting Finished to 0 and the date to now.
                    SQLiteCommand insertCmd = new SQLiteCommand("INSERT or REPLACE into  Jobs (HashKey, JobID, BackupType, InsertionDate, Finished) VALUES " +
                        "(@HashKey, @JobID, @BackupType, @InsertionDate, @Finished)", myConnection);

                    insertCmd.Connection = myConnection;

                    insertCmd.Parameters.Add(new SQLiteParameter("@HashKey", HashKey));
                    insertCmd.Parameters.Add(new SQLiteParameter("@JobID", JobID));
                    insertCmd.Parameters.Add(new SQLiteParameter("@BackupType", BackupType));
                    insertCmd.Parameters.Add(new SQLiteParameter("@InsertionDate", dateTimeNow));
                    insertCmd.Parameters.Add(new SQLiteParameter("@Finished", FlagFinished));

                    insertCmd.ExecuteNonQuery();
                }
                catch (Exception ex) { CoreStaticMembers.ologger.LogException(ex.Message, ex); }
            }
                      
        }
        /// <summary>
        /// Runs under TableLock without a try block, so a database error here reaches the caller.
        /// </summary>
        public void FlagRow(string ID, int backupType, string DatabaseName)
        {
            int FlagFinished = 1;
            string HashKey = CalculateHash(ID, backupType, DatabaseName).ToString();
                   
            // The command is built outside the lock; an unknown HashKey updates no rows and raises
            // nothing.
            SQLiteCommand updateCmd = new SQLiteCommand("UPDATE Jobs SET [Finished]=$Finished WHERE [HashKey]=$HashKey",myConnection);
            updateCmd.Parameters.AddWithValue("$HashKey", HashKey);
            updateCmd.Parameters.AddWithValue("$Finished", FlagFinished);

            lock (TableLock)
                updateCmd.ExecuteNonQuery();
        }

        /// <summary>
        /// The count and the delete run under one TableLock, so no other thread changes the table in
        /// between.
        /// </summary>
        public void RemoveRow(string ID, int backupType, string DatabaseName)
        {
            string HashKey = "";
            int nCount = 0;
            lock (TableLock)
            {
                try
                {
                    HashKey = CalculateHash(ID, backupType, DatabaseName).ToString();
                    SQLiteCommand cmdCount = new SQLiteCommand("SELECT COUNT(*) FROM Jobs WHERE [HashKey]=$HashKey", myConnection);
                    cmdCount.Parameters.AddWithValue("$HashKey", HashKey);

                    // If the count fails it is logged and nCount stays 0, so nothing is deleted.
                    nCount = Convert.ToInt32(cmdCount.ExecuteScalar());
                }
                catch (Exception ex) { CoreStaticMembers.ologger.LogException(ex.Message, ex); }

                if (nCount > 0)
                {
                    try
                    {
                        int FlaggedFinished = 1;
                        // Besides the requested row this removes every row flagged finished by
                        // FlagRow, but only when the requested key exists.
                        SQLiteCommand delete = new SQLiteCommand("DELETE FROM Jobs WHERE [HashKey]=$HashKey OR [Finished]=$Finished", myConnection);
                        delete.Parameters.AddWithValue("$HashKey", HashKey);
                        delete.Parameters.AddWithValue("$Finished", FlaggedFinished);

                        delete.ExecuteNonQuery();
                    } catch (Exception ex) { CoreStaticMembers.ologger.LogException(ex.Message, ex); }
                }
            }
            
        }

        /// <summary>
        /// Each job and backup type with an unfinished row is queued once, the most recently inserted
        /// first.
        /// </summary>
        public void RetrieveAllPendingJobs()
        {
            // TableLock is held for the whole read, including each AddJobtoQ call; exceptions from
            // the query or reader are not caught here.
            lock (TableLock)
            using (SQLiteCommand select = new SQLiteCommand("SELECT JobID, BackupType from Jobs WHERE Finished = 0 GROUP BY JobID, BackupType ORDER BY MAX(DateTime(InsertionDate)) DESC", myConnection))
            using (SQLiteDataReader reader = select.ExecuteReader())
            while (reader.Read())
            {
                Job job = new Job();
                job.JobID =  reader.GetString(reader.GetOrdinal("JobID"));
                // BackupType is stored as the enum's integer value and cast back.
                job.BkpType = (SharedClass.BackupType)reader.GetInt32(reader.GetOrdinal("BackupType"));
                
                SQLBackupManager.AddJobtoQ(job);
            }
        }


        #endregion

        #region FIELDS

        private static Mutex SyncLock = new Mutex();
        private static SQLPendingBackups instance = null;
        private static readonly object padlock = new object();
        /// <summary>
        /// Guards every command on the one shared myConnection; padlock guards only instance
        /// creation.
        /// </summary>
        private static readonly object TableLock = new object();

        /// <summary>
        /// Public and shared by all users of the instance; null when built by the public
        /// constructor.
        /// </summary>
        public SQLiteConnection myConnection;

        #endregion
    }
}
