using System;

namespace Zenteto.CommonModelLibrary.Dapper.Contrib
{
    /// <summary>
    /// 特性标签; [Table("name")] 表示定义数据表名
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TableAttribute : System.Attribute
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="tableName">数据表名</param>
        public TableAttribute(string tableName)
        {
            Name = tableName;
        }

        /// <summary>
        /// 数据表名
        /// </summary>
        public string Name { get; set; }
    }
}
