using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using Zenteto.CommonModelLibrary.Users;
using Zenteto.CommonModelLibrary.Utils;
using Zenteto.CommonModelLibrary.Utils.Serializer;
using Zenteto.CommonModelLibrary.View;

namespace Zenteto.CommonModelLibrary.Tests
{
    public abstract class CoreShape
    {
        public int Size;
    }

    public class CoreCircle : CoreShape
    {
        public int Radius;
    }

    public class CoreBox
    {
        public CoreShape Shape;
    }

    public class CoreTheme : IColorTheme
    {
    }

    public class CoreSerializationTests : IDisposable
    {
        private readonly string mPath = Path.Combine(Path.GetTempPath(), "core-ser-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (File.Exists(mPath)) File.Delete(mPath);
        }

        private static UserInfo Sample()
        {
            return new UserInfo("u1", "bob", UserRoleTypeEnum.Engineer) { LoginToken = "t", Remark = "r", TargetID = "T", VerifyCode = "v", LoginTimeTicks = 636000000000000000 };
        }

        private static void AssertSame(UserInfo a, UserInfo b)
        {
            Assert.Equal(
                new object[] { a.ID, a.Name, a.Roles, a.LoginTimeTicks, a.LoginToken, a.Remark, a.TargetID, a.VerifyCode },
                new object[] { b.ID, b.Name, b.Roles, b.LoginTimeTicks, b.LoginToken, b.Remark, b.TargetID, b.VerifyCode });
        }

        [Fact]
        public void UserRoundTripsThroughXmlFileWithFullNameRoot()
        {
            SerializerHelper.InitAssemblyClazz(typeof(UserInfo).Assembly);
            SerializerHelper.Serializer(Sample(), mPath, SerializerHelper.SerializerMode.Xml);
            Assert.Contains("<Zenteto.CommonModelLibrary.Users.UserInfo ", File.ReadAllText(mPath));
            AssertSame(Sample(), SerializerHelper.Deserialize<UserInfo>(mPath, SerializerHelper.SerializerMode.Xml));
        }

        [Fact]
        public void UserRoundTripsThroughBinaryFile()
        {
            SerializerHelper.Serializer(Sample(), mPath, SerializerHelper.SerializerMode.Binary);
            AssertSame(Sample(), (UserInfo)SerializerHelper.Deserialize(typeof(UserInfo), mPath, SerializerHelper.SerializerMode.Binary));
            Assert.Throws<NotSupportedException>(() => SerializerHelper.Serializer(Sample(), mPath, SerializerHelper.SerializerMode.Memory));
            Assert.Throws<NotSupportedException>(() => SerializerHelper.Deserialize<UserInfo>(mPath, SerializerHelper.SerializerMode.Memory));
            Assert.Throws<ArgumentException>(() => SerializerHelper.Serializer(null, mPath, SerializerHelper.SerializerMode.Xml));
        }

        [Fact]
        public void RegisteredSubclassIsAKnownXmlType()
        {
            var box = new CoreBox { Shape = new CoreCircle { Size = 2, Radius = 3 } };
            SerializerHelper.RemoveCustomSerializerClazz(typeof(CoreCircle));
            Assert.Throws<InvalidOperationException>(() => SerializerHelper.Serializer(box, mPath, SerializerHelper.SerializerMode.Xml));
            SerializerHelper.RegisterCustomSerializerClazz(typeof(CoreCircle));
            try
            {
                Assert.Contains(typeof(CoreCircle), SerializerHelper.DumpSerializerClazz(typeof(CoreShape)));
                SerializerHelper.Serializer(box, mPath, SerializerHelper.SerializerMode.Xml);
                Assert.Contains("\"Zenteto.CommonModelLibrary.Tests.CoreCircle\"", File.ReadAllText(mPath));
                var back = (CoreCircle)SerializerHelper.Deserialize<CoreBox>(mPath, SerializerHelper.SerializerMode.Xml).Shape;
                Assert.Equal(3, back.Radius);
            }
            finally
            {
                SerializerHelper.RemoveCustomSerializerClazz(typeof(CoreCircle));
            }
        }

