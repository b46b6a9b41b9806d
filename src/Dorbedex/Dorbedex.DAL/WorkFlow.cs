/*
 * Runs the database workflow procedures PD_WORKFLOW and PD_AUTOWORKFLOW through CallProcedure.
 * Each method builds an ordered list of ProcedureEnt entries, inputs first and outputs last, and
 * calls ExecProcedure. It then reads the outputs back from the same list by index, so the entry
 * order and the indexes used afterwards must change together.
 */
using System.Collections.Generic;
using Dorbedex.DBAccess;
using Dorbedex.Entity;

namespace Dorbedex.DAL
{
    public class WorkFlow
    {
        /// <summary>
        /// Sends the object, node state, operator and remark; returns the procedure's iReturn and
        /// passes iAutoState and vError back through the ref arguments.
        /// </summary>
        public static int ObjFlow(int ObjectID,int NodeState,int OperaterID,string Remark,ref int AutoState,ref string Errors) 
        {
            CallProcedure objecpro = new CallProcedure();
            List<ProcedureEnt> ents = new List<ProcedureEnt>();
            ProcedureEnt rent = new ProcedureEnt();
            rent.Direction = ParamDirection.Input;
            rent.Key = "iObjectID";
            rent.Value = ObjectID;
            ents.Add(rent);
            rent = new ProcedureEnt();
            rent.Direction = ParamDirection.Input;
            rent.Key = "iNodeState";
            rent.Value = NodeState;
            ents.Add(rent);

            rent = new ProcedureEnt();
            rent.Direction = ParamDirection.Input;
            rent.Key = "iOperaterID";
            rent.Value = OperaterID;
            ents.Add(rent);

            rent = new ProcedureEnt();
            rent.Direction = ParamDirection.Input;
            rent.Key = "vRemark";
            rent.Value = Remark;
            ents.Add(rent);

            rent = new ProcedureEnt();
            rent.Direction = ParamDirection.Output;
            rent.Key = "iAutoState";
            // Initial values of output entries are sent with the call and then replaced with what
            // the procedure returns.
            rent.Value = 0;
            ents.Add(rent);

            rent = new ProcedureEnt();
            rent.Direction = ParamDirection.Output;
            rent.Key = "iReturn";
            rent.Value = 1;
            ents.Add(rent);

            rent = new ProcedureEnt();
            rent.Direction = ParamDirection.Output;
            rent.Key = "vError";
            rent.Value = "";
            ents.Add(rent);
            objecpro.ExecProcedure("PD_WORKFLOW", ents);
            // Index 4 is iAutoState; an output whose text is empty gives AutoState 0, otherwise
            // the value is unboxed as int.
            if (ents[4].Value.ToString() != "") AutoState = (int)ents[4].Value;
            else AutoState = 0;
            // Index 5 is iReturn and index 6 is vError.
            int result = (int)ents[5].Value;
            Errors = ents[6].Value.ToString();
            return result;
        }
        /// <summary>
        /// 自动工作流
        /// </summary>
        /// <param name="ObjectID">对象ID</param>
        /// <param name="Node">对象节点，含审批意见</param>
        /// <param name="OperaterID">操作ID</param>
        /// <param name="Errors">错误信息</param>
        /// <returns>错误编码</returns>
        public static int AutoObjFlow(int ObjectID, int Node, int OperaterID, ref string Errors) 
        {
            // Same pattern without a remark or auto-state output: three inputs, then iReturn at
            // index 3 and vError at index 4.
            CallProcedure objecpro = new CallProcedure();
            List<ProcedureEnt> ents = new List<ProcedureEnt>();
            ProcedureEnt rent = new ProcedureEnt();
            rent.Direction = ParamDirection.Input;
            rent.Key = "iObjectID";
            rent.Value = ObjectID;
            ents.Add(rent);
            rent = new ProcedureEnt();
            rent.Direction = ParamDirection.Input;
            rent.Key = "iNode";
            rent.Value = Node;
            ents.Add(rent);

            rent = new ProcedureEnt();
            rent.Direction = ParamDirection.Input;
            rent.Key = "iOperaterID";
            rent.Value = OperaterID;
            ents.Add(rent);

            rent = new ProcedureEnt();
            rent.Direction = ParamDirection.Output;
            rent.Key = "iReturn";
            rent.Value = 1;
            ents.Add(rent);

            rent = new ProcedureEnt();
            rent.Direction = ParamDirection.Output;
            rent.Key = "vError";
            rent.Value = "";
            ents.Add(rent);
            objecpro.ExecProcedure("PD_AUTOWORKFLOW", ents);
            // Unboxed as int as in ObjFlow; the error text is copied to Errors whatever the return
            // code.
            int result = (int)ents[3].Value;
            Errors = ents[4].Value.ToString();
            return result;
        }
    }
}
