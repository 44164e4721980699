/*
 * Wraps the Windows SetThreadExecutionState call to keep the system, and optionally the display,
 * awake, and adds helpers for checking GUID strings, machine name and OS version. PreventSleep
 * sets a continuous requirement that lasts until ResotreSleep replaces it with the continuous flag
 * alone, while ResetSleepTimer resets the idle timer only once.
 */
using System;
using System.Runtime.InteropServices;

namespace Zenteto.CommonModelLibrary.Utils
{
    public class SystemSleepHelper
    {
        /// <summary>
        /// The return value, the previous state or zero on failure, is ignored by every caller
        /// here.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern uint SetThreadExecutionState(ExecutionFlag flags);

        //使用SetThreadExecutionState函数可以告知系统程序正在使用
        //如果系统挂起前没有从SetThreadExecutionState收到ES_CONTINUOUS ，
        //则它将重置系统空闲计时器。类似于ES_SYSTEM_REQUIRED标志，
        //该程序应该定期调用此函数，以防止超时。表示电源状态设置将用到的标志，这个函数的输出，前面已经提到过，就是设置电源状态的标志设置，
        //所以，我们需要在这个参数中声明你对电源的设置，以下是对标志设置的简要介绍： 
        //ES_SYSTEM_REQUIRED 强制系统处于运行状态，系统无法进入睡眠"挂起或休眠"状态，
        //但是屏幕还是会被保护程序关闭或变暗，这个设定适合用于长时间的数据复制工作，防止系统睡眠。数据复制结束之后，
        //让系统恢复到自动休眠挂起状态。 
        //ES_DISPLAY_REQUIRED 强制显示器处于开启状态，让屏幕在没其他输入的情况下保持工作状态， 
        //这样看起来就好象是封了屏幕保护不让其运行一样，不过此时程序还是处于正常工作状态。
        //这个与ES_USER_PRESENT 有所不同 这个是用户当时操作中完成的不用用户实际操作。 
        //ES_CONTINUOUS，告知系统，阻止系统待机，并取消自动休眠特性，直到SetThreadExecutionState()再次被调用。这个标志需要和ES_SYSTEM_REQUIRED标志配合使用。

        [Flags]
        public enum ExecutionFlag : uint
        {
            /// <summary>ES_SYSTEM_REQUIRED 强制系统处于运行状态，系统无法进入睡眠"挂起或休眠"状态，
            /// 但是屏幕还是会被保护程序关闭或变暗，这个设定适合用于长时间的数据复制工作，防止系统睡眠。数据复制结束之后，让系统恢复到自动休眠挂起状态。</summary>
            System = 0x00000001,
            /// <summary>ES_DISPLAY_REQUIRED 强制显示器处于开启状态，让屏幕在没其他输入的情况下保持工作状态，
            /// 这样看起来就好象是封了屏幕保护不让其运行一样，不过此时程序还是处于正常工作状态。这个与ES_USER_PRESENT 有所不同 
            /// 这个是用户当时操作中完成的不用用户实际操作。</summary>
            Display = 0x00000002,
            /// <summary>ES_CONTINUOUS，告知系统，阻止系统待机，并取消自动休眠特性，
            /// 直到SetThreadExecutionState()再次被调用。这个标志需要和ES_SYSTEM_REQUIRED标志配合使用。</summary>
            Continus = 0x80000000
        };

        /// <summary>
        /// With Continus set, the requirement persists after the call; without includeDisplay the
        /// screen may still turn off while the system stays awake.
        /// </summary>
        public static void PreventSleep(bool includeDisplay= false)
        {
            if (includeDisplay)
                SetThreadExecutionState(ExecutionFlag.System | ExecutionFlag.Display | ExecutionFlag.Continus);
            else
                 SetThreadExecutionState(ExecutionFlag.System | ExecutionFlag.Continus);
        }

        public static void ResotreSleep()
        {
            // Continus alone clears the System and Display requirements that PreventSleep set.
            SetThreadExecutionState(ExecutionFlag.Continus);
        }

        public static void ResetSleepTimer(bool includeDisplay = false)
        {
            // Without Continus the idle timer is reset just once, so callers must repeat this call
            // to keep the system awake.
            if (includeDisplay)
                SetThreadExecutionState(ExecutionFlag.System | ExecutionFlag.Display);
            else
                SetThreadExecutionState(ExecutionFlag.System);
        }

        /// <summary>
        /// 判断GUID是否合法
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public static bool IsValidGuid(string guid)
        {
            if (string.IsNullOrEmpty(guid))
                return false;
            // The second and last full-value comparisons ignore case, while the first comparison
            // and both prefix checks are case-sensitive.
            if (string.Compare(guid, "00000000-0000-0000-0000-000000000000") == 0
                || string.Compare(guid, "FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF", true) == 0
                || guid.StartsWith("00000000-0000-0000-0000-")
                || guid.StartsWith("FFFFFFFF-FFFF-FFFF-FFFF-")
                || string.Compare(guid, "03000200-0400-0500-0006-000700080009", true) == 0)
            {
                return false;
            }
            // Beyond the rejected values only the dash-separated part count is checked:
            // "a-b-c-d-e" splits into 5 parts and returns true, while "abc" gives 1 part and
            // returns false.
            var items = guid.Split('-');
            if (items == null || items.Length != 5)
                return false;
            return true;
        }

        public static string GetMachineName()
        {
            return System.Environment.MachineName;
        }

        public static string GetOsVersion()
        {
            Version v = System.Environment.OSVersion.Version;
            string rstr = "";
            // Only the major/minor pairs 5.0, 5.1, 6.0 and 6.1 get a name; any other version comes
            // back in Version.ToString form.
            if (v.Major == 5 && v.Minor == 1)
                rstr = "Win XP";
            else if (v.Major == 6 && v.Minor == 0)
                rstr = "Win Vista";
            else if (v.Major == 6 && v.Minor == 1)
                rstr = "Win 7";
            else if (v.Major == 5 && v.Minor == 0)
                rstr = "Win 2000";
            else
                rstr = v.ToString();
            return rstr;
        }
    }
}
