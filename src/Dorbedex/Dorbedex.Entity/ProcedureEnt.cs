/*
 * Holds one stored-procedure argument as a name, a value and an input or output direction.
 */
namespace Dorbedex.Entity
{
    /// <summary>
    /// 存储过程参数
    /// </summary>
    public class ProcedureEnt
    {
        public string Key { get; set; }
        public object Value { get; set; }
        public ParamDirection Direction { get; set; }
    }

    public enum ParamDirection
    {
        Input,
        Output
    }
}
