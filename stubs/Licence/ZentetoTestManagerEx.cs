// Stand-in for the maker's licence / USB-dongle checker ZentetoTestManagerEx, which is not available here.
// It always refuses: no key, setting or date makes CheckPermission() true.
using System;
using Zenteto.CommonModelLibrary.Plugin;
using Zenteto.CommonModelLibrary.Utils;

namespace Zenteto.CommonModelLibrary.Base
{
    /// <summary>
    /// 授权检查(替身): 永远拒绝
    /// </summary>
    public sealed class ZentetoTestManagerEx : SingletonUtils<ZentetoTestManagerEx>, ICheckPermission, IDisposable
    {
        private ZentetoTestManagerEx()
        {
        }

        /// <summary>
        /// 无加密狗
        /// </summary>
        public bool UsbDogMode
        {
            get { return false; }
        }

        public void Initialize(IAppContext app)
        {
        }

        /// <summary>
        /// 无授权
        /// </summary>
        public bool CheckPermission()
        {
            return false;
        }

        public string GetExpireDate()
        {
            return string.Empty;
        }

        public int GetExpireDays()
        {
            return 0;
        }

        public void Dispose()
        {
        }
    }
}
