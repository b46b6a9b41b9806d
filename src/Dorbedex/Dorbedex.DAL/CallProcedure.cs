/*
 * Wraps a stored-procedure call. ExecProcedure turns a list of ProcedureEnt key/value/direction
 * entries into database parameters, runs the procedure, and writes the output values back into the
 * same entries for the caller to read.
 */
using System;
using System.Collections.Generic;
using Dorbedex.DBAccess;
using Dorbedex.Entity;
using System.Data;
using System.Data.Common;

namespace Dorbedex.DAL
{
    public class CallProcedure
    {
        public void ExecProcedure(String procName, List<ProcedureEnt> ents)
        {
            CommDB db = new CommDB();
            // The parameter array is filled in list order, so parameters[i] matches ents[i]; the
            // copy-back loop after the call depends on that.
            DbParameter[] parameters = new DbParameter[ents.Count];
            int count = 0;
            foreach (ProcedureEnt ent in ents)
            {
                if (ent.Direction == ParamDirection.Input)
                {
                    parameters[count] = db.CreateParameter(ent.Key, ent.Value, ParameterDirection.Input);
                }
                else
                {
                    parameters[count] = db.CreateParameter(ent.Key, ent.Value, ParameterDirection.Output);
                    // Every non-input entry becomes an Output parameter with a size limit of 3000
                    // for the returned value, and its current Value is still passed in.
                    parameters[count].Size = 3000;
                }
                count++;
            }
            db.ExecuteNonQuery(CommandType.StoredProcedure, procName, parameters);
            for (int i = 0; i < parameters.Length; i++)
            {
                if (parameters[i].Direction == ParameterDirection.Output)
                {
                    ents[i].Value = parameters[i].Value;
                }
            }
        }
        /// <summary>
        /// Returns the Value of the first entry whose Key matches exactly, or the boxed int 0 when
        /// none does.
        /// </summary>
        public object FindValueByName(List<ProcedureEnt> ents, String strKey)
        {
            foreach (ProcedureEnt ent in ents)
            {
                if (ent.Key == strKey)
                {
                    return ent.Value;
                }
            }
            return 0;
        }
    }
}
