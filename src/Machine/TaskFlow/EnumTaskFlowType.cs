/*
 * Lists the kinds of task-flow step, with fixed int values 0 to 7. Each member carries a
 * Description attribute that holds its display label.
 */
using Zenteto.CommonModelLibrary.Attr;

namespace Zenteto.CommonModelLibrary.Machine.TaskFlow
{
    /// <summary>
    /// 任务流程的类型
    /// </summary>
    public enum EnumTaskFlowType : int
    {
        /// <summary>
        /// Because General is 0, default(EnumTaskFlowType) is General.
        /// </summary>
        [Description("通用型")]
        General = 0,

        [Description("IO输入")]
        IO = 1,

        [Description("马达")]
        Motor = 2,

        [Description("气缸")]
        Cylinder = 3,

        [Description("真空吸")]
        VacSorb = 4,

        [Description("视觉")]
        Vision = 5,

        [Description("数据采集")]
        DataGather = 6,

        [Description("信号量")]
        Signal = 7
    }
}
