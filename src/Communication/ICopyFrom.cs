/*
 * Generic contract for overwriting an object's values from another T, with a deep-clone option.
 */
namespace Zenteto.CommonModelLibrary.Communication
{
    /// <summary>
    /// 向自身的节点赋值
    /// </summary>
    public interface ICopyFrom<T>
    {
        void CopyFrom(T other, bool deepclone);
    }
}
