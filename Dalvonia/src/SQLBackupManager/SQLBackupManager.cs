using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using Dalvonia.CommonTypes;
using SharedLib;

namespace Dalvonia.SQLBackupManager
{
    /// <summary>
    /// Runs the queued SQL Server backup jobs one after another on its own thread. A job's settings (its server,
    /// optional SQL login and databases) are its Job element in the SQL job settings file:
    /// &lt;SQLJobs&gt;&lt;Job ID="..." Server="..." [UserName="..." Password="..."]&gt;&lt;Database&gt;name&lt;/Database&gt;...&lt;/Job&gt;&lt;/SQLJobs&gt;.
    /// Each database is backed up into the SQL backup cache folder; its pending row is flagged and removed once
    /// the server has made the backup, and kept when it fails or the agent ends first (the next start takes it up).
    /// </summary>
    public class SQLBackupManager
    {
        static readonly Queue<Job> _jobs = new Queue<Job>();
        static Thread _runner;

        public static void AddJobtoQ(Job job)
        {
            lock (_jobs)
            {
                _jobs.Enqueue(job);
                if (_runner != null)
                    return;
                _runner = new Thread(RunJobs) { Name = "SQLBackupManager", IsBackground = true };
                _runner.Start();
            }
        }

        /// <summary>
        /// The scheduled task's argument, "-" + base64 of the UTF-8 text "-BackupSQL &lt;JobID&gt; -SQLType &lt;n&gt;":
        /// one pending row is written for each database of the job. False (logged) for a malformed argument.
        /// </summary>
        public static bool bAddPendingJob(string sArgument)
        {
            string[] parts;
            try
            {
                parts = Encoding.UTF8.GetString(Convert.FromBase64String(sArgument.Substring(1))).Split(' ');
                if (parts.Length != 4 || parts[0] != "-BackupSQL" || parts[2] != "-SQLType")
                    throw new FormatException("not a -BackupSQL <JobID> -SQLType <n> argument");
                int.Parse(parts[3]);
            }
            catch (Exception ex)
            {
                CoreStaticMembers.ologger.LogException("SQLBackupManager --- malformed SQL backup argument " + sArgument, ex);
                return false;
            }
            XmlElement settings = GetJobSettings(parts[1]);
            if (settings == null)
                return false;
            int type = int.Parse(parts[3]);
            foreach (XmlNode database in settings.SelectNodes("Database"))
                SQLPendingBackups.Instance().InsertRow(SQLPendingBackups.CalculateHash(parts[1], type, database.InnerText).ToString(), parts[1], type);
            return true;
        }

        static void RunJobs()
        {
            while (true)
            {
                Job job;
                lock (_jobs)
                {
                    if (_jobs.Count == 0)
                    {
                        _runner = null;
                        return;
                    }
                    job = _jobs.Dequeue();
                }
                XmlElement settings = GetJobSettings(job.JobID);
                if (settings == null)
                    continue;
                foreach (XmlNode database in settings.SelectNodes("Database"))
                    BackupDatabase(job, settings, database.InnerText);
            }
        }

        static XmlElement GetJobSettings(string jobId)
        {
            string path = Settings.GetInstance()._DalvoniaPaths.SQLJobSettingsPath;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(path);
                XmlElement job = doc.SelectNodes("SQLJobs/Job").Cast<XmlElement>().FirstOrDefault(e => e.GetAttribute("ID") == jobId);
                if (job == null)
                    CoreStaticMembers.ologger.LogError("SQLBackupManager --- no SQL job " + jobId + " in " + path);
                return job;
            }
            catch (Exception ex)
            {
                CoreStaticMembers.ologger.LogException("SQLBackupManager --- failed reading the SQL job settings " + path, ex);
                return null;
            }
        }

        static void BackupDatabase(Job job, XmlElement settings, string database)
        {
            string statement = job.BkpType == SharedClass.BackupType.Trans ? "BACKUP LOG @Database TO DISK = @BackupFile"
                : job.BkpType == SharedClass.BackupType.Diff ? "BACKUP DATABASE @Database TO DISK = @BackupFile WITH DIFFERENTIAL"
                : "BACKUP DATABASE @Database TO DISK = @BackupFile";
            string backupFile = Path.Combine(Settings.GetInstance()._DalvoniaPaths.SQLBackupCacheDirectory, job.JobID,
                database + "_" + job.BkpType + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".bak");
            SqlConnectionStringBuilder connection = new SqlConnectionStringBuilder { DataSource = settings.GetAttribute("Server") };
            if (settings.HasAttribute("UserName"))
            {
                connection.UserID = settings.GetAttribute("UserName");
                connection.Password = settings.GetAttribute("Password");
            }
            else
                connection.IntegratedSecurity = true;
            using (SqlCommand command = new SqlCommand(statement))
            {
                command.Parameters.AddWithValue("@Database", database);
                command.Parameters.AddWithValue("@BackupFile", backupFile);
                command.CommandTimeout = 0;
                CoreStaticMembers.ologger.LogToFile("SQLBackupManager --- SQL backup of job " + job.JobID + " (" + job.BkpType + ") on "
                    + connection.DataSource + ": " + statement + "; @Database = " + database + ", @BackupFile = " + backupFile);
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(backupFile));
                    using (SqlConnection sqlConnection = new SqlConnection(connection.ConnectionString))
                    {
                        sqlConnection.Open();
                        command.Connection = sqlConnection;
                        command.ExecuteNonQuery();
                    }
                    SQLPendingBackups.Instance().FlagRow(job.JobID, (int)job.BkpType, database);
                    SQLPendingBackups.Instance().RemoveRow(job.JobID, (int)job.BkpType, database);
                    CoreStaticMembers.ologger.LogToFile("SQLBackupManager --- backed up " + database + " into " + backupFile);
                }
                catch (Exception ex)
                {
                    CoreStaticMembers.ologger.LogException("SQLBackupManager --- SQL backup of " + database + " failed; the job stays pending", ex);
                }
            }
        }
    }
}
