/*
 * Checks CrmTask's user-task state changes, the object-status updates and the removal of users
 * from a task, reading results back through Db.
 */
using System;
using System.Data;
using System.Data.Common;
using Dorbedex.DAL;
using Xunit;

namespace Dorbedex.Tests
{
    public class CrmTaskTests
    {
        [Fact]
        public void TaskIsDoneOnceEveryUsersPartIsFinished()
        {
            Db.Run("conn", "insert into tcrm_task (tcrm_taskid, state) values (201, 0)",
                "insert into tcrm_usertask (taskid, userid, state) values (201, 1, 0), (201, 2, 0)");
            // User 1's part goes to state 1. The plan time is parsed from the string, a begin time
            // is stamped, and the task itself becomes state 1.
            CrmTask.TaskState(201, 1, 1, "", "2026-12-01 08:30:00");
            DataTable user = Db.Table("select state, plantime, begintime from tcrm_usertask where taskid=201 and userid=1");
            Assert.Equal("1", user.Rows[0][0].ToString());
            Assert.Equal(new DateTime(2026, 12, 1, 8, 30, 0), user.Rows[0][1]);
            Assert.NotEqual(DBNull.Value, user.Rows[0][2]);
            Assert.Equal("1", Db.Value("select state from tcrm_task where tcrm_taskid=201"));
            // An impossible day (32) is rejected by the database as a DbException.
            Assert.ThrowsAny<DbException>(() => CrmTask.TaskState(201, 2, 1, "", "2026-12-32 08:30:00"));

            // The task stays at 1 while user 2 is unfinished. It reaches 2 only once every user's
            // row is at 2, and both rows then carry an end time.
            CrmTask.TaskState(201, 1, 2, "", null);
            Assert.Equal("1", Db.Value("select state from tcrm_task where tcrm_taskid=201"));
            CrmTask.TaskState(201, 2, 2, "", null);
            Assert.Equal("2", Db.Value("select state from tcrm_task where tcrm_taskid=201"));
            Assert.Equal("2", Db.Value("select count(endtime) from tcrm_usertask where taskid=201 and state=2"));
        }

        [Fact]
        public void TaskObjSetsTheStatusOfTheTasksObject()
        {
            Db.Run("conn", "insert into tcrm_task (tcrm_taskid, objecttype, objectid) values (211, 2, 211), (212, 3, 212), (213, 4, 213)",
                "insert into tcrm_service values (211, 0), (214, 0)",
                "insert into tcrm_complain values (212, 0)",
                "insert into tcrm_repair values (213, 0)");
            // TaskObj returns the task's objecttype. Type 2 sets the status on tcrm_service, type
            // 3 on tcrm_complain and type 4 on tcrm_repair. An unknown task (219) gives -1.
            Assert.Equal(2, CrmTask.TaskObj(211, 1));
            Assert.Equal(3, CrmTask.TaskObj(212, 2));
            Assert.Equal(4, CrmTask.TaskObj(213, 3));
            Assert.Equal(-1, CrmTask.TaskObj(219, 1));
            Assert.Equal("2", Db.Value("select status from tcrm_service where tcrm_serviceid=211"));
            // Only the service row named by the task's objectid changes.
            Assert.Equal("0", Db.Value("select status from tcrm_service where tcrm_serviceid=214"));
            Assert.Equal("3", Db.Value("select status from tcrm_complain where tcrm_complainid=212"));
            Assert.Equal("4", Db.Value("select status from tcrm_repair where tcrm_repairid=213"));
        }

        [Fact]
        public void UserTaskDelRemakesTheNamesOrDeletesTheTask()
        {
            Db.Run("conn", "insert into tcrm_task (tcrm_taskid, state, username) values (221, 1, '张三,李四,王五')",
                "insert into tmes_user values (221, '张三'), (222, '李四'), (223, '王五')",
                "insert into tcrm_usertask (taskid, userid, state) values (221, 221, 0), (221, 222, 0), (221, 223, 0)");
            // Removing user 222 deletes that user's row and rebuilds username from the remaining
            // users' names in tmes_user. The name order is not fixed, hence the sort.
            CrmTask.UserTaskDel(221, 222);
            string[] names = Db.Value("select username from tcrm_task where tcrm_taskid=221").Split(',');
            Array.Sort(names, StringComparer.Ordinal);
            Assert.Equal(new[] { "张三", "王五" }, names);
            Assert.Equal(2, Db.Table("select userid from tcrm_usertask where taskid=221").Rows.Count);

            // Once the last user is removed, the task row itself is deleted.
            CrmTask.UserTaskDel(221, 221);
            CrmTask.UserTaskDel(221, 223);
            Assert.Equal(0, Db.Table("select * from tcrm_task where tcrm_taskid=221").Rows.Count);

            Db.Run("conn", "insert into tcrm_task (tcrm_taskid, state) values (231, 1)",
                "insert into tcrm_usertask (taskid, userid, state) values (231, 221, 2), (231, 222, 0)");
            // Removing the only unfinished user leaves the remaining user at state 2, so the task
            // becomes state 2.
            CrmTask.UserTaskDel(231, 222);
            Assert.Equal("2", Db.Value("select state from tcrm_task where tcrm_taskid=231"));
        }
    }
}
