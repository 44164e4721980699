using System;
using System.Collections.Generic;

namespace Zenteto.CommonModelLibrary.Machine.Data.Sync
{
    /// <summary>
    /// 通过远程通讯框架将应用在客户端执行的服务接口,这是一个公共的接口 <see cref="AbstractShareMachineCustomDataClientCallbackApi"/>
    /// </summary>
    public abstract class AbstractShareMachineCustomDataClientCallbackApi
        : MarshalByRefObject
        , IShareMachineCustomDataClientCallbackApi
    {
        /// <summary>
        /// 产品视觉结果更新
        /// </summary>
        /// <param name="client_id"></param>
        /// <param name="value"></param>
        public virtual void OnCameraProductResultChanged(string client_id, List<ProductCameraProcessTraceInfo> value)
        {
        }



    }
}
