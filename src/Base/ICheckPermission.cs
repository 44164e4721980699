/*
 * Contract for licence and permission checks with expiry queries, set up through Initialize with
 * the application context.
 */
namespace Zenteto.CommonModelLibrary.Base
{
    /// <summary>
    /// 加密、授权Interface
    /// </summary>
    public interface ICheckPermission
    {
        bool UsbDogMode { get; }
        void Initialize(Plugin.IAppContext app);
        bool CheckPermission();
        string GetExpireDate();
        int GetExpireDays();
    }
}
