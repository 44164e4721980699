/*
 * Describes one database column (name, key options, length, type and default value) and converts
 * it to and from a comma-separated text form. ToString writes Name, Keys, ColumnType and MaxLength
 * in that order, adding the default only when it is set. FromString reads them back in the same
 * order and rejoins any remaining parts as the default. Every constructor with arguments first
 * runs the parameterless one, so fields it does not take keep an empty name, no keys, length zero,
 * DbType.Object and a null default. GetSqliteDataType maps the column type to a SQLite storage
 * class.
 */
using System;
using System.Data;
using System.ComponentModel;
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Common;
using System.Xml.Serialization;

namespace Zenteto.CommonModelLibrary.Model.DataStore
{
    /// <summary>
    /// 列信息
    /// </summary>
    [Serializable()]
    public class ColumnInfo
    {
        /// <summary>
        /// 列名
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 列键
        /// </summary>
        public DbOptionsKeys Keys { get; set; }
        /// <summary>
        /// 列长度
        /// </summary>
        public int MaxLength { get; set; }
        /// <summary>
        /// 列类型
        /// </summary>
        public DbType ColumnType { get; set; }
        /// <summary>
        /// 默认值
        /// </summary>
        public object DefaultValue { get; set; }

        #region 重载
        public override string ToString()
        {
            // A null default leaves out the fifth field, so FromString reads it back as null; for
            // example "Id,None,Int32,0".
            if (this.DefaultValue == null)
            {
                return string.Format("{0},{1},{2},{3}", this.Name, this.Keys, this.ColumnType, this.MaxLength);
            }
            else
            {
                return string.Format("{0},{1},{2},{3},{4}", this.Name, this.Keys, this.ColumnType, this.MaxLength, this.DefaultValue);
            }
        }
        /// <summary>
        /// Joins only the name and the default with '&amp;'; a null default gives "Name&amp;".
        /// </summary>
        public string ToRealString()
        {
            return string.Format("{0}&{1}", this.Name, this.DefaultValue);
        }
        #endregion

        /// <summary>
        /// 从字符串创建
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static ColumnInfo FromString(string str)
        {
            // str must not be null, since Split is called on it directly.
            string[] arrs = str.Split(',');
            // Fewer than four parts yields null instead of an exception.
            if (arrs == null || arrs.Length < 4)
            {
                return null;
            }
            else
            {
                // Enum.Parse and int.Parse throw on an unknown name or a non-numeric length. Extra
                // parts are rejoined with commas and are not trimmed: "Note,None,String,50,a,b"
                // gives DefaultValue "a,b". The default always comes back as a string, whatever
                // its type was before ToString.
                return new ColumnInfo()
                {
                    Name = arrs[0].Trim(),
                    Keys = (DbOptionsKeys)Enum.Parse(typeof(DbOptionsKeys), arrs[1].Trim()),
                    ColumnType = (DbType)Enum.Parse(typeof(DbType), arrs[2].Trim()),
                    MaxLength = int.Parse(arrs[3].Trim()),
                    DefaultValue = arrs.Length > 4 ? string.Join(",", arrs, 4, arrs.Length - 4) : null,
                };
            }
        }
        /// <summary>
        /// 额外设置一些属性
        /// </summary>
        /// <param name="attr"></param>
        public void SetColumnTypeAttribute(ColumnTypeAttribute attr)
        {
            // Overwrites both type and length from the attribute; attr must not be null.
            this.ColumnType = attr.ColumnType;
            this.MaxLength = attr.MaxSize;
        }
        /// <summary>
        /// 是否是有效的列类型
        /// </summary>
        /// <returns></returns>
        public bool IsValidColumnType()
        {
            // DbType.Object is the parameterless constructor's default, so false means the type
            // was never set or was set to Object.
            if (ColumnType == DbType.Object)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 是否是合法有效的列
        /// </summary>
        /// <returns></returns>
        public bool IsValid()
        {
            // Only the name is checked; a name made only of spaces still counts as valid.
            if (string.IsNullOrEmpty(Name))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public ColumnInfo Clone()
        {
            return new ColumnInfo(this);
        }
        
        /// <summary>
        /// DefaultValue is copied by reference, so a mutable default object is shared by the source
        /// and the copy.
        /// </summary>
        public ColumnInfo(ColumnInfo other)
        {
            this.Name = other.Name;
            this.Keys = other.Keys;
            this.MaxLength = other.MaxLength;
            this.ColumnType = other.ColumnType;
            this.DefaultValue = other.DefaultValue;
        }
        /// <summary>
        /// Assigns the same five fields as the copy constructor, but onto an existing instance.
        /// </summary>
        public virtual void CopyFrom(ColumnInfo other)
        {
            this.Name = other.Name;
            this.Keys = other.Keys;
            this.MaxLength = other.MaxLength;
            this.ColumnType = other.ColumnType;
            this.DefaultValue = other.DefaultValue;
        }
        /// <summary>
        /// Performs the same five assignments as CopyFrom, with no validity check of its own.
        /// </summary>
        public void CopyValid(ColumnInfo other)
        {
            this.Name = other.Name;
            this.Keys = other.Keys;
            this.MaxLength = other.MaxLength;
            this.ColumnType = other.ColumnType;
            this.DefaultValue = other.DefaultValue;
        }
        
        public ColumnInfo()
        {
            this.Name = string.Empty;
            this.Keys = DbOptionsKeys.None;
            this.MaxLength = 0;
            this.ColumnType = DbType.Object;
            this.DefaultValue = null;
        }

        public ColumnInfo(string name): this()
        {
            this.Name = name;
        }
        public ColumnInfo(string name, DbOptionsKeys keys) : this()
        {
            this.Name = name;
            this.Keys = keys;
        }
        public ColumnInfo(string name, object value, DbOptionsKeys keys) : this()
        {
            this.Name = name;
            this.Keys = keys;
            this.DefaultValue = value;
        }

        public ColumnInfo(string name, object value, DbOptionsKeys keys, DbType type) : this()
        {
            this.Name = name;
            this.Keys = keys;
            this.ColumnType = type;
            this.DefaultValue = value;
        }
        public ColumnInfo(string name, object value, DbOptionsKeys keys, DbType type, int maxlen) : this()
        {
            this.Name = name;
            this.Keys = keys;
            this.MaxLength = maxlen;
            this.ColumnType = type;
            this.DefaultValue = value;
        }
        /// <summary>
        /// sqlite 类型
        /// </summary>
        /// <returns></returns>
        public SqliteDataType GetSqliteDataType()
        {
            // Anything not listed falls to TEXT. For example, Int32 gives INTEGER, UInt64 gives
            // BIGINT, and Decimal, Boolean and DateTime all give TEXT.
            switch (this.ColumnType)
            {
                case DbType.Int16:
                case DbType.Int32:
                case DbType.UInt16:
                case DbType.UInt32:
                    {
                        return SqliteDataType.INTEGER;
                    }
                case DbType.Int64:
                case DbType.UInt64:
                    {
                        return SqliteDataType.BIGINT;
                    }

                case DbType.Currency:
                case DbType.Double:
                case DbType.Single:
                    {
                        return SqliteDataType.REAL;
                    }
                case DbType.VarNumeric:
                    {
                        return SqliteDataType.NUMERIC;
                    }
                default:
                    {
                        return SqliteDataType.TEXT;
                    }
            }
        }
    }
}
