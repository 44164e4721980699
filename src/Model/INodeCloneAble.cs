namespace Zenteto.CommonModelLibrary.Model
{
    /// <summary>
    /// 可以克隆和复制的节点
    /// </summary>
    public interface INodeCloneAble
    {
        /// <summary>
        /// 克隆一个新的对象实例
        /// </summary>
        INodeCloneAble Clone();

        /// <summary>
        /// 从另一个对象复制属性
        /// </summary>
        /// <param name="obj">源对象</param>
        /// <param name="deepclone">true: 深度复制(子对象也复制); false: 共享子对象</param>
        void CopyFrom(INodeCloneAble obj, bool deepclone);
    }
}
