using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Xunit;
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Components;
using Zenteto.CommonModelLibrary.Users;
using DescriptionAttribute = Zenteto.CommonModelLibrary.Attr.DescriptionAttribute;
using ReadOnlyAttribute = Zenteto.CommonModelLibrary.Attr.ReadOnlyAttribute;

namespace Zenteto.CommonModelLibrary.Tests
{
    public class CoreSettings
    {
        public CoreSettings() { Ranged = 5; NoSetter = "n"; }

        [OrderIndex(3)] public int Speed { get; set; }

        [OrderIndex(1), DisplayName("StringResources.Language.BaudRate"), Category("StringResources.Language.Assembly")]
        public int Baud { get; set; }

        [OrderIndex(2), IntRange(Min = 0, Max = 10), System.ComponentModel.Description("range")]
        public int Ranged { get; set; }

        [OrderIndex(4), ReadOnly(true, false)] public string Locked { get; set; }

        [OrderIndex(5)] public string NoSetter { get; private set; }

        [OrderIndex(6), Permission(UserRoleTypeEnum.Administrator)] public string Secret { get; set; }

        [OrderIndex(7), DefaultSize(12)] public long Stamp { get; set; }

        [Browsable(false)] public string Hidden { get; set; }

        [Invisible] public string Inv { get; set; }

        [Ignore] public string Ign { get; set; }

        [System.Xml.Serialization.XmlIgnore] public List<int> Items { get; set; }
    }

    public enum CoreKind
    {
        [Abbreviation("ab"), Description("d-attr")] A,
        [System.ComponentModel.Description("d-sys")] B,
        C,
    }

    [Permission(UserRoleTypeEnum.Engineer), ReadOnly]
    public enum CoreGuarded { X }

    [System.ComponentModel.Description("widget")]
    public class CoreWidget
    {
        public CoreWidget() { }
        public CoreWidget(string tag) { Tag = tag; }
        public string Tag;
    }

    [UserClazz(typeof(CoreWidget)), UserClazz("Nope.Missing", "ZentetoCommonModelLibrary.Tests")]
    public class CoreWidgetUser : CoreWidget
    {
    }

    public class CorePacket
    {
        public int A { get; set; }
        public int B { get; set; }
        public int C { get; set; }
        public int D { get; set; }
        public int E { get; set; }
        public string Text { get; set; }
    }

    [DefaultSize(64)]
    public class CoreFixedPacket
    {
        public int A { get; set; }
    }

    public class CoreFramePacket
    {
        public short Head { get; set; }
        [DefaultSize(10)] public string Name { get; set; }
        public CorePacket Body { get; set; }
    }

    public class CoreDescriptorTests
    {
        private static string[] Names(PropertyDescriptorCollection props)
        {
            return props.Cast<PropertyDescriptor>().Select(p => p.Name).ToArray();
        }

        [Fact]
        public void GuestSeesAllowedPropertiesInOrderWithResourceNames()
        {
            var props = TypeDescriptor.GetProperties(new ZentetoPropertiesCollection(new CoreSettings()));
            Assert.Equal(new[] { "Baud", "Ranged", "Speed", "Locked", "NoSetter", "Stamp" }, Names(props));
            Assert.Equal("波特率", props["Baud"].DisplayName);
            Assert.Equal("程序集", props["Baud"].Category);
            Assert.True(props["Locked"].IsReadOnly);
            Assert.True(props["NoSetter"].IsReadOnly);
            Assert.False(props["Speed"].IsReadOnly);
        }

        [Fact]
        public void AdministratorAlsoSeesPermittedProperty()
        {
            var coll = new ZentetoPropertiesCollection(new CoreSettings());
            Assert.DoesNotContain("Secret", Names(coll.GetProperties()));
            try
            {
                UserManager.Instance().UserLoginSuccess(CoreUsersTests.Signed("adm1", UserRoleTypeEnum.Administrator));
                Assert.Contains("Secret", Names(coll.GetProperties()));
            }
            finally
            {
                UserManager.Instance().Logout();
            }
            Assert.DoesNotContain("Secret", Names(coll.GetProperties()));
        }

        [Fact]
        public void ValuesAreSetThroughTheValidator()
        {
            var target = new CoreSettings();
            var pd = new ZentetoPropertiesCollection(target).GetProperties()["Ranged"];
            Assert.Equal("range", pd.Description);
            pd.SetValue(target, 99);
            Assert.Equal(5, target.Ranged);
            Assert.Equal("数字范围0-10", pd.Description);
            pd.SetValue(target, 7);
            Assert.Equal(7, target.Ranged);
            Assert.Equal(7, pd.GetValue(target));
            Assert.Equal("range", pd.Description);
        }

