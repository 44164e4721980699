using System.Collections.Generic;
using Zenteto.CommonModelLibrary.Model.Vision;

namespace Zenteto.CommonModelLibrary.Machine.Data.Sync
{
    /// <summary>
    /// 共享数据的动作
    /// </summary>
    public enum EnumSyncShareDataAction
    {
        /// <summary>添加</summary>
        Add,
        /// <summary>更新</summary>
        Update,
        /// <summary>删除</summary>
        Remove,
    }

    /// <summary>
    /// 远程数据服务器回调客户端的接口, 由客户端实现
    /// </summary>
    public interface IShareMachineCustomDataClientCallbackApi
    {
        /// <summary>
        /// 产品视觉结果更新
        /// </summary>
        void OnCameraProductResultChanged(string client_id, List<ProductCameraProcessTraceInfo> value);
    }

    /// <summary>
    /// 远程数据服务器的接口: 客户端注册, 以及产品视觉结果的添加、更新和删除
    /// </summary>
    public interface IShareMachineCustomDataRemoteApi
    {
        /// <summary>
        /// 注册需要通知的客户端
        /// </summary>
        void RegisterClient(string client_id, IShareMachineCustomDataClientCallbackApi listener, Dictionary<string, object> value);

        /// <summary>
        /// 注销客户端
        /// </summary>
        void UnRegisterClient(string client_id);

        /// <summary>
        /// 更新产品的视觉结果
        /// </summary>
        void UpdateProductResults(ProductCameraProcessTraceInfo value);

        /// <summary>
        /// 更新产品一个相机的视觉结果
        /// </summary>
        void UpdateProductSingleResult(long vsn, int camera_id, VisionAlgorithmOperateResult result);

        /// <summary>
        /// 删除产品的视觉结果
        /// </summary>
        void RemoveProducts(List<long> vsnlist);

        /// <summary>
        /// 添加产品的视觉结果
        /// </summary>
        void AddProducts(List<ProductCameraProcessTraceInfo> value);
    }

    /// <summary>
    /// 远程数据服务器的查询接口
    /// </summary>
    public interface IShareMachineCustomDataRequestDataRemoteApi
    {
        /// <summary>
        /// 获取所有产品的视觉结果
        /// </summary>
        List<ProductCameraProcessTraceInfo> GetProductResults();

        /// <summary>
        /// 获取产品一个相机的视觉结果
        /// </summary>
        VisionAlgorithmOperateResult GetProductSingleResult(long vsn, int camera_id);
    }
}
