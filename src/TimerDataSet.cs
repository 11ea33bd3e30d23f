using System;
using System.Data;

namespace MultiprojectTimer
{
    /// <summary>
    /// Typed dataset of the projects (Task) and their work log (Log)
    /// </summary>
    public class TimerDataSet : DataSet
    {
        public TimerDataSet()
        {
            DataSetName = "TimerDataSet";
            Tables.Add(Task);
            Tables.Add(Log);
            // TaskForm reads this as the first child relation of the Task table.
            Relations.Add("Task_Log", Task.Columns["TaskNo"], Log.Columns["TaskNo"]);
        }

        /// <summary>
        /// The projects
        /// </summary>
        public TaskDataTable Task { get; } = new TaskDataTable();

        /// <summary>
        /// The work log of all projects
        /// </summary>
        public LogDataTable Log { get; } = new LogDataTable();

        /// <summary>
        /// Table of projects: TaskNo (auto-increment key) and Name
        /// </summary>
        public class TaskDataTable : DataTable
        {
            public TaskDataTable() : base("Task")
            {
                DataColumn no = Columns.Add("TaskNo", typeof(int));
                no.AutoIncrement = true;
                no.AutoIncrementSeed = 1;
                PrimaryKey = new DataColumn[] { no };
                Columns.Add("Name", typeof(string));
            }

            /// <summary>
            /// Add a new project
            /// </summary>
            /// <param name="name">project name</param>
            /// <returns>the new row</returns>
            public TaskRow AddTaskRow(string name)
            {
                TaskRow r = (TaskRow)NewRow();
                r.Name = name;
                Rows.Add(r);
                return r;
            }

            protected override Type GetRowType()
            {
                return typeof(TaskRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new TaskRow(builder);
            }
        }

        /// <summary>
        /// Table of log entries: TaskNo, StartedAt and Minutes
        /// </summary>
        public class LogDataTable : DataTable
        {
            public LogDataTable() : base("Log")
            {
                Columns.Add("TaskNo", typeof(int));
                Columns.Add("StartedAt", typeof(DateTime));
                Columns.Add("Minutes", typeof(int));
            }

            /// <summary>
            /// Add a new log entry to a project
            /// </summary>
            /// <param name="task">the project</param>
            /// <param name="startedAt">when the work started</param>
            /// <param name="minutes">minutes worked</param>
            /// <returns>the new row</returns>
            public LogRow AddLogRow(TaskRow task, DateTime startedAt, int minutes)
            {
                LogRow r = (LogRow)NewRow();
                r["TaskNo"] = task.TaskNo;
                r.StartedAt = startedAt;
                r.Minutes = minutes;
                Rows.Add(r);
                return r;
            }

            protected override Type GetRowType()
            {
                return typeof(LogRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new LogRow(builder);
            }
        }

        /// <summary>
        /// A project
        /// </summary>
        public class TaskRow : DataRow
        {
            internal TaskRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int TaskNo
            {
                get { return (int)this["TaskNo"]; }
            }

            public string Name
            {
                get { return (string)this["Name"]; }
                set { this["Name"] = value; }
            }
        }

        /// <summary>
        /// A log entry
        /// </summary>
        public class LogRow : DataRow
        {
            internal LogRow(DataRowBuilder builder) : base(builder)
            {
            }

            public DateTime StartedAt
            {
                get { return (DateTime)this["StartedAt"]; }
                set { this["StartedAt"] = value; }
            }

            public int Minutes
            {
                get { return (int)this["Minutes"]; }
                set { this["Minutes"] = value; }
            }
        }
    }
}