        [Fact]
        public void FieldDetailNamesAndSizesTheProperty()
        {
            var props = new ZentetoPropertiesCollection(new CoreSettings(), null, "Line1").GetProperties();
            var speed = ((ZentetoPropertyDescriptor)props["Speed"]).GetFieldTargetDetail();
            var stamp = ((ZentetoPropertyDescriptor)props["Stamp"]).GetFieldTargetDetail();
            Assert.Equal("Line1.Speed", speed.ToPropertyFullName());
            Assert.Equal(4, speed.DefaultSize);
            Assert.Equal(12, stamp.DefaultSize);
            Assert.Equal(3, speed.OrderIndex);
        }

        [Fact]
        public void CopiedDetailKeepsReadOnlyWithChild()
        {
            var coll = new ZentetoPropertiesCollection(new CoreSettings());
            var props = coll.GetProperties();
            var locked = ((ZentetoPropertyDescriptor)props["Locked"]).GetFieldTargetDetail();
            var copy = ((ZentetoPropertyDescriptor)props["Speed"]).GetFieldTargetDetail();
            Assert.True(locked.ReadOnly);
            Assert.False(locked.ReadOnlyWithChild);
            typeof(ZentetoFieldAttributeDetail).GetMethod("CopyFrom", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(copy, new object[] { locked });
            Assert.True(copy.ReadOnly);
            Assert.False(copy.ReadOnlyWithChild);
        }

        [Fact]
        public void EnumAndTypeAttributesAreRead()
        {
            Assert.Equal("ab", AbbreviationAttribute.GetEnumAbbreviation(CoreKind.A));
            Assert.Equal("d-attr", DescriptionAttribute.GetEnumDescription(CoreKind.A));
            Assert.Equal("d-sys", DescriptionAttribute.GetEnumDescription(CoreKind.B));
            Assert.Equal("", DescriptionAttribute.GetEnumDescription(CoreKind.C));
            Assert.Equal("", AbbreviationAttribute.GetEnumAbbreviation((CoreKind)9));
            Assert.Equal("widget", DescriptionAttribute.GetObjectDescription(typeof(CoreWidgetUser)));
            Assert.Equal("", DescriptionAttribute.GetObjectDescription(typeof(CorePacket)));
            Assert.Equal(UserRoleTypeEnum.Guest | UserRoleTypeEnum.Engineer, PermissionAttribute.GetSupportRoles(typeof(CoreGuarded)));
            Assert.Equal(UserRoleTypeEnum.Guest, PermissionAttribute.GetSupportRoles(typeof(CoreKind)));
            Assert.True(ReadOnlyAttribute.IsReadonly(typeof(CoreGuarded)));
            Assert.False(ReadOnlyAttribute.IsReadonly(typeof(CoreKind)));
        }

        [Fact]
        public void DefaultSizeAddsUpPropertiesOfAClass()
        {
            Assert.Equal(20, DefaultSizeAttribute.MeasureClazzDefaultSize(typeof(CorePacket)));
            Assert.Equal(64, DefaultSizeAttribute.MeasureClazzDefaultSize(typeof(CoreFixedPacket)));
            Assert.Equal(2 + 10 + 20, DefaultSizeAttribute.MeasureClazzDefaultSize(typeof(CoreFramePacket)));
            Assert.Equal(10, DefaultSizeAttribute.MeasureLength(typeof(CoreFramePacket).GetProperty("Name")));
            Assert.Equal(0, DefaultSizeAttribute.MeasureLength(typeof(CoreFramePacket).GetProperty("Body")));
            Assert.Equal(4, DefaultSizeAttribute.MeasureLength(typeof(DateTime).GetProperty("Kind")));
            Assert.Equal(8, DefaultSizeAttribute.MeasureLength(typeof(DateTimeOffset).GetProperty("DateTime")));
            Assert.True(DefaultSizeAttribute.SetValue(typeof(CoreFixedPacket), 16));
            Assert.Equal(16, DefaultSizeAttribute.MeasureClazzDefaultSize(typeof(CoreFixedPacket)));
            DefaultSizeAttribute.SetValue(typeof(CoreFixedPacket), 64);
        }

        [Fact]
        public void ClassAttributesCreateInstancesByName()
        {
            var made = new UserClazzAttribute(typeof(CoreWidget)).CreateInstance("t1");
            Assert.Equal("t1", Assert.IsType<CoreWidget>(made).Tag);
            Assert.Null(new UserClazzAttribute("Nope.Missing", "ZentetoCommonModelLibrary.Tests").CreateInstance());
            var list = UserClazzAttribute.GenerateUserClazzInstance(new CoreWidgetUser());
            Assert.IsType<CoreWidget>(Assert.Single(list));
        }
    }
}
