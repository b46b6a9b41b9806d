/*
 * Maintains CRM tasks in Oracle through OracleHelper, where each task in tcrm_task has per-user
 * rows in tcrm_usertask. TaskState changes one user's row, then rolls all user states up into the
 * parent task's state. TaskObj pushes a task state to the linked service, complaint or repair
 * record. UserTaskDel removes a user, then renames, completes or deletes the parent task.
 */
using System;
using System.Data;
using System.Data.Common;
using Dorbedex.DBAccess;

namespace Dorbedex.DAL
{
    public class CrmTask
    {
        /// <summary>
        /// 维护任务状态
        /// </summary>
        /// <param name="taskid">任务ID</param>
        /// <param name="userid">用户ID</param>
        /// <param name="state">状态</param>
        /// <param name="remark">备注</param>
        /// <param name="date">日期</param>
        public static void TaskState(int taskid, int userid, int state, string remark, string date) 
        {
            OracleHelper objsql = new OracleHelper();
            // Default statement for any state other than 1 or 2; it only sets the state column.
            string sql = "update tcrm_usertask t set t.state=" + state + " where t.taskid=" + taskid + " and t.userid=" + userid;
            // State 1 also stores date as plantime, which must match 'yyyy-mm-dd hh24:mi:ss', and
            // stamps begintime with the database time; quotes in date are doubled.
            if (state == 1) sql = "update tcrm_usertask t set t.state=" + state + ",t.plantime=to_date('" + (date ?? "").Replace("'", "''") + "','yyyy-mm-dd hh24:mi:ss'),t.begintime=sysdate where t.taskid=" + taskid + " and t.userid=" + userid;
            // State 2 stamps endtime instead.
            if (state == 2) sql = "update tcrm_usertask t set t.state=" + state + ",t.endtime=sysdate where t.taskid=" + taskid + " and t.userid=" + userid;  
            objsql.ExecuteInt(CommandType.Text, sql, null);
            if (state == 1 || state == 2) 
            {
                //task子任务处理情况
                string sql1 = "select count(0) as count,sum(decode(t.state,2,1,0)) as sum from tcrm_usertask t where t.taskid=" + taskid;
                DataTable dt = objsql.ExecuteTable(CommandType.Text, sql1, null);
                string sql2 = "update tcrm_task t set t.state=1 where t.tcrm_taskid=" + taskid;//处理中
                // Values are compared as strings: 3 rows with 3 done gives "3"=="3" and the task
                // becomes 2, while 3 rows with 2 done leaves it at 1; with no rows sum is null, so
                // "0" vs "" keeps state 1.
                if (dt != null && dt.Rows.Count > 0 && dt.Rows[0][0].ToString()==dt.Rows[0][1].ToString()) 
                {
                    sql2 = "update tcrm_task t set t.state=2 where t.tcrm_taskid=" + taskid;//已处理
                }
                objsql.ExecuteInt(CommandType.Text, sql2, null);
            }
        }
        /// <summary>
        /// 任务对应的对象状态变更
        /// </summary>
        /// <param name="taskid">任务ID</param>
        /// <param name="state">状态</param>
        public static int TaskObj(int taskid,int state)
        {
            int objecttype = -1;
            OracleHelper objsql = new OracleHelper();
            string sql1 = "select t.objecttype,t.objectid from tcrm_task t where t.tcrm_taskid=" + taskid;
            DataTable dt = objsql.ExecuteTable(CommandType.Text, sql1, null);
            // Nothing is updated and -1 is returned when the task has no row or its objecttype is
            // empty.
            if (dt != null && dt.Rows.Count > 0 && !string.IsNullOrEmpty(dt.Rows[0][0].ToString())) 
            {
                int objtype = int.Parse(dt.Rows[0][0].ToString());
                int objid = int.Parse(dt.Rows[0][1].ToString());
                string sql = "";
                // Types 2, 3 and 4 set the linked service, complaint or repair status to state+1,
                // e.g. state 1 writes status 2; types 0, 1 and any other value change nothing but
                // are still returned.
                switch (objtype) 
                {
                    case 0:
                        break;
                    case 1:
                        break;
                    case 2:
                        sql = "update tcrm_service t set t.status=" + (state+1) + " where t.tcrm_serviceid=" + objid;
                        break;
                    case 3:
                        sql = "update tcrm_complain t set t.status=" + (state + 1) + " where t.tcrm_complainid=" + objid;
                        break;
                    case 4:
                        sql = "update tcrm_repair t set t.status=" + (state + 1) + " where t.tcrm_repairid=" + objid;
                        break;
                }
                if (sql != "") objsql.ExecuteInt(CommandType.Text, sql, null);
                objecttype = objtype;
            }
            return objecttype;
        }

        /// <summary>
        /// 删除任务对应的人员信息
        /// </summary>
        /// <param name="taskid">任务ID</param>
        /// <param name="userid">人员ID</param>
        public static void UserTaskDel(int taskid,int userid) 
        {
            OracleHelper objsql = new OracleHelper();
            // The user row is removed first, so the count below sees only the remaining users.
            string sql = "delete from tcrm_usertask t where t.taskid=" + taskid + " and t.userid=" + userid;
            objsql.ExecuteInt(CommandType.Text, sql, null);
            //task子任务处理情况
            string sql2 = "select count(0) as count,sum(decode(t.state,2,1,0)) as sum from tcrm_usertask t where t.taskid=" + taskid;
            DataTable dt = objsql.ExecuteTable(CommandType.Text, sql2, null);
            //更新任务人员名单
            if(dt.Rows[0][0].ToString()!="0")
            {
                string sql3 = @"update tcrm_task t set t.username=(select wm_concat(b.username) from tcrm_usertask a 
                                      left join tmes_user b on a.userid=b.tmes_userid where a.taskid=" + taskid + ") where t.tcrm_taskid=" + taskid;
                objsql.ExecuteInt(CommandType.Text, sql3, null);
            }
            //用户任务为0，则删除对应的主任务
            if (dt.Rows[0][0].ToString() == "0")
            {
                string delsql = "delete from tcrm_task t where t.tcrm_taskid=" + taskid;
                objsql.ExecuteInt(CommandType.Text, delsql, null); 
            }
            else if (dt != null && dt.Rows.Count > 0 && dt.Rows[0][0].ToString() == dt.Rows[0][1].ToString())
            {
                string sql1 = "update tcrm_task t set t.state=2 where t.tcrm_taskid=" + taskid;//已处理
                objsql.ExecuteInt(CommandType.Text, sql1, null);
            }
            
        }

        public static void update_objtask(int taskid, int userid, int loaduserid) 
        {
            OracleHelper objsql = new OracleHelper();
        }
    }
}
