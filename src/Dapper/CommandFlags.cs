using System;

namespace Zenteto.CommonModelLibrary.Dapper
{
    /// <summary>
    /// 执行 SQL 语句时的命令模式标志
    /// </summary>
    [Flags]
    public enum CommandFlags
    {
        /// <summary>
        /// No option specified
        /// </summary>
        None = 0,

        /// <summary>
        /// Specifies that resultsets should be buffered automatically. 
        /// This is the default value in all the materializers.
        /// </summary>
        Buffered = 1,

        /// <summary>
        /// Specifies that an <see cref="System.Data.IDataReader"/> should be pipelined.
        /// </summary>
        Pipelined = 2,

        /// <summary>
        /// Specifies that a command should not be cached.
        /// </summary>
        NoCache = 0x4,
    }
}
