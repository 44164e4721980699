namespace Zenteto.CommonModelLibrary.Model
{
    /// <summary>
    /// 处理结果代码; 每个代码占一个字节(0-255)
    /// <para>Pass=0, Unkown=1, NG1~NG79=2~80 为产品结果; 其余为流程或通讯结果</para>
    /// </summary>
    public enum ProcessResultCode : ushort
    {
        /// <summary>成功(OK)</summary>
        Pass = 0,
        /// <summary>未知(未处理)</summary>
        Unkown = 1,
        /// <summary>NG1</summary>
        NG1 = 2,
        /// <summary>NG2</summary>
        NG2, NG3, NG4, NG5, NG6, NG7, NG8, NG9, NG10,
        NG11, NG12, NG13, NG14, NG15, NG16, NG17, NG18, NG19, NG20,
        NG21, NG22, NG23, NG24, NG25, NG26, NG27, NG28, NG29, NG30,
        NG31, NG32, NG33, NG34, NG35, NG36, NG37, NG38, NG39, NG40,
        NG41, NG42, NG43, NG44, NG45, NG46, NG47, NG48, NG49, NG50,
        NG51, NG52, NG53, NG54, NG55, NG56, NG57, NG58, NG59, NG60,
        NG61, NG62, NG63, NG64, NG65, NG66, NG67, NG68, NG69, NG70,
        NG71, NG72, NG73, NG74, NG75, NG76, NG77, NG78,
        /// <summary>NG79</summary>
        NG79 = 80,

        /// <summary>空(没有产品或者没有结果)</summary>
        Empty = 0xE0,
        /// <summary>用户自定义结果</summary>
        CustomResultCode = 0xE1,
        /// <summary>MES: 上料盘有产品</summary>
        MES上料盘有产品 = 0xE8,
        /// <summary>MES: 上料盘没有产品</summary>
        MES上料盘没有产品 = 0xE9,

        /// <summary>函数调用失败(异常)</summary>
        MethodInvokeFail = 0xF0,
        /// <summary>不支持的命令(没有监听者)</summary>
        NotSupportCommand = 0xF1,
        /// <summary>当前状态不支持的命令(所有监听者都忽略)</summary>
        NotSupportCommandState = 0xF2,
        /// <summary>消息数据解析失败</summary>
        MSG_PARSE_DATA_INVALID = 0xF3,
        /// <summary>消息中的轴数量不合法</summary>
        MSG_INVALID_AXIS_COUNT = 0xF4,
    }
}
