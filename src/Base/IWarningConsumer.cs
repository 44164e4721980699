using Zenteto.CommonModelLibrary.Model;
using System;

namespace Zenteto.CommonModelLibrary.Base
{
    public interface IWarningConsumer
    {
        /// <summary>
        /// 纯粹的告警异常
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="warning_style"></param>
        /// <param name="value"></param>
        /// <param name="startTimeTicks"></param>
        /// <param name="PerformAction"> Perform Action in Thread</param>
        /// <returns>false 表示异常被消化或disable...；不再广播通知</returns>
        bool OnWarningStarted(object sender, EnumWarningStyle warning_style, object value, long startTimeTicks, Action<IWarningConsumer> PerformAction = null);

        /// <summary>
        /// 异常解除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="warning_style"></param>
        void OnWarningStopped(object sender, EnumWarningStyle warning_style);

        /// <summary>
        /// 支持的告警异常类型
        /// </summary>
        EnumWarningStyle SupportStyle { get; }
    }
}
