/*
 * Keeps a process-wide registry of model types and routes persistence of objects through XML,
 * binary and JSON formats. Types enter the registry either by an assembly scan in
 * InitAssemblyClazz, which filters each type through CheckAndRegisterSerializerClazz and
 * CheckClazz, or directly through RegisterCustomSerializerClazz. Each entry maps a type to
 * XmlAttributes that name its XML root and type by the full type name. The JSON methods pass the
 * whole registry as known types, so registered subtypes can appear where their base types are
 * declared. Serializer and Deserialize pick a file serializer by SerializerMode, and the binary
 * cache helpers build on them for files under the application's common data folder.
 */
using Zenteto.CommonModelLibrary.Common;
using Zenteto.CommonModelLibrary.Communication.Content;
using Zenteto.CommonModelLibrary.Communication.Events;
using Zenteto.CommonModelLibrary.Communication.Profile;
using Zenteto.CommonModelLibrary.Communication.Profile.MotionCard;
using Zenteto.CommonModelLibrary.Communication.Protocol;
using Zenteto.CommonModelLibrary.Machine;
using Zenteto.CommonModelLibrary.Machine.Data;
using Zenteto.CommonModelLibrary.Machine.Data.Events;
using Zenteto.CommonModelLibrary.Machine.TaskFlow;
using Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile;
using Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Module;
using Zenteto.CommonModelLibrary.Machine.Vision;
using Zenteto.CommonModelLibrary.Machine.Vision.Profile;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.Data;
using Zenteto.CommonModelLibrary.Model.DataStore;
using Zenteto.CommonModelLibrary.Model.Motion.IO;
using Zenteto.CommonModelLibrary.Model.Motion.Motor;
using Zenteto.CommonModelLibrary.Model.Position;
using Zenteto.CommonModelLibrary.Model.Vision;
using Zenteto.CommonModelLibrary.Settings;
using Zenteto.CommonModelLibrary.Users;
using Zenteto.CommonModelLibrary.Utils.Serializer;
using Zenteto.CommonModelLibrary.View;
using Zenteto.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml.Serialization;

