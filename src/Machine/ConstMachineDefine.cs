using System.IO;

using Zenteto.CommonModelLibrary.Communication.Transfer.MotionCard;
using Zenteto.CommonModelLibrary.Utils;

namespace Zenteto.CommonModelLibrary.Machine
{
    public static class ConstMachineDefine
    {
        // Currently, inspect only one slot.
        public const int MAX_SLOT_COUNT = 1;
        public const int MAX_TRAY_SLOT_COUNT = 1;
        
        public static string RunningConfigFolder = Path.Combine(AppHelper.GetApplicationCommonDataPath(), "Config");
        public static string RunningConfigScriptFolder = Path.Combine(RunningConfigFolder, "Script");
        public static string RunningConfigVisionFolder = Path.Combine(RunningConfigFolder, "Vision");
        public static string RunningConfigVisionCameraFolder = Path.Combine(RunningConfigVisionFolder, "Camera");
        public static string RunningConfigVisionToolBlockFolder = Path.Combine(RunningConfigVisionFolder, "ToolBlock");
        public static string RunningConfigVisionCalibrationToolFolder = Path.Combine(RunningConfigVisionFolder, "CalibrationTool");
        public static readonly int INVALID_ID = 0;
        

        public static int UPH = 0;

        public static string VSN_PREFIX_STRING = "VSN+";

        public static int MAX_CARRIER_SN_LENGTH = 20;
        public static int MAX_SCANNER_SN_LENGTH = 30;


        public const string INVALID_SN_CODE = "ERROR";

        /// <summary>料盘空穴位的标记(不是合法的序列号)</summary>
        public const string TRAY_EMPTY_MARK = "EMPTY";
        /// <summary>料盘NG穴位的标记(不是合法的序列号)</summary>
        public const string TRAY_NG_MARK = "NG";
        public const int INVALID_TRACE_ID = 0;
        public const int INVALID_SECTION_ID = 0;  // 모듈 구분의 고유 번호 0.
        public const int INVALID_MACHINE_ID = 0;  // 모듈간 구분의 고유 번호 0.
        public const int INVALID_STATION_ID = 0;   // 주로, 양품으로 Tray -> 대차 이동 정보.


        /// <summary>
        /// 마지막 Vision image 선택(입력) 폴더..
        /// </summary>
        public static string LastSelectImageFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);


        private static uint gGeneratePSnCount = 1;
        private static uint gGenerateFSnCount = 1;


        /// <summary>
        /// Check if serial number is valid.
        /// Serial is not valid in following cases.
        /// 1) when serial is null
        /// 2) when serial is Empty
        /// 3) when serial is INVALID_SN_CODE
        /// </summary>
        /// <param name="sn"></param>
        /// <returns>true if it's valid false otherwise</returns>
        public static bool IsValidSerialNumber( string sn )
        {
            if (string.IsNullOrEmpty(sn) == true) return false;

            if (string.Compare(sn.Trim(), ConstMachineDefine.INVALID_SN_CODE, true) == 0) return false;

            return true;
        }

        /// <summary>
        /// 마지막 vision 처리 결과(좌표)에서 사용할 가상 SN (일반 SN과 구분하기위한 prefix 추가)
        /// </summary>
        /// <param name="sn"></param>
        /// <returns></returns>
        public static bool IsVisualSerialNumber( string sn )
        {
            if( string.IsNullOrEmpty(sn) == true ) return false;

            if (sn.TrimStart().StartsWith(ConstMachineDefine.VSN_PREFIX_STRING) == true) return true;

            return false;
        }
        
        public static long GetTimeTicks()
        {
            return DateHelper.UtcNow.Ticks;
        }

        /// <summary>
        /// 존재하지 않는 SN에 대해서 임의의 SN을 생성함.
        /// 
        /// PSN : 정상 SN
        /// FSN : Fail SN
        /// </summary>
        /// <param name="slot"></param>
        /// <returns></returns>
        public static string GenerateVisualSerialNumber( StationIdentify station, int slot = -1 )
        {
            if (slot < 0) return string.Format("{0}M{1:X02}-{2:X02}-F-{3:X08}", VSN_PREFIX_STRING, station.SectionID, station.MachineID, gGenerateFSnCount++);
            else          return string.Format("{0}M{1:X02}-{2:X02}-P{3}-{4:X08}", VSN_PREFIX_STRING, station.SectionID, station.MachineID, slot + 1, gGeneratePSnCount++);
        }
    }
}
