/*
 * Declares a sealed subclass of UserClazzTypeManager, typed by itself and IConnection, that adds
 * no members.
 */
using Zenteto.CommonModelLibrary.Common;
using Zenteto.CommonModelLibrary.Communication.Transfer;

namespace Zenteto.CommonModelLibrary.Communication
{
    public sealed class DeviceConnectionTypeConverterManager : UserClazzTypeManager<DeviceConnectionTypeConverterManager, IConnection>
    {
        /// <summary>
        /// Private, so code outside this class cannot create instances with new.
        /// </summary>
        private DeviceConnectionTypeConverterManager()
        {
        }
    }
}
