using System;
using Zenteto.CommonModelLibrary.Model;

namespace Zenteto.CommonModelLibrary.Communication.Transfer.Camera
{
    public delegate void CameraTriggerCompleteEvent(ICameraConnection connection, int triggerNumber, object image);

    public interface ICameraConnection : IConnection
    {
        event CameraTriggerCompleteEvent OnCameraTriggerCompleted;

        /// <summary>
        /// 上一个拍摄的图像
        /// </summary>
        object LastOutputImage { get; }

        /// <summary>
        /// 是否处于实时显示模式
        /// </summary>
        bool IsLiveDisplayMode { get; }

        /// <summary>
        /// 是否采用软触发
        /// </summary>
        bool IsTriggerSoftwareMode { get; }

        /// <summary>
        /// 依次排队拍摄，返回拍摄的指令的个数
        /// </summary>
        /// <returns></returns>
        int StartAcquire();

        /// <summary>
        /// 拍摄图像，并且返回拍摄的指令的个数
        /// </summary>
        /// <returns></returns>
        OperateResult<object> Acquire(out int triggerNumber);

        /// <summary>
        /// 设置显示模式
        /// </summary>
        /// <param name="live_mode"></param>
        /// <param name="display_control_handle">传入显示控件的句柄，传null表示使用默认的显示控制句柄</param>
        /// <returns></returns>
        OperateResult SetLiveDisplayMode(bool live_mode, IntPtr display_control_handle);

        /// <summary>
        /// 清空视频缓存
        /// </summary>
        void Clear();

        /// <summary>
        /// 设置曝光
        /// </summary>
        /// <returns></returns>
        OperateResult SetExposure(double value);

        /// <summary>
        /// 获取曝光
        /// </summary>
        /// <returns></returns>
        OperateResult<double> GetExposure();

        /// <summary>
        /// 设置对比度
        /// </summary>
        /// <returns></returns>
        OperateResult SetContrast(double value);

        /// <summary>
        /// 获取对比度
        /// </summary>
        /// <returns></returns>
        OperateResult<double> GetContrast();

        /// <summary>
        /// 设置亮度
        /// </summary>
        /// <returns></returns>
        OperateResult SetBrightness(double value);

        /// <summary>
        /// 获取亮度
        /// </summary>
        /// <returns></returns>
        OperateResult<double> GetBrightness();

        /// <summary>
        /// 设置自定义的设置属性
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        OperateResult SetCustomParameterValue(string key, object value);

        /// <summary>
        /// 读取自定义的属性值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        OperateResult<object> GetCustomParameterValue(string key);
    }
}
