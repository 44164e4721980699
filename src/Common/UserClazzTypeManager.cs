using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Zenteto.CommonModelLibrary.Utils;

namespace Zenteto.CommonModelLibrary.Common
{
    /// <summary>
    /// 用户可扩展类型的注册管理器(单例): 记录所有可以实例化的 TBase 子类(或实现类)
    /// <para>构造时注册 TBase 所在程序集和调用程序集中的类型, 其他程序集通过 InitAssemblyClazz 注册</para>
    /// </summary>
    /// <typeparam name="TSelf">管理器自身的类型</typeparam>
    /// <typeparam name="TBase">被管理的基类或接口</typeparam>
    public abstract class UserClazzTypeManager<TSelf, TBase> : SingletonUtils<TSelf> where TSelf : class
    {
        private readonly LinkedList<Type> mCacheList;

        protected UserClazzTypeManager()
            : base()
        {
            mCacheList = new LinkedList<Type>();
            initClazz();
        }

        public Type GetByName(string name)
        {
            return find(name, t => t.Name);
        }

        public Type GetByFullName(string name)
        {
            return find(name, t => t.FullName);
        }

        public List<TBase> DumpObject()
        {
            List<TBase> list = new List<TBase>();
            foreach (var item in Dump())
            {
                var p = Activator.CreateInstance(item);
                if (p == null)
                {
                    throw new ArgumentNullException("CreateInstance for '" + item.FullName + "' failed.");
                }
                list.Add((TBase)p);
            }
            return list;
        }

        public Type[] Dump()
        {
            Monitor.Enter(mCacheList);
            try
            {
                return new List<Type>(mCacheList).ToArray();
            }
            finally
            {
                Monitor.Exit(mCacheList);
            }
        }

        public void RegisterType(Type value)
        {
            Monitor.Enter(mCacheList);
            try
            {
                for (var item = mCacheList.Last; item != null; item = item.Previous)
                {
                    if (string.Compare(item.Value.FullName, value.FullName, true) == 0)
                    {
                        return;
                    }
                }
                mCacheList.AddLast(value);
            }
            finally
            {
                Monitor.Exit(mCacheList);
            }
        }

        public void CheckAndRegisterType(Type value)
        {
            if (value == null || !value.IsPublic || value.IsAbstract || value.IsInterface || value.ContainsGenericParameters)
            {
                return;
            }
            if (!typeof(TBase).IsAssignableFrom(value))
            {
                return;
            }
            this.RegisterType(value);
        }

        public void InitAssemblyClazz(Type value)
        {
            CheckAndRegisterType(value);
        }

        public void InitAssemblyClazz(Type[] types)
        {
            if (types == null)
            {
                return;
            }
            Array.ForEach(types, CheckAndRegisterType);
        }

        public void InitAssemblyClazz(Assembly assembly)
        {
            if (assembly == null)
            {
                return;
            }
            InitAssemblyClazz(assembly.GetTypes());
        }

        private Type find(string name, Func<Type, string> key)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            Monitor.Enter(mCacheList);
            try
            {
                for (var item = mCacheList.First; item != null; item = item.Next)
                {
                    if (string.Compare(key(item.Value), name, true) == 0)
                    {
                        return item.Value;
                    }
                }
            }
            finally
            {
                Monitor.Exit(mCacheList);
            }
            return null;
        }

        private void initClazz()
        {
            var a1 = typeof(TBase).Assembly;
            InitAssemblyClazz(a1);

            var ca = GetType().Assembly;
            if (!ca.Equals(a1))
            {
                InitAssemblyClazz(ca);
            }
        }
    }
}
