/*
 * Marks a type with classes to instantiate, named by class and assembly strings or by a Type, and
 * builds those instances on request. GenerateUserClazzInstance reads the marks from an object's
 * runtime type, loads each named assembly, resolves the class and creates it through its
 * parameterless constructor. Marks that fail are logged and skipped.
 */
using System;
using System.Collections.Generic;
using Zenteto.Logging;
using System.Reflection;

namespace Zenteto.CommonModelLibrary.Attr
{
    /// <summary>
    /// 用戶自定類型標記, 該typeAttributeType爲UserPrivateClzAttr
    /// <para>表示該類型的實例需要由用戶自己通過調用UserClazzAttribute.GenerateUserClazzInstance(obj)來生成</para>
    /// </summary>
    [AttributeUsage(AttributeTargets.Class |
        AttributeTargets.Struct |
        AttributeTargets.Enum |
        AttributeTargets.Property |
        AttributeTargets.Field |
        AttributeTargets.Parameter |
        AttributeTargets.GenericParameter,
        AllowMultiple = true)]
    public class UserClazzAttribute : CustomClzAttribute
    {
        /// <summary>
        /// the constructure function
        /// </summary>
        /// <param name="clzname">The class name.</param>
        /// <param name="assemblyName">The assembly name.</param>
        public UserClazzAttribute(String clzname, String assemblyName)
            : base(clzname, assemblyName)
        {

        }

        /// <summary>
        /// Alternative to passing the class and assembly names as strings; the Type is handed to
        /// the base attribute unchanged.
        /// </summary>
        public UserClazzAttribute(Type type)
            : base(type)
        {

        }

        /// <summary>
        /// 生成用戶自定類型標記的Instance.
        /// </summary>
        /// <param name="info">The INFO.</param>
        /// <returns>List&lt;Object&gt;.</returns>
        public static List<Object> GenerateUserClazzInstance(Object info)
        {
            List<Object> Result = new List<Object>();
            // With inherit set to true, marks on base classes are read too, but marks placed on
            // properties, fields or parameters are not seen here; a null info throws at this line.
            Object[] attrs = info.GetType().GetCustomAttributes(typeof(UserClazzAttribute), true);
            if (attrs != null)
            {
                foreach (UserClazzAttribute attr in attrs)
                {
                    // Both names are needed to locate the class; a mark missing either is logged
                    // with code 7 and skipped.
                    if (!String.IsNullOrEmpty(attr.ClzName) &&
                       !String.IsNullOrEmpty(attr.AssemblyName))
                    {
                        // A failure for one mark is logged with code 6 and the loop goes on, so
                        // the list may hold fewer instances than marks.
                        try
                        {
                            // If the assembly has no class with that full name, GetType returns
                            // null rather than throwing, which leads to the code 5 warning.
                            Type type = Assembly.Load(attr.AssemblyName).GetType(attr.ClzName);

                            if (type != null)
                            {
                                // Without a public parameterless constructor this throws, and the
                                // catch below handles it.
                                Object Instance = Activator.CreateInstance(type);
                                Result.Add(Instance);
                            }
                            else
                            {
                                LoggerFactory.GetLogger("UserClazzAttribute").Warnf("GenerateUserClazzInstance(5), AssemblyName:{0}, ClzName:{1}, get type failed",
                                    attr.AssemblyName,
                                    attr.ClzName);
                            }
                        }
                        catch (Exception ex)
                        {
                            LoggerFactory.GetLogger("UserClazzAttribute").Warnf("GenerateUserClazzInstance(6), name:{0}, exception:{1}",
                                info.GetType().FullName,
                                ex.ToString());
                        }
                    }
                    else
                    {
                        LoggerFactory.GetLogger("UserClazzAttribute").Warnf("GenerateUserClazzInstance(7), name:{0}, not ClzName:{1}, AssemblyName:{2}",
                           info.GetType().FullName,
                           attr.ClzName,
                           attr.AssemblyName);
                    }
                }
            }
            // Empty when no mark yields an instance.
            return Result;
        }
    }
}
