// Stand-in for Microsoft.Win32.TaskScheduler.TaskFolder (the Windows Task Scheduler): the registered tasks, one
// "<name>.xml" file each in a folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Microsoft.Win32.TaskScheduler
{
    public class TaskFolder
    {
        readonly string _path;

        internal TaskFolder(string path)
        {
            _path = path;
        }

        string FileOf(string name) => Path.Combine(_path, name + ".xml");

        public Task RegisterTaskDefinition(string path, TaskDefinition definition, TaskCreation createType, string userId, string password, TaskLogonType logonType)
        {
            if (File.Exists(FileOf(path)) ? createType == TaskCreation.Create : createType == TaskCreation.Update)
                throw new InvalidOperationException("Task " + path + (createType == TaskCreation.Create ? " already exists" : " does not exist"));
            definition.Principal.LogonType = logonType;
            return Task.Create(FileOf(path), path, definition);
        }

        public void DeleteTask(string name, bool exceptionOnNotExists = true)
        {
            if (File.Exists(FileOf(name)))
                File.Delete(FileOf(name));
            else if (exceptionOnNotExists)
                throw new FileNotFoundException("Task " + name + " does not exist");
        }

        /// <summary>
        /// The tasks whose names the filter matches; a null filter gives every task.
        /// </summary>
        public List<Task> GetTasks(Regex filter = null)
        {
            if (!Directory.Exists(_path))
                return new List<Task>();
            return Directory.GetFiles(_path, "*.xml").OrderBy(f => f, StringComparer.Ordinal).Select(Task.Load)
                .Where(t => filter == null || filter.IsMatch(t.Name)).ToList();
        }

        internal Task GetTask(string name) => File.Exists(FileOf(name)) ? Task.Load(FileOf(name)) : null;
    }
}
