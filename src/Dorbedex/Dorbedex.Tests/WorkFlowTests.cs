/*
 * Checks the workflow layer: CallProcedure passes ProcedureEnt lists to a stored procedure and
 * reads outputs back, ObjFlow records a node state and reports the auto state, and AutoObjFlow
 * moves an object to a node. A separate test covers an object with no tmes_objflow row.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Dorbedex.DAL;
using Dorbedex.Entity;
using Xunit;

namespace Dorbedex.Tests
{
    public class WorkFlowTests
    {
        [Fact]
        public void ExecProcedureHandsTheOutputsBack()
        {
            Db.Run("conn", "insert into tmes_objflow (objectid, node, autostate) values (301, 1, 7)");
            List<ProcedureEnt> ents = new List<ProcedureEnt>();
            ents.Add(new ProcedureEnt { Key = "iObjectID", Value = 301, Direction = ParamDirection.Input });
            ents.Add(new ProcedureEnt { Key = "iNode", Value = 2, Direction = ParamDirection.Input });
            ents.Add(new ProcedureEnt { Key = "iOperaterID", Value = 9, Direction = ParamDirection.Input });
            ents.Add(new ProcedureEnt { Key = "iReturn", Value = 1, Direction = ParamDirection.Output });
            ents.Add(new ProcedureEnt { Key = "vError", Value = "", Direction = ParamDirection.Output });
            CallProcedure call = new CallProcedure();
            // Each entry becomes a parameter named by Key with its direction. After the call, the
            // output values are written back into the same list, which is what FindValueByName
            // reads.
            call.ExecProcedure("PD_AUTOWORKFLOW", ents);
            // iReturn is sent as 1 and comes back as 0.
            Assert.Equal(0, call.FindValueByName(ents, "iReturn"));
            // A name that is not in the list gives 0.
            Assert.Equal(0, call.FindValueByName(ents, "iMissing"));
            Assert.Equal("2", Db.Value("select node from tmes_objflow where objectid=301"));
            // An unknown procedure name surfaces as a DbException.
            Assert.ThrowsAny<DbException>(() => call.ExecProcedure("PD_NOWORKFLOW", ents));
        }

        [Fact]
        public void ObjFlowWritesTheNodeStateAndReportsTheAutoState()
        {
            Db.Run("conn", "insert into tmes_objflow (objectid, node, autostate) values (311, 1, 5), (312, 1, 6)");
            int auto = -1;
            string errors = null;
            // Returns 0 on success. The node state, operator and remark are written to the row,
            // and auto receives that row's autostate, here 5 and then 6.
            Assert.Equal(0, WorkFlow.ObjFlow(311, 2, 9, "同意", ref auto, ref errors));
            Assert.Equal(5, auto);
            Assert.Equal(0, WorkFlow.ObjFlow(312, 3, 8, "退回", ref auto, ref errors));
            Assert.Equal(6, auto);
            DataTable rows = Db.Table("select nodestate, operaterid, remark from tmes_objflow where objectid in (311, 312) order by objectid");
            Assert.Equal("2,9,同意", rows.Rows[0][0] + "," + rows.Rows[0][1] + "," + rows.Rows[0][2]);
            Assert.Equal("3,8,退回", rows.Rows[1][0] + "," + rows.Rows[1][1] + "," + rows.Rows[1][2]);
        }

        [Fact]
        public void AutoObjFlowMovesTheObjectToItsNode()
        {
            Db.Run("conn", "insert into tmes_objflow (objectid, node) values (321, 1), (322, 1)");
            string errors = null;
            // Returns 0, setting node and operaterid on the object's row.
            Assert.Equal(0, WorkFlow.AutoObjFlow(321, 4, 9, ref errors));
            Assert.Equal(0, WorkFlow.AutoObjFlow(322, 5, 8, ref errors));
            DataTable rows = Db.Table("select node, operaterid from tmes_objflow where objectid in (321, 322) order by objectid");
            Assert.Equal("4,9", rows.Rows[0][0] + "," + rows.Rows[0][1]);
            Assert.Equal("5,8", rows.Rows[1][0] + "," + rows.Rows[1][1]);
        }

        [Fact]
        public void FlowOfAnObjectWithNoRowFails()
        {
            int auto = -1;
            string errors = null;
            // With no row for the object, ObjFlow returns 1, sets auto to 0 and puts a message
            // naming the object id in errors. AutoObjFlow fails the same way.
            Assert.Equal(1, WorkFlow.ObjFlow(399, 2, 9, "", ref auto, ref errors));
            Assert.Equal(0, auto);
            Assert.Equal("对象399没有工作流", errors);
            Assert.Equal(1, WorkFlow.AutoObjFlow(399, 2, 9, ref errors));
            Assert.Equal("对象399没有工作流", errors);
        }
    }
}
