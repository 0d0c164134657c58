// Stand-in for the Windows Task Scheduler enums (Microsoft.Win32.TaskScheduler): the members the project uses.
using System;

namespace Microsoft.Win32.TaskScheduler
{
    public enum TaskTriggerType { Time = 1, Daily = 2, Weekly = 3, MonthlyDOW = 5, Logon = 9 }

    [Flags]
    public enum DaysOfTheWeek : short { Sunday = 1, Monday = 2, Tuesday = 4, Wednesday = 8, Thursday = 16, Friday = 32, Saturday = 64, AllDays = 127 }

    [Flags]
    public enum WhichWeek : short { FirstWeek = 1, SecondWeek = 2, ThirdWeek = 4, FourthWeek = 8, LastWeek = 16 }

    public enum TaskLogonType { None, Password, S4U, InteractiveToken, Group, ServiceAccount }

    public enum TaskRunLevel { LUA, Highest }

    public enum TaskCreation { Create = 2, Update = 4, CreateOrUpdate = 6 }

    public enum TaskCompatibility { V1, AT, V2 }
}
