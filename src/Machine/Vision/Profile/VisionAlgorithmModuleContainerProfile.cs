/*
 * Holds a composite algorithm step whose sub-steps are other algorithm profiles kept in an ordered
 * list. The Childs setter copies an assigned list into the single internal list rather than
 * storing the list itself. It raises a change notice only when the count or a child's Name, Enable
 * or Remark differs. CopyFrom and CheckAndInitialize both pass this container to each child's
 * CheckAndInitialize, so nested containers are walked recursively. Clone deep-copies, giving the
 * new container its own cloned children.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Users;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;

namespace Zenteto.CommonModelLibrary.Machine.Vision.Profile
{
    /// <summary>
    /// 视觉算法模块
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [Description("视觉算法模块配置信息")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [CustomImplClz("Zenteto.CommonDeviceCommunicate.Machine.Vision.VisionAlgorithmModuleContainer", "ZentetoCommonDeviceCommunicate")]
    public class VisionAlgorithmModuleContainerProfile : VisionAlgorithmModuleProfile
    {
        /// <summary>
        /// 子模块
        /// </summary>
        [DataMember(Order = 9000)]
        [Attr.Description("子算法集合")]
        [DisplayName("子算法集合")]
        [Category("算法")]
        [Editor("Zenteto.CommonControlLibrary.PropertyEditor.ListVisionAlgorithmCollectionUITypeEditor,ZentetoCommonControlLibrary", typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Permission(UserRoleTypeEnum.Administrator | UserRoleTypeEnum.Engineer)]
        [OrderIndex(9000)]
        public List<VisionAlgorithmModuleProfile> Childs
        {
            // Returns the internal list itself, so adding to or removing from it directly changes
            // the children without any notification.
            get => mChildList;
            set
            {
                if (mChildList == null)
                {
                    mChildList = new List<VisionAlgorithmModuleProfile>();
                }
                // Assigning null empties the list rather than storing null. The notice is raised
                // only if there were children, with a copy of them as the old value and null as
                // the new one.
                if (value == null)
                {
                    if (mChildList.Count > 0)
                    {
                        var old = new List<VisionAlgorithmModuleProfile>(mChildList);
                        mChildList.Clear();
                        NotifyPropertyChanged(old, value);
                    }
                    return;
                }
                else
                {

                    // A different count replaces the whole content. For example, with 2 children,
                    // assigning a list of 3 puts those 3 into the same list object and reports the
                    // old 2.
                    if (value.Count != mChildList.Count)
                    {
                        var old = new List<VisionAlgorithmModuleProfile>(mChildList);
                        mChildList.Clear();
                        mChildList.AddRange(value);
                        NotifyPropertyChanged(old, value);
                        return;
                    }
                    // With equal counts, children are compared pairwise by position on Name,
                    // Enable and Remark only, and the first mismatch replaces the whole list. If
                    // all pairs match, the assignment is ignored and the current child objects
                    // stay, even when the assigned list holds different objects with other
                    // settings.
                    for (int i = 0; i < value.Count; i++)
                    {
                        if (String.Compare(value[i].Name, mChildList[i].Name) != 0
                            || value[i].Enable != mChildList[i].Enable
                            || String.Compare(value[i].Remark, mChildList[i].Remark) != 0
                            )
                        {
                            var old = new List<VisionAlgorithmModuleProfile>(mChildList);
                            mChildList.Clear();
                            mChildList.AddRange(value);
                            NotifyPropertyChanged(old, value);
                            return;
                        }
                    }
                }


            }
        }
        /// <summary>
        /// The initializer runs for every constructor, so each new instance starts with an empty
        /// child list.
        /// </summary>
        private List<VisionAlgorithmModuleProfile> mChildList { get; set; } = new List<VisionAlgorithmModuleProfile>();

        public VisionAlgorithmModuleContainerProfile()
        { }
        public VisionAlgorithmModuleContainerProfile(string name)
            : base(name)
        {
        }
        public VisionAlgorithmModuleContainerProfile(AbstractNodeBase other)
            : base(other)
        {
        }

        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            base.CopyFrom(obj, deepclone);
            if (obj is VisionAlgorithmModuleContainerProfile)
            {
                var algorithmModule = obj as VisionAlgorithmModuleContainerProfile;
                // The list is emptied before the source is read, so a source whose list is null
                // leaves this container with no children.
                if (mChildList == null)
                {
                    mChildList = new List<VisionAlgorithmModuleProfile>();
                }
                else
                {
                    mChildList.Clear();
                }
                if (algorithmModule.mChildList != null)
                {
                    // A deep copy clones each child and links the clone to this container. A
                    // shallow copy shares the same child objects with the source and passes each
                    // one to CheckAndInitialize with this container as the argument, while the
                    // source still lists it.
                    if (deepclone)
                    {
                        foreach (var data in algorithmModule.mChildList)
                        {
                            var child = data.Clone() as VisionAlgorithmModuleProfile;
                            mChildList.Add(child);
                            child.CheckAndInitialize(this);
                        }
                    }
                    else
                    {
                        mChildList.AddRange(algorithmModule.Childs);
                        foreach (var item in algorithmModule.mChildList)
                        {
                            item.CheckAndInitialize(this);
                        }
                    }
                }
            }
        }

        public override void CheckAndInitialize(object obj_parent)
        {
            // Base initialization runs first. A null list is then replaced by an empty one.
            // Otherwise each child receives this container, which reaches grandchildren when a
            // child is itself a container.
            base.CheckAndInitialize(obj_parent);
            if (mChildList == null)
            {
                mChildList = new List<VisionAlgorithmModuleProfile>();
            }
            else
            {
                foreach (var data in mChildList)
                {
                    data.CheckAndInitialize(this);
                }
            }
        }

        public override INodeCloneAble Clone()
        {
            // Cloning is always deep, so the copy's children are separate clones and are not
            // shared with this container.
            var node = new VisionAlgorithmModuleContainerProfile();
            node.CopyFrom(this, true);
            return node;
        }
    }
}
