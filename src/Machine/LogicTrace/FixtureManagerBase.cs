/*
 * Keeps an ordered in-memory list of fixtures, each keyed by a serial number compared without
 * regard to case, and offers lookup, get-or-create, replace, pop and bulk removal on it. Every
 * access to the list locks the list object itself through Monitor, so callers on several threads
 * see a consistent order. The list outlives the process through a binary cache file under the
 * application's common data folder. The constructor loads that file, deletes it and initialises
 * each restored fixture, and Dispose writes the current list back. After Dispose, each operation
 * logs a warning and returns an empty result instead of touching the list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Zenteto.CommonModelLibrary.Machine.Data;
using Zenteto.CommonModelLibrary.Utils;
using Zenteto.Logging;

namespace Zenteto.CommonModelLibrary.Machine.LogicTrace
{
    using Monitor = System.Threading.Monitor;

    public class FixtureManagerBase : IFixtureManager
    {
        protected readonly ILogger sLog;

        /// <summary>
        /// New fixtures are appended at the tail, so the head is the oldest entry. This list is
        /// also the lock object, and it is assigned only in the constructor, so the lock identity
        /// stays fixed.
        /// </summary>
        private readonly LinkedList<FixtureInfo> mFixtureList;

        /// <summary>
        /// Volatile so that a Dispose on one thread is seen by the early checks in other threads
        /// without taking the lock.
        /// </summary>
        private volatile bool mIsDisposed;

        public virtual bool IsDisposed => mIsDisposed;

        /// <summary>
        /// The file name is combined with the common data folder and its "common" subfolder in both
        /// LoadCacheList and StoreCacheList.
        /// </summary>
        private const string FIXTURE_CACHE_FILE_NAME = "logictrace_fixture_cache_info.dat";

        public FixtureManagerBase()
        {
            // logger...
            sLog = LoggerFactory.GetLogger(this.GetType().Name);

            // restore items from cache infos...
            mFixtureList = new LinkedList<FixtureInfo>();
            // The true argument deletes the cache file once it has been read, so a restored list
            // is used only once and is written back only on the next Dispose.
            LinkedList<FixtureInfo> ls = LoadCacheList<LinkedList<FixtureInfo>>(FIXTURE_CACHE_FILE_NAME, true);
            if (ls != null)
            {
                for (LinkedListNode<FixtureInfo> node = ls.First; node != null; node = node.Next)
                {
                    // Each restored fixture is initialised before any caller can see it; null is
                    // passed as the argument.
                    node.Value.CheckAndInitialize(null);
                }

                // Replaces the empty list created above. When there is no cache, or loading
                // failed, the manager starts empty.
                mFixtureList = ls;
            }
        }

        /// <summary>
        /// Runs once: the first call sets the flag and persists the list, and later calls only log
        /// and return.
        /// </summary>
        public void Dispose()
        {
            sLog.Warnf(">>>>>>>>>>Dispose(1)>>>>IsDisposed:{0}>>>>>>>>", mIsDisposed);

            if (mIsDisposed)
            {
                return;
            }

            // The flag is set before the list is saved, so the other public methods stop working
            // on the list from this point.
            mIsDisposed = true;

            OnDisposed();
        }

        /// <summary>
        /// Saves the whole list to the cache file; subclasses that override this must call it to
        /// keep persistence.
        /// </summary>
        protected virtual void OnDisposed()
        {
            StoreCacheList(mFixtureList, FIXTURE_CACHE_FILE_NAME);
        }

        /// <summary>
        /// Get-or-create: returns the existing fixture whose serial number matches, otherwise
        /// creates one with the given slot count and appends it. An existing fixture is returned
        /// unchanged even if max_slot_count differs.
        /// </summary>
        public virtual FixtureInfo GenerateFixture(string sn, int max_slot_count = 1)
        {
            if (mIsDisposed)
            {
                sLog.Warn("GenerateFixture(1), FixtureManager had disposed...");
                return null;
            }

            if (string.IsNullOrEmpty(sn))
            {
                sLog.Warn("GenerateFixture(2), fsn can't be empty.");
                // An empty or null serial number is rejected with NullReferenceException, not
                // ArgumentException, as in the other lookups.
                throw new NullReferenceException("GenerateFixture(1), fsn can't be empty.");
            }

            Monitor.Enter(mFixtureList);
            try
            {
                LinkedListNode<FixtureInfo> node;
                for (node = mFixtureList.First; node != null; node = node.Next)
                {
                    if (string.Compare(sn, node.Value.SerialNumber, true) == 0)
                    {
                        return node.Value;
                    }
                }

                // The new fixture's check-in time is taken when it is created; a fixture that
                // already exists keeps its original check-in time.
                FixtureInfo info = new FixtureInfo(sn, max_slot_count)
                {
                    CheckInTimeTicks = ConstMachineDefine.GetTimeTicks(),
                };

                mFixtureList.AddLast(info);

                return info;
            }
            finally
            {
                Monitor.Exit(mFixtureList);
            }
        }

        /// <summary>
        /// Returns the first fixture whose serial number matches regardless of case, or null when
        /// there is none or the manager is disposed.
        /// </summary>
        public virtual FixtureInfo GetFixture(string sn)
        {
            if (mIsDisposed)
            {
                sLog.Warn("GetFixture(1), FixtureManager had disposed...");
                return null;
            }

            if (string.IsNullOrEmpty(sn))
            {
                sLog.Warn("GetFixture(2), fsn can't be empty.");
                throw new NullReferenceException("GetFixture(1), fsn can't be empty.");
            }

            Monitor.Enter(mFixtureList);
            try
            {
                for (LinkedListNode<FixtureInfo> node = mFixtureList.First; node != null; node = node.Next)
                {
                    if (string.Compare(sn, node.Value.SerialNumber, true) == 0)
                    {
                        return node.Value;
                    }
                }

                return null;
            }
            finally
            {
                Monitor.Exit(mFixtureList);
            }

        }

        /// <summary>
        /// Same search as GetFixture(string), but reports success through the return value and
        /// hands the fixture out through info.
        /// </summary>
        public virtual bool GetFixture(string sn, out FixtureInfo info)
        {
            if (mIsDisposed)
            {
                sLog.Warn("GetFixture(1), FixtureManager had disposed...");
                info = null;
                return false;
            }

            if (string.IsNullOrEmpty(sn))
            {
                sLog.Warn("GetFixture(2), fsn can't be empty.");
                throw new NullReferenceException("GetFixture(1), fsn can't be empty.");
            }

            Monitor.Enter(mFixtureList);
            try
            {
                for (LinkedListNode<FixtureInfo> node = mFixtureList.First; node != null; node = node.Next)
                {
                    if (string.Compare(sn, node.Value.SerialNumber, true) == 0)
                    {
                        info = node.Value;
                        return true;
                    }
                }

                info = null;
                return false;
            }
            finally
            {
                Monitor.Exit(mFixtureList);
            }
        }

        /// <summary>
        /// Searches every fixture's products by product serial number and returns the first fixture
        /// that holds it, with the product in info.
        /// </summary>
        public virtual FixtureInfo GetFixtureByProductSN(string sn, out ProductInfo info)
        {
            if (mIsDisposed)
            {
                info = null;
                sLog.Warn("GetFixtureByProductSN(1), FixtureManager had disposed...");
                return null;
            }

            if (string.IsNullOrEmpty(sn))
            {
                sLog.Warn("GetFixtureByProductSN(2), psn can't be empty.");
                throw new NullReferenceException("GetFixtureByProductSN(1), psn can't be empty.");
            }

            Monitor.Enter(mFixtureList);
            try
            {
                for (LinkedListNode<FixtureInfo> node = mFixtureList.First; node != null; node = node.Next)
                {
                    // The lookup inside each fixture is left to FixtureInfo.GetProduct; the first
                    // true result ends the scan.
                    if (node.Value.GetProduct(sn, out info))
                    {
                        return node.Value;
                    }
                }
            }
            finally
            {
                Monitor.Exit(mFixtureList);
            }

            // Reached only when no fixture matched, and it resets info to null.
            info = null;
            return null;
        }

        /// <summary>
        /// Returns the first fixture, in list order, that the predicate accepts. The predicate runs
        /// while the lock is held.
        /// </summary>
        public virtual FixtureInfo FindFixture(Predicate<FixtureInfo> match)
        {
            if (mIsDisposed)
            {
                sLog.Warn("GetFixture(1), FixtureManager had disposed...");
                return null;
            }

            if (match == null)
            {
                sLog.Warn("GetFixture(2), match can't be null.");
                throw new NullReferenceException("GetFixture(1), match can't be null.");
            }

            Monitor.Enter(mFixtureList);
            try
            {
                for (LinkedListNode<FixtureInfo> node = mFixtureList.First; node != null; node = node.Next)
                {
                    if (match(node.Value))
                    {
                        return node.Value;
                    }
                }

                return null;
            }
            finally
            {
                Monitor.Exit(mFixtureList);
            }
        }

        /// <summary>
        /// A null action or a disposed manager makes this return without doing anything.
        /// </summary>
        public virtual void ForEach(Action<FixtureInfo> action)
        {
            if (action == null || mIsDisposed)
            {
                return;
            }

            Monitor.Enter(mFixtureList);
            try
            {
                for (LinkedListNode<FixtureInfo> node = mFixtureList.First; node != null; node = node.Next)
                {
                    // The action runs inside the lock, so other threads wait until it has been
                    // called for every fixture.
                    action(node.Value);
                }
            }
            finally
            {
                Monitor.Exit(mFixtureList);
            }
        }

        /// <summary>
        /// Returns a copy of the list taken under the lock, so the caller can iterate it without
        /// locking. The FixtureInfo objects themselves are shared, not copied.
        /// </summary>
        public virtual IList<FixtureInfo> ListFixtures()
        {
            if (mIsDisposed)
            {
                sLog.Warn("ListFixtures(1), FixtureManager had disposed...");
                return null;
            }

            Monitor.Enter(mFixtureList);
            List<FixtureInfo> list = new List<FixtureInfo>(mFixtureList);
            Monitor.Exit(mFixtureList);

            return list;
        }

        /// <summary>
        /// Adds or replaces a fixture. An existing entry with the same serial number, ignoring
        /// case, is removed first, so the pushed fixture always ends up at the tail.
        /// </summary>
        public virtual void PushFixture(FixtureInfo info)
        {
            if (mIsDisposed)
            {
                sLog.Warn("PushFixture(1), FixtureManager had disposed...");
                return;
            }

            if (info == null)
            {
                sLog.Warn("PushFixture(2), fixture object can't be null.");
                throw new NullReferenceException("PushFixture(2), fixture object can't be null.");
            }

            Monitor.Enter(mFixtureList);
            try
            {
                for (LinkedListNode<FixtureInfo> node = mFixtureList.First; node != null; node = node.Next)
                {
                    if (string.Compare(info.SerialNumber, node.Value.SerialNumber, true) == 0)
                    {
                        // A removed node still holds its value, so the old fixture can still be
                        // logged on the next line.
                        mFixtureList.Remove(node);

                        sLog.Warnf("PushFixture(5) found old fixture by fsn:{0}, old fixture detail:{1}", info.SerialNumber, node.Value.ToString());

                        break;
                    }
                }

                mFixtureList.AddLast(info);
            }
            finally
            {
                Monitor.Exit(mFixtureList);
            }
        }

        /// <summary>
        /// Unlike the other lookups, an empty serial number returns false here rather than
        /// throwing.
        /// </summary>
        public virtual bool PopFixture(string sn, out FixtureInfo info)
        {
            if (mIsDisposed)
            {
                info = null;
                sLog.Warn("PopFixture(1), FixtureManager had disposed...");
                return false;
            }

            if (string.IsNullOrEmpty(sn))
            {
                info = null;
                sLog.Warn("PopFixture(2), fsn can't be empty.");
                return false;
            }

            Monitor.Enter(mFixtureList);
            try
            {
                for (LinkedListNode<FixtureInfo> node = mFixtureList.First; node != null; node = node.Next)
                {
                    if (string.Compare(sn, node.Value.SerialNumber, true) == 0)
                    {
                        info = node.Value;
                        mFixtureList.Remove(node);

                        return true;
                    }
                }

                info = null;
                return false;
            }
            finally
            {
                Monitor.Exit(mFixtureList);
            }
        }

        /// <summary>
        /// Removes and returns the head, which is the oldest added entry, so used with AddLast this
        /// behaves as a FIFO queue; it returns null when the list is empty.
        /// </summary>
        public virtual FixtureInfo PopFixture()
        {
            if (mIsDisposed)
            {
                sLog.Warn("PopFixture(1), FixtureManager had disposed...");
                return null;
            }

            Monitor.Enter(mFixtureList);
            try
            {
                if (mFixtureList.First != null)
                {
                    FixtureInfo info = mFixtureList.First.Value;
                    mFixtureList.RemoveFirst();

                    return info;
                }

                return null;
            }
            finally
            {
                Monitor.Exit(mFixtureList);
            }
        }

        /// <summary>
        /// Removes and returns only the first fixture the predicate accepts; any later matches stay
        /// in the list.
        /// </summary>
        public virtual FixtureInfo PopFixture(Predicate<FixtureInfo> match)
        {
            if (mIsDisposed)
            {
                sLog.Warn("PopFixture(1), FixtureManager had disposed...");
                return null;
            }

            if (match == null)
            {
                sLog.Warn("PopFixture(2), match can't be null.");
                throw new NullReferenceException("PopFixture(1), match can't be null.");
            }

            Monitor.Enter(mFixtureList);
            try
            {
                for (LinkedListNode<FixtureInfo> node = mFixtureList.First; node != null; node = node.Next)
                {
                    if (match(node.Value))
                    {
                        FixtureInfo info = node.Value;
                        mFixtureList.Remove(node);

                        return info;
                    }
                }

                return null;
            }
            finally
            {
                Monitor.Exit(mFixtureList);
            }
        }

        /// <summary>
        /// Removes every fixture the predicate accepts and returns the count. For example, for the
        /// list A, B, C where A and C match, it returns 2 and leaves only B.
        /// </summary>
        public virtual int RemoveFixture(Predicate<FixtureInfo> match)
        {
            if (mIsDisposed)
            {
                sLog.Warn("RemoveFixture(1), FixtureManager had disposed...");
                return 0;
            }

            if (match == null)
            {
                sLog.Warn("RemoveFixture(2), match can't be null.");
                throw new NullReferenceException("RemoveFixture(2), match can't be null.");
            }

            int removed = 0;
            Monitor.Enter(mFixtureList);
            try
            {
                LinkedListNode<FixtureInfo> node = mFixtureList.First;
                while (node != null)
                {
                    if (match(node.Value))
                    {
                        LinkedListNode<FixtureInfo> remove = node;
                        // The cursor must move on before Remove, because a removed node's Next is
                        // cleared and the walk would stop early.
                        node = node.Next;

                        mFixtureList.Remove(remove);
                        removed++;
                    }
                    else
                    {
                        node = node.Next;
                    }
                }

                return removed;
            }
            finally
            {
                Monitor.Exit(mFixtureList);
            }
        }

        /// <summary>
        /// Behaves the same as PopFixture(): it takes the head off the list, or returns null when
        /// the list is empty.
        /// </summary>
        public virtual FixtureInfo RemoveFirstFixture()
        {
            if (mIsDisposed)
            {
                sLog.Warn("RemoveFirstFixture(1), FixtureManager had disposed...");
                return null;
            }

            Monitor.Enter(mFixtureList);
            try
            {
                if (mFixtureList.First != null)
                {
                    FixtureInfo info = mFixtureList.First.Value;
                    mFixtureList.RemoveFirst();

                    return info;
                }

                return null;
            }
            finally
            {
                Monitor.Exit(mFixtureList);
            }
        }

        /// <summary>
        /// Takes the tail, which is the most recently added or pushed entry, or returns null when
        /// the list is empty.
        /// </summary>
        public virtual FixtureInfo RemoveLastFixture()
        {
            if (mIsDisposed)
            {
                sLog.Warn("RemoveLastFixture(1), FixtureManager had disposed...");
                return null;
            }

            Monitor.Enter(mFixtureList);
            try
            {
                if (mFixtureList.Last != null)
                {
                    FixtureInfo info = mFixtureList.Last.Value;
                    mFixtureList.RemoveLast();

                    return info;
                }

                return null;
            }
            finally
            {
                Monitor.Exit(mFixtureList);
            }
        }

        public virtual void ClearFixture()
        {
            if (mIsDisposed)
            {
                sLog.Warn("ClearFixture(1), FixtureManager had disposed...");
                return;
            }

            Monitor.Enter(mFixtureList);
            mFixtureList.Clear();
            Monitor.Exit(mFixtureList);
        }

        /// <summary>
        /// A null or empty station clears the whole list; otherwise only fixtures whose last
        /// station equals the given one are removed.
        /// </summary>
        public virtual void ClearFixture(StationIdentify station)
        {
            if (mIsDisposed)
            {
                sLog.Warn("ClearFixture(1), FixtureManager had disposed...");
                return;
            }

            Monitor.Enter(mFixtureList);
            if (station == null || station.IsNull())
            {
                mFixtureList.Clear();
            }
            else
            {
                LinkedListNode<FixtureInfo> node = mFixtureList.First;
                while (node != null)
                {
                    // Fixtures with no recorded last station are always kept.
                    if (node.Value.LastStation != null && node.Value.LastStation.Equals(station))
                    {
                        LinkedListNode<FixtureInfo> remove = node;
                        // The cursor moves on before Remove for the same reason as in
                        // RemoveFixture.
                        node = node.Next;

                        mFixtureList.Remove(remove);
                    }
                    else
                    {
                        node = node.Next;
                    }
                }
            }
            Monitor.Exit(mFixtureList);
        }

        /// <summary>
        /// Reads a binary-serialised object from the common data folder and returns null when the
        /// file is missing or unreadable. When remove is true, a successful load deletes the file.
        /// </summary>
        protected virtual TCache LoadCacheList<TCache>(string filename, bool remove = false) where TCache : class
        {
            // read cache file info
            string filepath = Path.Combine(AppHelper.GetApplicationCommonDataPath(), "common", filename);
            try
            {
                if (File.Exists(filepath))
                {
                    TCache objs = SerializerHelper.Deserialize<TCache>(filepath, SerializerHelper.SerializerMode.Binary);
                    if (remove)
                    {
                        File.Delete(filepath);
                    }

                    return objs;
                }
            }
            catch (Exception ex)
            {
                // A file that fails to load is deleted, so the same bad cache is not read again on
                // the next start.
                File.Delete(filepath);
                sLog.Error("load cache exception:" + filepath + " error!", ex);
            }

            return default(TCache);
        }

        /// <summary>
        /// Writes the object in binary form to the common data folder, creating the folder first if
        /// needed.
        /// </summary>
        protected virtual void StoreCacheList(object list, string filename)
        {
            string commdatapath = Path.Combine(AppHelper.GetApplicationCommonDataPath(), "common");
            string filepath = Path.Combine(commdatapath, filename);
            try
            {
                if (!Directory.Exists(commdatapath))
                {
                    // 确保common数据存储目录存在
                    Directory.CreateDirectory(commdatapath);
                }

                // 存储cache文件
                SerializerHelper.Serializer(list, filepath, SerializerHelper.SerializerMode.Binary);
            }
            catch (Exception ex)
            {
                // Errors are only logged, so Dispose completes even when the cache cannot be
                // written, and the list is then lost.
                sLog.Error("Save cache to file exception:" + filepath + ", Exception:", ex);
            }
        }

    }
}
