/*
 * Column-mapping attributes for properties and parameters. The index and primary-key markers turn
 * a bool into a DbOptionsKeys value, with None when false. ColumnName carries a column name and an
 * optional default value, and ColumnType carries a System.Data.DbType and a maximum size. The
 * types only store these values.
 */
using System;
using System.Data;

namespace Zenteto.CommonModelLibrary.Attr
{
    /// <summary>
    /// 索引属性
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter | AttributeTargets.GenericParameter)]
    public class ColumnIndexAttribute : Attribute
    {
        /// <summary>
        /// [ColumnIndex] yields Indexed, while [ColumnIndex(false)] explicitly yields None for the
        /// same property.
        /// </summary>
        public ColumnIndexAttribute(bool value = true)
        {
            Value = value ? Model.DataStore.DbOptionsKeys.Indexed : Model.DataStore.DbOptionsKeys.None;
        }
        public CommonModelLibrary.Model.DataStore.DbOptionsKeys Value { get; set; }

    }

    /// <summary>
    /// 主键属性
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter | AttributeTargets.GenericParameter)]
    public class ColumnPrimaryAttribute : Attribute
    {
        /// <summary>
        /// [ColumnPrimary] yields PrimaryKey, and passing false yields None.
        /// </summary>
        public ColumnPrimaryAttribute(bool value = true)
        {
            Value = value ? Model.DataStore.DbOptionsKeys.PrimaryKey : Model.DataStore.DbOptionsKeys.None;
        }
        public CommonModelLibrary.Model.DataStore.DbOptionsKeys Value { get; set; }
    }
    /// <summary>
    /// 列名属性
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter | AttributeTargets.GenericParameter)]
    public class ColumnNameAttribute : Attribute
    {
        public ColumnNameAttribute(string name)
        {
            this.Name = name;
            // With no default given, DefaultValue stays null.
            this.DefaultValue = null;
        }

        public ColumnNameAttribute(string name, object value)
        {
            this.Name = name;
            this.DefaultValue = value;
        }

        public string Name { get; set; }

        public object DefaultValue { get; set; }
    }


    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter | AttributeTargets.GenericParameter)]
    public class ColumnTypeAttribute : Attribute
    {
        public ColumnTypeAttribute(DbType type)
        {
            this.ColumnType = type;
            // With no length given, MaxSize is 0.
            this.MaxSize = 0;
        }

        public ColumnTypeAttribute(DbType type, int len)
        {
            this.ColumnType = type;
            this.MaxSize = len;
        }


        public int MaxSize { get; set; }

        public DbType ColumnType { get; set; }
    }

}