namespace Zenteto.CommonModelLibrary.Utils
{
    /// <summary>
    /// 统一的序列化/反序列化帮助类
    /// </summary>
    public sealed class SerializerHelper
    {
        /// <summary>
        /// Registry keyed by type, with XmlAttributes naming each type by its full name. Although
        /// it is a concurrent dictionary, InitAssemblyClazz and DumpSerializerClazz(Type) also lock
        /// on it; that lock only orders them against other code locking the same object, not
        /// against CheckAndRegisterSerializerClazz, which adds entries without it.
        /// </summary>
        internal static readonly ConcurrentDictionary<Type, XmlAttributes> gCacheSerializerList = new ConcurrentDictionary<Type, XmlAttributes>();
        /// <summary>
        /// A type qualifies when it is assignable to any of these, for example a subclass of
        /// AbstractProtocolBase or the Point type itself.
        /// </summary>
        private static readonly Type[] GLOBAL_BASE_CLZZ_TYPE =
        {
            typeof(AbstractProtocolBase),typeof(AbstractMessageContentBase),typeof(AbstractCommunicationProfile)
            ,typeof(IoBitProfile),typeof(ExtendIoModuleProfile),typeof(MotorAxisProfile),typeof(RouteProfile)
            ,typeof(StationIdentify),typeof(UserInfo),typeof(StringKeyValuePair),typeof(UShortBoolKeyValuePair)
            ,typeof(IntegerBoolKeyValuePair),typeof(StringIntKeyValuePair),typeof(DataBlockInfo),typeof(PluginSettingsPair),
            typeof(AbstractProfileSettings),typeof(AbstractStationEventBase),typeof(StationEventContainer),typeof(AbstractCollectDataBase),
           typeof(ProcessResultInfo),typeof(TrayItemInfo),typeof(TrayInfo),typeof(AbstractTaskFlowProfile),
            typeof(VisionAlgorithmModuleProfile),typeof(AbstractMotorMoveProfile),typeof(IoInputRelateOutputAction),
            typeof(Point),typeof(Rectangle),typeof(AbstractCustomSerialize),typeof(AbstractDataStoreBase),typeof(MachineEventProfile)
        };
        /// <summary>
        /// Checked before the base list, so a type assignable to one of these is rejected even if
        /// it also derives from a base type, unless the namespace rule in CheckClazz accepted it
        /// first.
        /// </summary>
        private static readonly Type[] GLOBAL_IGNORE_CLZZ_TYPE =
        {
            typeof(VisionAlgorithmOperateResult),typeof(ProductCameraProcessTraceInfo)
        };
        /// <summary>
        /// Memory has no branch in Serializer or Deserialize, so passing it there throws
        /// NotSupportedException.
        /// </summary>
        public enum SerializerMode
        {
            Xml,
            Binary,
            Memory//内存cache
        }
        public static void DumpXmlSerializerClzz(Action<string> dumpstring)
        {
            // A null callback falls back to console output; the header line carries the registry
            // count at the time of the call.
            if (dumpstring == null)
                dumpstring = Console.WriteLine;
            dumpstring(">>>>>>>>>>>DumpXmlSerializerClzz>>>>>>" + SerializerHelper.gCacheSerializerList.Count + ">>>>>>>");
            foreach (var t in SerializerHelper.gCacheSerializerList.Keys)
            {
                dumpstring(t.FullName);
            }
            dumpstring("<<<<<<<<<<<DumpXmlSerializerClzz<<<<<<<<<<<<<<<<<<<<<<<<<<<");
        }
        public static void InitAssemblyClazz(Assembly assembly)
        {
            if (assembly == null)
                return;
            // GetTypes throws if a type in the assembly cannot be loaded, and that exception
            // reaches the caller before any registration happens.
            Type[] items = assembly.GetTypes();
            lock (gCacheSerializerList)
            {
                if (items != null && items.Length > 0)
                {
                    Array.ForEach(items, s =>
                    {
                        // Types accepted by the registry filter are also offered to three profile
                        // managers; every other type, including one rejected only for lacking a
                        // public parameterless constructor, goes to the vision module manager
                        // instead.
                        if (CheckAndRegisterSerializerClazz(s))
                        {
                            //序列化
                            UserClazzTypeManager<TaskFlowProfileTypeConverterManager, TaskFlowModuleProfile>.Instance().CheckAndRegisterType(s);
                            UserClazzTypeManager<CommunicateProfileTypesManager, AbstractCommunicationProfile>.Instance().CheckAndRegisterType(s);
                            UserClazzTypeManager<VisionAlgorithmModuleProfileTypeConverterManager, VisionAlgorithmModuleProfile>.Instance().InitAssemblyClazz(s);
                        }
                        else
                        {
                            UserClazzTypeManager<VisionAlgorithmModuleTypeConverterManager, AbstractVisionAlgorithmModuleBase>.Instance().InitAssemblyClazz(s);
                        }
                    });
                }
            }
            // After the per-type pass, the whole type array is handed to four further managers
            // outside the lock.
            if (items == null || items.Length == 0)
                return;
            UserClazzTypeManager<TaskFlowModuleTypeConverterManager, AbstractTaskFlowModuleBase>.Instance().InitAssemblyClazz(items);
            UserClazzTypeManager<TaskFlowControllerTypeConverterManager, AbstractTaskFlowControllerBase>.Instance().InitAssemblyClazz(items);

            UserClazzTypeManager<Communication.DeviceConnectionTypeConverterManager, Communication.Transfer.IConnection>.Instance().InitAssemblyClazz(items);

            UserClazzTypeManager<ColorThemeTypeConverterManager, IColorTheme>.Instance().InitAssemblyClazz(items);
        }
        private static bool CheckClazz(Type s)
        {
            // Order matters: a type whose full name starts with the communication profile
            // namespace is accepted before the ignore list is consulted; then ignored types are
            // rejected, then base types accepted, and anything else returns false.
            if (s.FullName.StartsWith("Zenteto.CommonModelLibrary.Communication.Profile"))
            {
                return true;
            }
            foreach (var i in GLOBAL_IGNORE_CLZZ_TYPE)
            {
                if (i.IsAssignableFrom(s))
                    return false;
            }
            foreach (var item in GLOBAL_BASE_CLZZ_TYPE)
            {
                if (item.IsAssignableFrom(s))
                    return true;
            }

            return false;
        }
        /// <summary>
        /// 成功返回
        /// 
        /// False:如果是需要支持序列化的类,但是找不到默认的构造函数,则返回false
        /// 其他返回True,也可能存在即使为True的情况,他也不一定是可用的.
        /// 
        /// 请使用
        ///             if (!Zenteto.CommonModelLibrary.Utils.SerializerHelper.CheckAndRegisterSerializerClazz(value.GetType()))
        ///                    throw new Exception("无效的参数,需要支持序列化,并且拥有默认的构造函数");
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool CheckAndRegisterSerializerClazz(Type s)
        {
            if (s == null)
                return false;
            // Nested types report IsPublic as false, so even public nested classes are rejected
            // here, as are types not marked serializable.
            if (!s.IsPublic || s.IsAbstract || s.IsInterface || !s.IsSerializable)
                return false;
            try
            {
                // A type already in the registry returns true without rerunning the checks, so
                // entries added by RegisterCustomSerializerClazz pass as well.
                if (gCacheSerializerList.ContainsKey(s))
                    return true;
                if (CheckClazz(s))
                {
                    //检查是否存在构造函数
                    if (s.GetConstructor(new Type[] { }) == null)
                    {
                        Console.WriteLine("Clz:" + s.FullName + ", has no Serializable Constructor");
                        return false;
                    }

                    // Using the full name for root and type keeps two classes named Point in
                    // different namespaces from mapping to the same XML element name.
                    XmlAttributes xa = new XmlAttributes()
                    {
                        XmlRoot = new XmlRootAttribute() { ElementName = s.FullName },
                        XmlType = new XmlTypeAttribute() { TypeName = s.FullName }
                    };

                    // If another thread registered the type in between, TryAdd returns false, but
                    // the method still reports true because the type is present either way.
                    gCacheSerializerList.TryAdd(s, xa);
                    return true;
                }
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Skips every filter, so abstract types or types without a parameterless constructor can
        /// be registered this way; an already registered type keeps its existing attributes.
        /// </summary>
        public static void RegisterCustomSerializerClazz(Type value)
        {
            if (value == null)
                return;
            if (!SerializerHelper.gCacheSerializerList.ContainsKey(value))
            {
                var xa = new XmlAttributes()
                {
                    XmlRoot = new XmlRootAttribute() { ElementName = value.FullName },
                    XmlType = new XmlTypeAttribute() { TypeName = value.FullName }
                };

                gCacheSerializerList.TryAdd(value, xa);
            }
        }
        /// <summary>
        /// 获取当前的序列化器的类型列表
        /// </summary>
        /// <returns></returns>
        public static IList<Type> DumpSerializerClazz()
        {
            // Returns a copy, so later registrations do not change the returned list.
            return new List<Type>(gCacheSerializerList.Keys);
        }

        public static Type[] DumpSerializerClazz(Type root_clz)
        {
            List<Type> list = new List<Type>();
            //加上同步
            lock (SerializerHelper.gCacheSerializerList)
            {
                foreach (var item in SerializerHelper.gCacheSerializerList.Keys)
                {
                    // Includes root_clz itself when it is registered, since IsAssignableFrom is
                    // true for the same type; a null root_clz throws as soon as any key is tested.
                    if (root_clz.IsAssignableFrom(item))
                        list.Add(item);
                }
            }

            return list.ToArray();
        }
        public static void RemoveCustomSerializerClazz(Type value)
        {
            if (value == null)
                return;
            XmlAttributes xa;
            // Removing a type that is not registered does nothing.
            SerializerHelper.gCacheSerializerList.TryRemove(value, out xa);
        }
        /// <summary>
        /// 提供统一的序列化操作方法
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="path"></param>
        /// <param name="mode"></param>
        public static void Serializer(object obj, string path, SerializerHelper.SerializerMode mode)
        {
            // Arguments are checked before the mode, so a null object fails with ArgumentException
            // even for an unsupported mode.
            if (obj == null || string.IsNullOrEmpty(path))
            {
                throw new ArgumentException("Invalid parameters...");
            }
            switch (mode)
            {
                case SerializerMode.Xml:
                    new XmlSerializerImpl().Serializer(obj, path);
                    break;
                case SerializerMode.Binary:
                    new FileBinarySerializer().Serializer(obj, path);
                    break;
                default:
                    throw new NotSupportedException("Not support the mode:" + mode);
            }
        }
        /// <summary>
        /// 提供通用的反序列化方法
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        public static T Deserialize<T>(string path, SerializerHelper.SerializerMode mode)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException("Invalid parameters...");
            }
            switch (mode)
            {
                case SerializerMode.Xml:
                    return new XmlSerializerImpl().Deserialize<T>(path);
                case SerializerMode.Binary:
                    return new FileBinarySerializer().Deserialize<T>(path);
                default:
                    throw new NotSupportedException("Not support the mode:" + mode);
            }
        }

