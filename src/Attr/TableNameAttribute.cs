/*
 * Table-name attribute for classes and structs that passes the name unchanged to the base
 * TableAttribute.
 */
using Zenteto.CommonModelLibrary.Communication.Events;
using Zenteto.CommonModelLibrary.Model.DataStore;
using Zenteto.CommonModelLibrary.Dapper.Contrib;
using System;
using Zenteto.Logging;

namespace Zenteto.CommonModelLibrary.Attr
{
    /// <summary>
    /// 数据表格属性
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class TableNameAttribute : TableAttribute
    {
        public TableNameAttribute(string value) : base(value)
        {
        }

    }

}
