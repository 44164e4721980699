using System;

namespace Zenteto.CommonModelLibrary.Attr
{
    /// <summary>
    /// 标记类在属性表格中以可展开对象显示
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ExpandableObjectAttribute : Attribute
    {
        public ExpandableObjectAttribute()
        {
        }
    }
}