        public static object Deserialize(Type t, string path, SerializerHelper.SerializerMode mode)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException("Invalid parameters...");
            }
            switch (mode)
            {
                case SerializerMode.Xml:
                    // Same dispatch as the generic overload, but the target type is chosen at
                    // runtime and the result is returned as object.
                    return new XmlSerializerImpl().Deserialize(t, path);
                case SerializerMode.Binary:
                    return new FileBinarySerializer().Deserialize(t, path);
                default:
                    throw new NotSupportedException("Not support the mode:" + mode);
            }
        }
        public static void BinarySerialize<T>(string filePath, T t) where T : class
        {
            // FileMode.Create overwrites any existing file; unlike Serializer, this writes with
            // BinaryFormatter directly and does not check its arguments.
            using (FileStream fs = new FileStream(filePath, FileMode.Create))
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(fs, t);
            }
        }

        public static T BinaryDeserialize<T>(string filePath)
        {
            // A missing file yields default(T) rather than an exception; a file holding an object
            // of another type makes the cast throw InvalidCastException.
            if (File.Exists(filePath))
            {
                T t = default(T);
                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    IFormatter bf = new BinaryFormatter();
                    t = (T)bf.Deserialize(fs);
                }
                return t;
            }
            else
                return default(T);
        }


        public static void XmlSerialize<T>(string filePath, T t)
        {
            // The serializer is built from the static type T, not from the runtime type of t, so
            // the XML follows T's declared members.
            XmlSerializer xmlFormat = new XmlSerializer(typeof(T));
            using (var sw = new StreamWriter(filePath))
            {
                xmlFormat.Serialize(sw, t);
            }
        }

        public static T XmlDeserailize<T>(string filePath)
        {
            // As with BinaryDeserialize, a missing file returns default(T).
            if (File.Exists(filePath))
            {
                XmlSerializer xmlFormat = new XmlSerializer(typeof(T));
                StreamReader sr = new StreamReader(filePath);
                T t = (T)xmlFormat.Deserialize(sr);
                sr.Close();
                sr.Dispose();
                sr = null;
                return t;
            }
            else
                return default(T);
        }

        public static string ObjectToJson(object value)
        {
            // Null input gives an empty string, which FromJson maps back to null.
            if (value == null)
                return string.Empty;
            try
            {
                // The root contract is the runtime type of value, and the registry supplies known
                // types so members declared as a registered base type can hold any registered
                // subclass.
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(value.GetType(), DumpSerializerClazz());
                MemoryStream mem = new MemoryStream();
                serializer.WriteObject(mem, value);
                // The stream is rewound because WriteObject leaves the position at the end; the
                // serializer writes UTF-8, which the reader is told to expect.
                mem.Position = 0;
                StreamReader sr = new StreamReader(mem, Encoding.UTF8);
                string str = sr.ReadToEnd();
                sr.Close();
                mem.Close();
                return str;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static T FromJson<T>(string str) where T : class
        {
            try
            {
                if (string.IsNullOrEmpty(str))
                    return default(T);
                // The string is encoded as UTF-16 bytes; the JSON reader detects that encoding
                // from the bytes, so it need not match the UTF-8 produced by ObjectToJson.
                using (var mem = new MemoryStream(Encoding.Unicode.GetBytes(str)))
                {
                    DataContractJsonSerializer deseralizer = new DataContractJsonSerializer(typeof(T), DumpSerializerClazz());
                    var rslt = deseralizer.ReadObject(mem);
                    // The result is cast with as, so JSON that deserializes to something other
                    // than a T yields null rather than an exception.
                    if (rslt != null)
                        return rslt as T;
                }
                return default(T);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public static object FromJson(Type type, string str)
        {
            try
            {
                if (string.IsNullOrEmpty(str))
                    return null;
                using (MemoryStream mem = new MemoryStream(Encoding.Unicode.GetBytes(str)))
                {
                    DataContractJsonSerializer deseralizer = new DataContractJsonSerializer(type, SerializerHelper.DumpSerializerClazz());
                    // Unlike the generic overload, the result is returned uncast, as whatever type
                    // the JSON and known types produced.
                    return (deseralizer.ReadObject(mem));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public static TCache LoadBinaryCacheData<TCache>(string filename, bool remove = false) where TCache : class
        {
            // Cache files live in a common subfolder of the application's common data path, the
            // same place StoreBinaryCacheData writes to.
            string path = Path.Combine(AppHelper.GetApplicationCommonDataPath(), "common", filename);
            try
            {
                if (File.Exists(path))
                {
                    var list = SerializerHelper.Deserialize<TCache>(path, SerializerHelper.SerializerMode.Binary);
                    // With remove set the file is consumed: it is deleted after a successful load,
                    // so a second call returns null.
                    if (remove)
                        File.Delete(path);
                    return list;
                }
            }
            catch (Exception err)
            {
                if (File.Exists(path))
                    File.Delete(path);//不然每次重启加载不了
                // A failed load is logged and the method returns null instead of throwing.
                LoggerFactory.GetLogger("SerializerHelper").Error("load cache exception:" + path + " error!", err);
            }
            return null;
        }
        public static void StoreBinaryCacheData(object list, string filename)
        {
            string path = Path.Combine(AppHelper.GetApplicationCommonDataPath(), "common");
            string fp = Path.Combine(path, filename);
            try
            {
                // The directory is created on demand so the first store works when the folder does
                // not yet exist.
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);
                // Storing null deletes the file, so a later LoadBinaryCacheData for the same
                // filename returns null.
                if (list == null)
                {
                    if (File.Exists(fp))
                        File.Delete(fp);
                    return;
                }
                SerializerHelper.Serializer(list, fp, SerializerHelper.SerializerMode.Binary);
            }
            catch (Exception err)
            {
                // Failures are only logged; the caller gets no signal that the cache was not
                // written.
                LoggerFactory.GetLogger("SerializerHelper").Error("Save cache to file exception:" + fp + ", Exception:", err);
            }
        }
        public static void BackupDataDirectory(string destpath)
        {
            try
            {
                // Only creates the destination directory when absent; errors are logged rather
                // than thrown.
                if (!Directory.Exists(destpath))
                {
                    Directory.CreateDirectory(destpath);
                }
            }
            catch (Exception err)
            {
                LoggerFactory.GetLogger("SerializerHelper").Error("BackupDataDirectory exception:" + destpath + ", Exception:", err);
            }
        }
    }
}
