using System.Collections.Generic;

namespace Zenteto.CommonModelLibrary.Communication.Content
{
    /// <summary>
    /// Area 管理一组类型相同的事件
    /// </summary>
    public interface IMessageContentContainer
    {

        string Name { get; }

        string Remark { get; }

        List<AbstractMessageContentBase> Value { get; }

        AbstractMessageContentBase Clone();

        /// <summary>
        /// 将其它 MessageContentBase指派给自己
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="deepclone">将自身值覆盖自身值 type-copy</param>
        /// <returns></returns>
        bool CopyFrom(AbstractMessageContentBase obj, bool deepclone);
    }
}
