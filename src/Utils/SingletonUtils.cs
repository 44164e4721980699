/*
 * Gives each type T one lazily created instance, built on the first Instance call under a lock and
 * held in a static field that is separate for every T.
 */
using System;

namespace Zenteto.CommonModelLibrary.Utils
{
    /// <summary>
    /// 单例模式,完全使用Instance方法进行实例,意味着构造函数无法多次重载.
    /// 这个属于强约束下的方式,正常情况应该谨慎使用, 可以通过其他自定义Start方式确保单例.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class SingletonUtils<T> where T : class
    {
        static SingletonUtils()
        {
        }

        private static T sInstance = null;
        /// <summary>
        /// 实现单例模式, 尽量用本方法获取, 名称一致.
        /// </summary>
        /// <returns></returns>
        public static T Instance()
        {
            lock (typeof(T))
            {
                // nonPublic true lets T keep a private or protected parameterless constructor; a T
                // without one makes the first call throw.
                if (sInstance == null)
                    sInstance = Activator.CreateInstance(typeof(T), true) as T;
            }
            return sInstance;
        }
        /// <summary> 禁止系统自动生成外部构造方法</summary>
        protected SingletonUtils()
        {
        }
    }


}
