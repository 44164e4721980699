/*
 * Holds the settings for a MIDI output connection: device number, open option, volume, scale,
 * instrument byte and play duration, plus the name of a custom implementation class. The
 * CustomImplConnection attribute names the connection type and assembly that pair with this
 * profile. Construction defaults the device type to Midi and otherwise defers to
 * UserCustomCommunicationProfile. CopyFrom lays the MIDI fields over the base copy, and Clone
 * builds a new profile through the copy constructor, which copies with deepclone set to true. The
 * event container is overridden so it is hidden from browsing and marked read-only.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Communication.Profile.UserCustom;
using Zenteto.CommonModelLibrary.Model;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Zenteto.CommonModelLibrary.Communication.Profile.Audio
{
    [Serializable]
    [ComVisible(true), DataContract()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [CustomImplConnection("Zenteto.CommonDeviceCommunicate.Communicate.Audio.MidiOutConnection", "ZentetoCommonDeviceCommunicate")]
    public class MidiOutputProfile : UserCustomCommunicationProfile, IUserDefineCustomClzzTypeName
    {
        /// <summary>
        /// Chains to the two-argument constructor with an empty name and the Midi device type.
        /// </summary>
        public MidiOutputProfile()
            : this(string.Empty)
        {

        }

        public MidiOutputProfile(string name)
            : this(name, EnumCommunicationDevice.Midi)
        {

        }

        public MidiOutputProfile(string name, EnumCommunicationDevice device)
            : base(name, device)
        {
        }

        /// <summary>
        /// Builds a default MIDI profile, then copies other with deepclone true; a source that is
        /// not a MIDI profile contributes only what the base CopyFrom takes.
        /// </summary>
        public MidiOutputProfile(AbstractNodeBase other)
            : this()
        {
            CopyFrom(other, true);
        }


        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            if (obj == null)
                return;
            // The base copy runs first, so the MIDI fields are applied on top of the shared
            // profile state; these fields are value types, so deep and shallow copies treat them
            // the same.
            base.CopyFrom(obj, deepclone);
            if (obj is MidiOutputProfile)
            {
                MidiOutputProfile srcobj = obj as MidiOutputProfile;
                mDeviceID = srcobj.mDeviceID;
                mOpenFlag = srcobj.mOpenFlag;
                mCustomClzzTypeName = srcobj.mCustomClzzTypeName;
                mVolume = srcobj.mVolume;
                // These two go through their setters, so unlike the fields assigned directly they
                // raise change notifications when the values differ.
                this.MusicalInstruments = srcobj.MusicalInstruments;
                this.MusicalScale = srcobj.MusicalScale;
                mPlayDuration = srcobj.mPlayDuration;
            }
        }

        /// <summary>
        /// Numeric settings start at zero and the class name starts empty until set or copied.
        /// </summary>
        private string mCustomClzzTypeName = string.Empty;
        private uint mDeviceID;
        private uint mOpenFlag;
        private byte mVolume;
        private byte mMusicalScale;
        private byte mMusicalInstruments;
        private int mPlayDuration;


        /// <summary>
        /// 实现客制化的那个类的名字
        /// </summary>
        [DataMember()]
        [Zenteto.CommonModelLibrary.Attr.Description("选择自定义实现的处理类，方便客制化。")]
        [Category("Default")]
        [DisplayName("StringResources.Language.CustomClzzTypeName")]
        [Editor("Zenteto.CommonControlLibrary.PropertyEditor.ListMidiDeviceConnectionUITypeEditor,ZentetoCommonControlLibrary", typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [OrderIndex(312)]
        public virtual string CustomClzzTypeName
        {
            get { return mCustomClzzTypeName; }
            set
            {
                // Notification fires only when the string value really changes.
                if (mCustomClzzTypeName != value)
                {
                    string old = mCustomClzzTypeName;
                    mCustomClzzTypeName = value;
                    NotifyPropertyChanged(old, value);
                }
            }
        }

        [DataMember()]
        [XmlAttribute()]
        [System.ComponentModel.Description("设备编号")]
        [DisplayName("设备编号")]
        [Category("Data")]
        [OrderIndex(110)]
        public virtual uint DeviceID
        {
            get { return mDeviceID; }
            set
            {
                if (mDeviceID != value)
                {
                    uint old = mDeviceID;
                    mDeviceID = value;
                    NotifyPropertyChanged(old, value);
                }
            }
        }

        [DataMember()]
        [XmlAttribute()]
        [System.ComponentModel.Description("打开选项，一般也设置为0。")]
        [DisplayName("打开选项")]
        [Category("Data")]
        [OrderIndex(111)]
        public virtual uint OpenFlag
        {
            get { return mOpenFlag; }
            set
            {
                if (mOpenFlag != value)
                {
                    uint old = mOpenFlag;
                    mOpenFlag = value;
                    NotifyPropertyChanged(old, value);
                }
            }
        }
        [DataMember()]
        [XmlAttribute()]
        [System.ComponentModel.Description("音量, 范围 0x0-0x7f")]
        [DisplayName("音量")]
        [Category("Data")]
        [OrderIndex(111)]
        public virtual byte Volume
        {
            get { return mVolume; }
            set
            {
                // Any byte is stored; the range given in the description is not applied by this
                // setter.
                if (mVolume != value)
                {
                    var old = mVolume;
                    mVolume = value;
                    NotifyPropertyChanged(old, value);
                }
            }
        }
        [DataMember()]
        [XmlAttribute()]
        [System.ComponentModel.Description("音阶, 范围 0x0-7f")]
        [DisplayName("音阶")]
        [Category("Data")]
        [OrderIndex(111)]
        public virtual byte MusicalScale
        {
            get { return mMusicalScale; }
            set
            {
                if (mMusicalScale != value)
                {
                    var old = mMusicalScale;
                    mMusicalScale = value;
                    NotifyPropertyChanged(old, value);
                }
            }
        }
        [DataMember()]
        [XmlAttribute()]
        [System.ComponentModel.Description("乐器类型, 范围 0x90-0x9f 其中0x99为鼓类，其余皆为钢琴")]
        [DisplayName("乐器")]
        [Category("Data")]
        [OrderIndex(111)]
        public virtual byte MusicalInstruments
        {
            get { return mMusicalInstruments; }
            set
            {
                // Any byte is stored as given; how the instrument byte is read is left to the
                // connection that uses it.
                if (mMusicalInstruments != value)
                {
                    var old = mMusicalInstruments;
                    mMusicalInstruments = value;
                    NotifyPropertyChanged(old, value);
                }
            }
        }

        /// <summary>
        /// 持续播放的时长，
        /// >1 播放xx毫秒后自动停止
        /// =0 开始后，一直播放，需要后续手工调用命令来完成控制！
        /// </summary>
        [DataMember()]
        [XmlAttribute()]
        [System.ComponentModel.Description("持续播放时长, 毫秒")]
        [DisplayName("播放时长")]
        [Category("Data")]
        [OrderIndex(111)]
        public virtual int PlayDuration
        {
            get { return mPlayDuration; }
            set
            {
                // Only the number is stored, negative values included; how the duration is
                // applied, as the summary above describes, is left to the connection that reads
                // it.
                if (mPlayDuration != value)
                {
                    int old = mPlayDuration;
                    mPlayDuration = value;
                    NotifyPropertyChanged(old, value);
                }
            }
        }
        /// <summary>
        /// 定义一堆事件的容器！这些都是基本事件。
        /// </summary>
        [DataMember()]
        [Category("StringResources.Language.Category_Events")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [OrderIndex(5000)]
        [Zenteto.CommonModelLibrary.Attr.ReadOnly(true,true)]
        public override Zenteto.CommonModelLibrary.Communication.Events.StationEventContainer EventContainer { get; set; }

        /// <summary>
        /// Because EventContainer is overridden as an auto-property, the base class's reads and
        /// writes of EventContainer use this override's own storage, and the clone built here gets
        /// its container through CopyFrom(this, true).
        /// </summary>
        public override INodeCloneAble Clone()
        {
            return new MidiOutputProfile(this);
        }
    }
}
