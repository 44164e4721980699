using Zenteto.CommonModelLibrary.Base;

namespace Zenteto.CommonModelLibrary.Model
{
    /// <summary>
    /// 数据节点: 名称、启用和备注; 属性改变时通知自己和父节点
    /// </summary>
    public interface IAbstractNodeBase : IZentetoNotifyPropertyValueChanged
    {
        /// <summary>
        /// 节点名称
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// 节点是否启用
        /// </summary>
        bool Enable { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        string Remark { get; set; }
    }
}
