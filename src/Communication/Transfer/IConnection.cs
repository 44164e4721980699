using System;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Communication.Profile;

namespace Zenteto.CommonModelLibrary.Communication.Transfer
{
    /// <summary>
    /// 通讯连接 最原始的底层接口
    /// </summary>
    public interface IConnection : IConnectionMessageConsumer, IAbstractNodeBase, IDisposable
    {
        /// <summary>
        /// 获取设备profile
        /// </summary>
        AbstractCommunicationProfile Profile { get; }

        /// <summary>
        /// 获取设备的ConnectionID -1表示未连接或未找到
        /// </summary>
        long ConnectionID{ get;}

        /// <summary>
        /// 对象状态
        /// </summary>
        /// <see cref="ConnectionState"/>
        ConnectionState State { get; }
        
        /// <summary>
        /// 最后和设备的心跳时间
        /// </summary>
        long LatestActiveTime{ get; }
        
        /// <summary>
        /// 存储链路私有数据(Transfer自行写入Connection的私有数据)
        /// 如 nativeSocket 对象等内容
        /// </summary>
        object UserData{get;set;}

        /// <summary>
        /// 检查是否回收
        /// </summary>
        /// <returns></returns>
        bool IsDisposed();
    }
}
