/*
 * Records one image capture and algorithm run: camera, slot, serial numbers, UTC timestamps,
 * durations and the resulting code and text. The exposure shot number is not stored on its own. It
 * is packed as a single bit in the low seven bits of RunParameter, which ExposureIndex reads and
 * writes. FillParameterToDictionary and ParseParameterFromDictionary move these values to and from
 * a string-keyed dictionary under matching keys, so one object's state can be passed along and
 * rebuilt into another. FormatStoreFilePath builds an image save path from the serial, caller,
 * slot, shot and result, and CopyFrom and Clone copy every stored property.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Dapper.Rainbow;
using Zenteto.CommonModelLibrary.Machine.Vision;
using Zenteto.CommonModelLibrary.Model.DataStore;
using System;
using System.Collections.Generic;
using System.IO;

namespace Zenteto.CommonModelLibrary.Model.Vision
{
    [Serializable]
    public class VisionImageProcessTraceInfo : AbstractDataStoreBase,System.IDisposable
    {
        public virtual int CameraID { get; set; } = 0;

        public virtual int ExposureIndex
        {
            get
            {
                // Returns the 1-based position of the lowest set bit among bits 0..6; for example,
                // RunParameter equal to 4 (bit 2) gives 3. A result of 0 means no bit in that
                // range is set.
                for(int i = 0; i< 7; i++)
                {
                    if(((ulong)RunParameter & ((ulong)1 <<i)) > 0) return i+1;
                }
                return 0;
            }
            set
            {
                // Every bit of the mask from MaxSupportExposureValue is cleared first, so the
                // previous shot is removed even when the new value is out of range.
                EnumVisionModuleRunParameter maxsupport = AbstractVisionAlgorithmModuleBase.MaxSupportExposureValue();
                RunParameter = (EnumVisionModuleRunParameter)((ulong)RunParameter & ~((ulong)maxsupport));
                // Only values 1..7 set a bit: value 3 sets 1<<2 = 4. Zero, negative numbers or 8
                // and above leave the shot bits cleared, and ExposureIndex then reads 0.
                if (value < 8 && value > 0)
                {
                    RunParameter = (EnumVisionModuleRunParameter)((ulong)RunParameter | ((ulong)1<<(value -1)));
                }
            }
        }

        public virtual int TriggerIndex { get; set; } = 0;

        public virtual EnumVisionModuleRunParameter RunParameter { get; set; } = EnumVisionModuleRunParameter.None;

        public virtual string Caller { get; set; } = string.Empty;

        public virtual string ProjectCode { get; set; } = string.Empty;

        public virtual string PSN { get; set; } = string.Empty;

        public virtual long VSN { get; set; } = 0;

        public virtual int Slot { get; set; } = 0;

        public virtual string FSN { get; set; } = string.Empty;

        /// <summary>
        /// 上站触发认为进站的时间
        /// </summary>
        [Ignore]
        [IgnoreProperty(true)]
        public virtual long CheckInUtcTimeTicks { get; set; } = 0;

        public virtual string CheckInTime
        {
            // This is the text form of the ticks, produced by DateHelper with millisecond
            // precision; it is read-only and changes only when CheckInUtcTimeTicks changes.
            get => Zenteto.CommonModelLibrary.Utils.DateHelper.ToStringFromTicksEpoch(CheckInUtcTimeTicks,"yyyy-MM-dd HH:mm:ss.fff");
        }

        /// <summary>
        /// 上站结果
        /// </summary>
        public virtual ProcessResultCode PrevStationResultCode { get; set; } = ProcessResultCode.Unkown;

        /// <summary>
        /// 相机拍照UTC时间
        /// </summary>
        [Ignore]
        [IgnoreProperty(true)]
        public virtual long CaptureUtcTimeTicks { get; set; } = 0;

        public virtual string CaptureTime
        {
            get => Zenteto.CommonModelLibrary.Utils.DateHelper.ToStringFromTicksEpoch(CaptureUtcTimeTicks, "yyyy-MM-dd HH:mm:ss.fff");
        }

        public virtual long CaptureDurationTime { get; set; } = 0;

        /// <summary>
        /// 算法处理开始时间
        /// </summary>
        [Ignore]
        [IgnoreProperty(true)]
        public virtual long StartRunUtcTimeTicks { get; set; } = 0;

        /// <summary>
        /// 算法处理开始时间
        /// </summary>
        public virtual string StartRunTime
        {
            get => Zenteto.CommonModelLibrary.Utils.DateHelper.ToStringFromTicksEpoch(StartRunUtcTimeTicks, "yyyy-MM-dd HH:mm:ss.fff");
        }

        public virtual long RunDurationTime { get; set; } = 0;

        public virtual ProcessResultCode ResultCode { get; set; } = ProcessResultCode.Unkown;

        public virtual string ResultRemark { get; set; } = string.Empty;

        public virtual string ResultDetail { get; set; } = string.Empty;

        public virtual string StoreRenderFilePath { get; set; } = string.Empty;

        public virtual string StoreOrignalFilePath { get; set; } = string.Empty;

        public VisionImageProcessTraceInfo():base()
        {

        }

        public VisionImageProcessTraceInfo(long createtimeticks):base(createtimeticks)
        {
        }

        public VisionImageProcessTraceInfo(AbstractDataStoreBase other) : base(other)
        {

        }

        public override void CopyFrom(AbstractDataStoreBase obj, bool deepclone)
        {
            if (null == obj) return;
            base.CopyFrom(obj, deepclone);
            // Deep and shallow copies assign the same properties through their setters, and all of
            // them are value types or strings. ExposureIndex needs no line of its own because it
            // lives inside RunParameter.
            if(obj is VisionImageProcessTraceInfo)
            {
                VisionImageProcessTraceInfo other = obj as VisionImageProcessTraceInfo;
                CameraID = other.CameraID;
                Caller = other.Caller;
                ProjectCode = other.ProjectCode;
                PrevStationResultCode = other.PrevStationResultCode;
                ResultCode = other.ResultCode;
                ResultRemark = other.ResultRemark;
                ResultDetail = other.ResultDetail;

                CheckInUtcTimeTicks = other.CheckInUtcTimeTicks;
                StartRunUtcTimeTicks = other.StartRunUtcTimeTicks;
                RunDurationTime    = other.RunDurationTime;
                PSN = other.PSN;
                Slot = other.Slot;
                VSN = other.VSN;
                FSN = other.FSN;
                TriggerIndex = other.TriggerIndex;
                RunParameter = other.RunParameter;

                StoreRenderFilePath = other.StoreRenderFilePath;
                StoreOrignalFilePath = other.StoreOrignalFilePath;

                CaptureUtcTimeTicks = other.CaptureUtcTimeTicks;
                CaptureDurationTime = other.CaptureDurationTime;
            }
        }

        public override AbstractDataStoreBase Clone()
        {
            // Creates a new object, then runs a deep CopyFrom, so base state and every property
            // listed there carry over.
            VisionImageProcessTraceInfo ret = new VisionImageProcessTraceInfo();
            ret.CopyFrom(this,true);
            return ret;
        }

        public virtual void Dispose()
        {
        }

        public virtual string FormatStoreFilePath(string extension_name, string root_dir,string custom_parent_dir)
        {
            // An empty or null extension falls back to ".bmp"; "png" becomes ".png", while ".jpg"
            // stays as it is.
            if (string.IsNullOrEmpty(extension_name)) extension_name = ".bmp";
            else if(!extension_name.StartsWith(".")) extension_name = "." + extension_name;
            string filename = "";
            // The name prefix uses the first available identity: PSN, else VSN as 8-digit
            // uppercase hex (255 gives 000000FF), else the local time moves to the front. For
            // example, VSN 255, Caller "A", Slot 2, shot 1 and Pass give
            // "000000FF-A-Slot2-Shot1-Pass-" followed by yyyyMMddHHmmss.
            if(!string.IsNullOrEmpty(PSN))
                filename = $"{PSN}-{Caller}-Slot{Slot}-Shot{ExposureIndex}-{ResultCode}-{DateTime.Now.ToString("yyyyMMddHHmmss")}";
            else if(VSN != 0)
                filename = string.Format("{0:X08}-{1}-Slot{2}-Shot{3}-{4}-{5}", VSN, Caller, Slot, ExposureIndex, ResultCode, DateTime.Now.ToString("yyyyMMddHHmmss"));
            else
                filename = $"{DateTime.Now.ToString("yyyyMMddHHmmss")}-{Caller}-Slot{Slot}-Shot{ExposureIndex}-{ResultCode}";
            // The result is root_dir, then Caller, then custom_parent_dir if given, then filename
            // plus extension. Path.Combine throws if root_dir or Caller is null. The stamp in the
            // name is local DateTime.Now, not one of the UTC tick values.
            if (!string.IsNullOrEmpty(custom_parent_dir))
                return System.IO.Path.Combine(root_dir, Caller, custom_parent_dir, $"{filename}{extension_name}");
            return System.IO.Path.Combine(root_dir, Caller, $"{filename}{extension_name}");
        }

        public virtual void FillParameterToDictionary(ref Dictionary<string, object> value)
        {
            // Upserts into the given dictionary, which must not be null: existing keys are
            // overwritten and missing ones added. The shot goes under the name of the Exposure
            // enum member, and only when a shot bit is set.
            int index = ExposureIndex;
            if (index > 0)
            {
                if(value.ContainsKey(EnumVisionModuleRunParameter.Exposure.ToString()))
                    value[EnumVisionModuleRunParameter.Exposure.ToString()] = index;
                else
                    value.Add(EnumVisionModuleRunParameter.Exposure.ToString(), index);
            }
            // Strings are written only when non-empty and numbers only when positive, so an unset
            // field leaves any earlier entry for that key in place instead of clearing it.
            if (!string.IsNullOrEmpty(Caller))
            {
                if (value.ContainsKey("Caller"))
                    value["Caller"] = Caller;
                else
                    value.Add("Caller", Caller);
            }
            if (!string.IsNullOrEmpty(ProjectCode))
            {
                if (value.ContainsKey("ProjectCode"))
                    value["ProjectCode"] = ProjectCode;
                else
                    value.Add("ProjectCode", ProjectCode);
            }
            if (!string.IsNullOrEmpty(PSN))
            {
                if (value.ContainsKey("PSN"))
                    value["PSN"] = PSN;
                else
                    value.Add("PSN", PSN);
            }
            if (!string.IsNullOrEmpty(FSN))
            {
                if (value.ContainsKey("FSN"))
                    value["FSN"] = FSN;
                else
                    value.Add("FSN", FSN);
            }
            if (Slot > 0)
            {

                if (value.ContainsKey("Slot"))
                    value["Slot"] = Slot;
                else
                    value.Add("Slot", Slot);
            }
            if (VSN > 0)
            {

                if (value.ContainsKey("VSN"))
                    value["VSN"] = VSN;
                else
                    value.Add("VSN", VSN);
            }
            // RunParameter is stored as a ulong, matching the Convert.ToUInt64 on the parse side.
            if ((ulong)RunParameter > 0)
            {

                if (value.ContainsKey("RunParameter"))
                    value["RunParameter"] = (ulong)RunParameter;
                else
                    value.Add("RunParameter", (ulong)RunParameter);
            }
            // The timing values and TriggerIndex are written every time, zero included, so these
            // keys are always present after the call.
            if (value.ContainsKey("CaptureUtcTimeTicks"))
                value["CaptureUtcTimeTicks"] = CaptureUtcTimeTicks;
            else
                value.Add("CaptureUtcTimeTicks", CaptureUtcTimeTicks);
            if (value.ContainsKey("CaptureDurationTime"))
                value["CaptureDurationTime"] = CaptureDurationTime;
            else
                value.Add("CaptureDurationTime", CaptureDurationTime);

            if (value.ContainsKey("StartRunUtcTimeTicks"))
                value["StartRunUtcTimeTicks"] = StartRunUtcTimeTicks;
            else
                value.Add("StartRunUtcTimeTicks", StartRunUtcTimeTicks);
            if (value.ContainsKey("RunDurationTime"))
                value["RunDurationTime"] = RunDurationTime;
            else
                value.Add("RunDurationTime", RunDurationTime);

            if (value.ContainsKey("TriggerIndex"))
                value["TriggerIndex"] = TriggerIndex;
            else
                value.Add("TriggerIndex", TriggerIndex);

        }

        public virtual void ParseParameterFromDictionary(Dictionary<string, object> value)
        {
            // A key that is absent from the dictionary leaves the matching property unchanged.
            object shotobj = null;
            if (value.TryGetValue("RunParameter", out shotobj))
            {
                // RunParameter has to be applied before the Exposure key. The ExposureIndex setter
                // below then clears and resets the shot bits, so an explicit Exposure entry wins
                // over the bits carried in RunParameter.
                RunParameter = (EnumVisionModuleRunParameter)Convert.ToUInt64(shotobj);
            }
            if (value.TryGetValue(EnumVisionModuleRunParameter.Exposure.ToString(), out shotobj))
            {
                ExposureIndex = Convert.ToInt32(shotobj);
            }
            if (value.TryGetValue("Caller", out shotobj))
            {
                // Null string entries are skipped, whereas for Slot, TriggerIndex and VSN a null
                // converts to 0 through Convert and overwrites the current value.
                if (shotobj != null)
                    Caller = shotobj.ToString();
            }
            if (value.TryGetValue("ProjectCode", out shotobj))
            {
                if (shotobj != null)
                    ProjectCode = shotobj.ToString();
            }
            if (value.TryGetValue("PSN", out shotobj))
            {
                if (shotobj != null)
                    PSN = shotobj.ToString();
            }
            if (value.TryGetValue("FSN", out shotobj))
            {
                if (shotobj != null)
                    FSN = shotobj.ToString();
            }
            if (value.TryGetValue("Slot", out shotobj))
            {
                // Convert throws FormatException or InvalidCastException when the entry is not
                // numeric, and the properties already assigned above keep their new values.
                Slot = Convert.ToInt32(shotobj);
            }
            if (value.TryGetValue("TriggerIndex", out shotobj))
            {
                TriggerIndex = Convert.ToInt32(shotobj);
            }
            if (value.TryGetValue("VSN", out shotobj))
            {
                VSN = Convert.ToInt64(shotobj);
            }
            if (value.TryGetValue("CaptureUtcTimeTicks", out shotobj))
            {
                // Null timing entries are skipped, so existing ticks and durations survive a
                // dictionary that holds the key with no value.
                if (shotobj != null)
                    CaptureUtcTimeTicks = Convert.ToInt64(shotobj);
            }
            if (value.TryGetValue("CaptureDurationTime", out shotobj))
            {
                if (shotobj != null)
                    CaptureDurationTime = Convert.ToInt64(shotobj);
            }
            if (value.TryGetValue("StartRunUtcTimeTicks", out shotobj))
            {
                if (shotobj != null)
                    StartRunUtcTimeTicks = Convert.ToInt64(shotobj);
            }
            if (value.TryGetValue("RunDurationTime", out shotobj))
            {
                if (shotobj != null)
                    RunDurationTime = Convert.ToInt64(shotobj);
            }
        }
    }

}