        [Fact]
        public void InitAssemblyClazzRegistersSerializableTypesAndThemes()
        {
            Assert.True(SerializerHelper.CheckAndRegisterSerializerClazz(typeof(UserInfo)));
            Assert.False(SerializerHelper.CheckAndRegisterSerializerClazz(typeof(CoreShape)));
            Assert.False(SerializerHelper.CheckAndRegisterSerializerClazz(typeof(CoreBox)));
            SerializerHelper.InitAssemblyClazz(typeof(CoreTheme).Assembly);
            Assert.Equal(typeof(CoreTheme), ColorThemeTypeConverterManager.Instance().GetByName("coretheme"));
            Assert.Equal(typeof(CoreTheme), ColorThemeTypeConverterManager.Instance().GetByFullName("Zenteto.CommonModelLibrary.Tests.CoreTheme"));
            Assert.Null(ColorThemeTypeConverterManager.Instance().GetByName("CoreShape"));
            Assert.IsType<CoreTheme>(Assert.Single(ColorThemeTypeConverterManager.Instance().DumpObject()));
        }

        [Fact]
        public void UserRoundTripsThroughJson()
        {
            var json = SerializerHelper.ObjectToJson(Sample());
            Assert.Contains("\"ID\":\"u1\"", json);
            Assert.Contains("\"Roles\":4", json);
            AssertSame(Sample(), SerializerHelper.FromJson<UserInfo>(json));
            AssertSame(Sample(), (UserInfo)SerializerHelper.FromJson(typeof(UserInfo), json));
            Assert.Null(SerializerHelper.FromJson<UserInfo>(""));
            Assert.Equal("", SerializerHelper.ObjectToJson(null));
        }

        [Fact]
        public void DeepCloneCopiesIntoANewObject()
        {
            var user = Sample();
            var clone = (UserInfo)new MemoryBinarySerializer().DeepClone(user);
            Assert.NotSame(user, clone);
            AssertSame(user, clone);
        }

        [Fact]
        public void CacheDataIsStoredLoadedAndDropped()
        {
            var name = "core-cache-" + Guid.NewGuid().ToString("N") + ".dat";
            var file = Path.Combine(AppHelper.GetApplicationCommonDataPath(), "common", name);
            SerializerHelper.StoreBinaryCacheData(new List<string> { "a", "b" }, name);
            Assert.Equal(new[] { "a", "b" }, SerializerHelper.LoadBinaryCacheData<List<string>>(name));
            Assert.Equal(new[] { "a", "b" }, SerializerHelper.LoadBinaryCacheData<List<string>>(name, true));
            Assert.False(File.Exists(file));
            Assert.Null(SerializerHelper.LoadBinaryCacheData<List<string>>(name));
            File.WriteAllText(file, "not binary");
            Assert.Null(SerializerHelper.LoadBinaryCacheData<List<string>>(name));
            Assert.False(File.Exists(file));
            SerializerHelper.StoreBinaryCacheData(new List<string>(), name);
            SerializerHelper.StoreBinaryCacheData(null, name);
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void PlainXmlAndBinaryHelpersRoundTripAndMissFilesQuietly()
        {
            SerializerHelper.XmlSerialize(mPath, Sample());
            Assert.Contains("<UserInfo ", File.ReadAllText(mPath));
            AssertSame(Sample(), SerializerHelper.XmlDeserailize<UserInfo>(mPath));
            SerializerHelper.BinarySerialize(mPath, Sample());
            AssertSame(Sample(), SerializerHelper.BinaryDeserialize<UserInfo>(mPath));
            File.Delete(mPath);
            Assert.Null(SerializerHelper.XmlDeserailize<UserInfo>(mPath));
            Assert.Null(SerializerHelper.BinaryDeserialize<UserInfo>(mPath));
        }
    }
}
