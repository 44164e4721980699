/*
 * Adds a one-time Initialize step to a connection; the callback receives that connection and
 * returns an OperateResult.
 */
using System;
using Zenteto.CommonModelLibrary.Communication.Profile.MotionCard;
using Zenteto.CommonModelLibrary.Model;

namespace Zenteto.CommonModelLibrary.Communication.Transfer.MotionCard
{
    public interface IMotionCardConnectionBase : IConnection
    {
        /// <summary>
        /// 初始化，应调用一次
        /// </summary>
        /// <param name="init_callback">调用该回调函数时，内部不获取锁，因此使用者应先用BeginSession取得写入锁</param>
        /// <returns></returns>
        OperateResult Initialize(Func<IConnection , OperateResult> init_callback);
    }
}
