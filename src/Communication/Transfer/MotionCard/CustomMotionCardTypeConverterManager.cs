/*
 * Declares a manager that specializes the generic base with itself and IMotionCardBase, and adds
 * only a private constructor.
 */
using Zenteto.CommonModelLibrary.Base;
using Zenteto.CommonModelLibrary.Common;

namespace Zenteto.CommonModelLibrary.Communication.Transfer.MotionCard
{
    /// <summary>
    /// 自定义的MotionCard类型管理
    /// </summary>
    public class CustomMotionCardTypeConverterManager : UserClazzTypeManager<CustomMotionCardTypeConverterManager, IMotionCardBase>
    {
        /// <summary>
        /// Private, so code outside this class cannot create an instance with new.
        /// </summary>
        private CustomMotionCardTypeConverterManager()
        {
        }
    }

}
