/*
 * Holds the two tool-file settings for camera distortion correction: the checkerboard calibration
 * result and the image-processing tool. Each setter keeps only the file-name part of its input and
 * compares it case-insensitively with the stored name. It raises a property-change notification
 * only on a real change. The attributes show both settings in a property grid as an expandable
 * group, with custom editors and a fixed order; CopyFrom and Clone copy the two names straight
 * into the fields.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model.Data;
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.IO;
using System.Runtime.Serialization;


/// <summary>
/// 摄像头标定参数（畸变校正）
/// 
/// <para>ListVisionCalibrationBlockFolderFilesUITypeEditor</para>
/// </summary>
namespace Zenteto.CommonModelLibrary.Model.Vision
{

    [Serializable]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class CameraDistortionCalibrationProfile : AbstractCustomSerialize
    {
        /// <summary>
        /// 棋盘格畸变校准流程文件，例如：myCalCheckerboardResult.vpp
        /// 
        /// 该文件的输出结果为：CogCalibCheckerboardTool
        /// </summary>
        [DataMember]
        [Attr.Description("标定板标定结果")]
        [Category("Design")]
        [Editor("Zenteto.CommonControlLibrary.PropertyEditor.ListVisionCalibrationBlockFolderFilesUITypeEditor,ZentetoCommonControlLibrary", typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [OrderIndex(201)]
        public virtual string CheckerboardCalibrationResultToolName
        {
            get { return mCheckerboardCalibrationResultToolName; }
            set
            {
                // Null or empty input clears the name to an empty string. Otherwise only the file
                // name is kept, so "tools/board.vpp" is stored as "board.vpp".
                String temp_path = string.Empty;
                if (!string.IsNullOrEmpty(value))
                    temp_path = Path.GetFileName(value);

                // The comparison ignores case, so setting "BOARD.VPP" while "board.vpp" is stored
                // changes nothing and raises no notification.
                if (string.Compare(mCheckerboardCalibrationResultToolName, temp_path, true) != 0)
                {
                    String oldpath = mCheckerboardCalibrationResultToolName;
                    mCheckerboardCalibrationResultToolName = temp_path;
                    // The notification comes after the field update, so a listener that reads the
                    // property back sees the new name.
                    NotifyPropertyChanged(oldpath, value, "CheckerboardCalibrationResultToolName");
                }
            }
        }
        private string mCheckerboardCalibrationResultToolName = string.Empty;

        /// <summary>
        /// 图像处理工具流程文件
        /// 
        /// 输出结果为：图像转换后的图像集
        /// </summary>
        [DataMember]
        [Attr.Description("校准图像处理工具")]
        [Category("Design")]
        [Editor("Zenteto.CommonControlLibrary.PropertyEditor.ListVisionToolBlockFolderFilesUITypeEditor,ZentetoCommonControlLibrary", typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [OrderIndex(211)]
        public virtual string ProcessImageToolName
        {
            get { return mProcessImageToolName; }
            set
            {
                String temp_path = string.Empty;
                if (!string.IsNullOrEmpty(value))
                    temp_path = Path.GetFileName(value);

                // The same rule applies as for the calibration name: trim to the file name, then
                // update and notify only if the name differs ignoring case.
                if (string.Compare(mProcessImageToolName, temp_path, true) != 0)
                {
                    String oldpath = mProcessImageToolName;
                    mProcessImageToolName = temp_path;
                    NotifyPropertyChanged(oldpath, value, "ProcessImageToolName");
                }
            }
        }
        private string mProcessImageToolName = string.Empty;


        public CameraDistortionCalibrationProfile() : base()
        {
        }

        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            // Null or any other type leaves this profile unchanged.
            if (obj == null || !(obj is CameraDistortionCalibrationProfile))
                return;

            var profile = obj as CameraDistortionCalibrationProfile;
            // These lines write the fields directly and bypass the setters, so copying raises no
            // change notifications. For these two strings, deepclone makes no difference.
            mProcessImageToolName = profile.mProcessImageToolName;
            mCheckerboardCalibrationResultToolName = profile.mCheckerboardCalibrationResultToolName;
        }
        public override INodeCloneAble Clone()
        {
            var result = new CameraDistortionCalibrationProfile();
            // Builds a blank profile and fills it through CopyFrom.
            result.CopyFrom(this, true);
            return result;
        }
    }
}
