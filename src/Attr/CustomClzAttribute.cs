/*
 * Records a type as its full name plus its assembly's simple name, so that an instance can be
 * created by reflection later. Either constructor fills ClzName and AssemblyName. CreateInstance
 * loads the assembly, resolves the type and runs a constructor. Each failure on that path is
 * logged as a warning and turns into a null result instead of an exception.
 */
using System;
using System.Reflection;
using Zenteto.Logging;

namespace Zenteto.CommonModelLibrary.Attr
{
    /// <summary>
    /// 静态属性，用于描述可按类名和程序集名创建实例的类型
    /// </summary>
    public abstract class CustomClzAttribute : Attribute
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public CustomClzAttribute(string clzname, string assemblyName)
        {
            this.AssemblyName = assemblyName;
            this.ClzName = clzname;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public CustomClzAttribute(Type type)
        {
            Assembly ass = Assembly.GetAssembly(type);
            if (ass == null)
            {
                throw new ArgumentNullException("can't found the type:" + type.FullName + " assembly");
            }
            // Only the simple assembly name is kept, with no version, culture or key, so the later
            // Assembly.Load binds whatever assembly the runtime resolves for that name.
            AssemblyName ass_name = ass.GetName();
            this.AssemblyName = ass_name.Name;
            this.ClzName = type.FullName;
        }



        public virtual string ClzName { get; set; }

        public virtual string AssemblyName { get; set; }

        /// <summary>
        /// 创建实例
        /// </summary>
        public virtual object CreateInstance(params object[] values)
        {
            // Both names must be non-empty; otherwise the method logs a warning and returns null.
            if (!string.IsNullOrEmpty(ClzName) && !string.IsNullOrEmpty(AssemblyName))
            {
                try
                {
                    // A failed load surfaces as an exception, which the catch below logs before
                    // the method returns null.
                    Assembly ass = Assembly.Load(AssemblyName);
                    if (ass != null)
                    {
                        // The lookup needs the namespace-qualified name; nested types use '+'. A
                        // missing type gives null and a warning.
                        Type type = ass.GetType(ClzName);
                        if (type != null)
                        {
                            // With arguments, Activator picks a constructor that fits their
                            // runtime types; with a null or empty array, it needs a public
                            // parameterless constructor.
                            if (values != null && values.Length > 0)
                            {
                                return Activator.CreateInstance(type, values);
                            }
                            else
                            {
                                return Activator.CreateInstance(type);
                            }

                        }
                        else LoggerFactory.GetLogger(nameof(PropDescriptorAttribute)).Warnf("CreateInstance(4), find clzz :{0} failed", ClzName);
                    }
                    else
                    {
                        LoggerFactory.GetLogger(nameof(PropDescriptorAttribute)).Warnf("CreateInstance(5), load dll:{0} failed", AssemblyName);
                    }
                }
                catch (Exception ex)
                {
                    // Catches load errors, a missing or ambiguous constructor, and exceptions
                    // thrown by the constructor itself. All of these end in the null returned
                    // below.
                    LoggerFactory.GetLogger(nameof(PropDescriptorAttribute)).Warnf("CreateInstance(6), name:{0}, exception:{1}", this.GetType().FullName, ex.ToString());
                }
            }
            else
            {
                LoggerFactory.GetLogger(nameof(PropDescriptorAttribute)).Warnf("CreateInstance(7), name:{0}, not ClzName:{1}, AssemblyName:{2}", this.GetType().FullName, ClzName, AssemblyName);
            }
            return null;
        }
    }

}
