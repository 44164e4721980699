using System;

namespace Zenteto.CommonModelLibrary.Model.DataStore
{
    /// <summary>
    /// 数据列的键选项
    /// </summary>
    [Flags]
    public enum DbOptionsKeys
    {
        /// <summary>无</summary>
        None = 0,
        /// <summary>索引列</summary>
        Indexed = 0x01,
        /// <summary>主键列</summary>
        PrimaryKey = 0x02,
    }

    /// <summary>
    /// SQLite的列数据类型
    /// </summary>
    public enum SqliteDataType
    {
        /// <summary>整数</summary>
        INTEGER,
        /// <summary>长整数</summary>
        BIGINT,
        /// <summary>浮点数</summary>
        REAL,
        /// <summary>数值</summary>
        NUMERIC,
        /// <summary>文本</summary>
        TEXT,
    }
}
