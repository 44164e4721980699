/*
 * Holds a list of line-section profiles on top of the base plugin profile data, and keeps each
 * section bound to this profile as its parent. Both constructors start with an empty list. The
 * copy constructor and Clone go through CopyFrom, which either clones every section (deep) or
 * shares the other profile's section objects (shallow). In both cases it calls
 * CheckAndInitialize(this) on each section. CheckAndInitialize replaces a null list, which can
 * occur after DataContract deserialization because that does not run constructors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;

using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Machine.Profile;

namespace Zenteto.CommonModelLibrary.Settings
{
    /// <summary>
    /// 設備規格資料
    /// </summary>
    [Serializable()]
    [ComVisible(true)]
    [DataContract()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class MachineDesignPluginProfile : PluginProfileBase
    {
        #region Construction

        public MachineDesignPluginProfile()
            : base()
        {
            this.LineSections = new List<LineSectionProfile>();
        }//ctor()

        /// <summary>
        /// Chains to the parameterless constructor so LineSections exists before CopyFrom clears
        /// it, then copies deeply.
        /// </summary>
        public MachineDesignPluginProfile(PluginProfileBase other) : this() { this.CopyFrom(other, true); }

        public MachineDesignPluginProfile(string dllname, string name, string ver)
            : base(dllname, name, ver)
        {
            this.LineSections = new List<LineSectionProfile>();
        }//ctor()

        public override INodeCloneAble Clone()
        {
            return new MachineDesignPluginProfile(this);
        }//func Clone

        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            base.CopyFrom(obj, deepclone);
            // When obj is some other profile type, only the base data is copied and the current
            // LineSections stay as they are.
            if (obj is MachineDesignPluginProfile)
            {
                MachineDesignPluginProfile other = obj as MachineDesignPluginProfile;
                // Cleared first so sections from an earlier copy do not remain next to the copied
                // ones.
                this.LineSections.Clear();
                if (deepclone)
                {
                    foreach (LineSectionProfile line in other.LineSections)
                    {
                        LineSectionProfile lineclone = line.Clone() as LineSectionProfile;
                        this.LineSections.Add(lineclone);
                        // Each clone is re-parented to this profile after being added.
                        lineclone.CheckAndInitialize(this);
                    }//foreach
                }//if
                else
                {
                    // Shallow copy shares the same section objects with the source, and
                    // re-initializing them with this as parent makes them refer to this profile
                    // from then on.
                    this.LineSections.AddRange(other.LineSections);
                    foreach (LineSectionProfile line in this.LineSections) { line.CheckAndInitialize(this); }
                }//else
            }//if
        }//func CopyFrom

        public override bool IsPrivateProfile()
        {
            return true;
        }//func IsPrivateProfile()

        #endregion

        #region Loader

        public override void CheckAndInitialize(object obj_parent)
        {
            base.CheckAndInitialize(obj_parent);
            if (this.LineSections == null) { this.LineSections = new List<LineSectionProfile>(); }
            else
            {
                foreach (LineSectionProfile line in this.LineSections)
                {
                    line.CheckAndInitialize(this);
                }//foreach
            }//else
        }//func CheckAndInitialize()

        #endregion

        #region Properties

        [DataMember()]
        [Category("Design")]
        [DisplayName("StringResources.Language.LineSections")]
        [OrderIndex(1000)]
        [Permission(Users.UserRoleTypeEnum.Engineer)]
        public virtual List<LineSectionProfile> LineSections { get; set; }

        #endregion
    }//Class MachineDesignPluginProfile
}//Namespace
