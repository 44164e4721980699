using System;
using System.Collections.Generic;
using Zenteto.CommonModelLibrary.Machine.Data;

namespace Zenteto.CommonModelLibrary.Machine.LogicTrace
{
    /// <summary>
    /// 夹具(载具)管理器: 机台上夹具和所绑定产品的记录
    /// </summary>
    public interface IFixtureManager : IDisposable
    {
        /// <summary>
        /// 是否已经释放
        /// </summary>
        bool IsDisposed { get; }

        /// <summary>
        /// 获取或创建夹具
        /// </summary>
        FixtureInfo GenerateFixture(string sn, int max_slot_count = 1);

        /// <summary>
        /// 按序列号获取夹具, 没有返回null
        /// </summary>
        FixtureInfo GetFixture(string sn);

        /// <summary>
        /// 按序列号获取夹具
        /// </summary>
        bool GetFixture(string sn, out FixtureInfo info);

        /// <summary>
        /// 按产品序列号获取夹具和产品
        /// </summary>
        FixtureInfo GetFixtureByProductSN(string sn, out ProductInfo info);

        /// <summary>
        /// 查找第一个满足条件的夹具
        /// </summary>
        FixtureInfo FindFixture(Predicate<FixtureInfo> match);

        /// <summary>
        /// 遍历夹具
        /// </summary>
        void ForEach(Action<FixtureInfo> action);

        /// <summary>
        /// 所有夹具
        /// </summary>
        IList<FixtureInfo> ListFixtures();

        /// <summary>
        /// 放入夹具, 替换相同序列号的夹具
        /// </summary>
        void PushFixture(FixtureInfo info);

        /// <summary>
        /// 取出指定序列号的夹具
        /// </summary>
        bool PopFixture(string sn, out FixtureInfo info);

        /// <summary>
        /// 取出第一个夹具
        /// </summary>
        FixtureInfo PopFixture();

        /// <summary>
        /// 取出第一个满足条件的夹具
        /// </summary>
        FixtureInfo PopFixture(Predicate<FixtureInfo> match);

        /// <summary>
        /// 移除所有满足条件的夹具
        /// </summary>
        int RemoveFixture(Predicate<FixtureInfo> match);

        /// <summary>
        /// 移除第一个夹具
        /// </summary>
        FixtureInfo RemoveFirstFixture();

        /// <summary>
        /// 移除最后一个夹具
        /// </summary>
        FixtureInfo RemoveLastFixture();

        /// <summary>
        /// 清空夹具
        /// </summary>
        void ClearFixture();

        /// <summary>
        /// 清空最后经过指定工站的夹具
        /// </summary>
        void ClearFixture(StationIdentify station);
    }
}
