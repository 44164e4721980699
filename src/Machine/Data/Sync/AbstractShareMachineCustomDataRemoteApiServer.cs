/*
 * Keeps a process-wide registry of remote clients, matched by name without regard to case, and
 * fans camera product results out to each client's callback. RegisterClient adds or refreshes an
 * entry and UnRegisterClient removes entries, both under a lock on the shared list.
 * NotifyCameraProductResult copies the list under that lock, then calls each callback on its own
 * thread-pool work item, and drops a client whose call fails with a disposed object or a matching
 * socket error. The product data operations are abstract and left to subclasses.
 */
using Zenteto.CommonModelLibrary.Model.Vision;
using Zenteto.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

namespace Zenteto.CommonModelLibrary.Machine.Data.Sync
{
    /// <summary>
    /// Client bookkeeping and notification live here; storing, reading and removing product results
    /// is left to the subclass.
    /// </summary>
    public abstract class AbstractShareMachineCustomDataRemoteApiServer
        : MarshalByRefObject
        , IShareMachineCustomDataRemoteApi
        , IShareMachineCustomDataRequestDataRemoteApi
    {
        /// <summary>
        /// 需要远程数据管理服务器通知的客户端列表
        /// </summary>
        protected static readonly List<SyncMachineDataClientInfo> mRemoteClientList = new List<SyncMachineDataClientInfo>();


        /// <summary>
        /// 更新产品的CDATA视觉结果
        /// </summary>
        public abstract void UpdateProductResults(ProductCameraProcessTraceInfo value);

        /// <summary>
        /// Takes one camera's result for the product keyed by vsn; how it is stored is up to the
        /// subclass.
        /// </summary>
        public abstract void UpdateProductSingleResult(long vsn, int camera_id, VisionAlgorithmOperateResult result);

        /// <summary>
        /// 从客户端用户界面上删产品的CDATA视觉结果, 通知远程数据服务器，由服务器到自动化设备端删除数据
        /// </summary>
        /// <param name="vsnlist"></param>
        public abstract void RemoveProducts(List<long> vsnlist);

        public abstract void AddProducts(List<ProductCameraProcessTraceInfo> value);

        /// <summary>
        /// 从客户端请求产品的CDATA视觉结果, 通知远程数据服务器, 由远程数据服务器返回给指定的客户端
        /// </summary>
        /// <returns></returns>
        public abstract List<ProductCameraProcessTraceInfo> GetProductResults();
        public abstract VisionAlgorithmOperateResult GetProductSingleResult(long vsn, int camera_id);

        public static SyncMachineDataClientInfo[] RemoteClientList
        {
            // Returns a new array, so callers can iterate it while clients register or drop.
            get{ return mRemoteClientList.ToArray(); }
        }

        public static void NotifyCameraProductResult(List<ProductCameraProcessTraceInfo> value)
        {
            // The clients are copied under the lock, so the callbacks run without holding it and a
            // slow client does not block registration.
            List<SyncMachineDataClientInfo> mCachedClientList = new List<SyncMachineDataClientInfo>();
            lock (mRemoteClientList)
            {
                if (mRemoteClientList.Count > 0)
                {
                    mCachedClientList.AddRange(mRemoteClientList);
                }
            }


            mCachedClientList.ForEach(m =>
            {
                // QueueUserWorkItem passes a single state object, so the callback, client name and
                // result list are packed into one tuple; the same list reference goes to every
                // client.
                Tuple<IShareMachineCustomDataClientCallbackApi, string, List<ProductCameraProcessTraceInfo>> state = new Tuple<IShareMachineCustomDataClientCallbackApi, string, List<ProductCameraProcessTraceInfo>>(m.CallbackApi, m.Name, value);
                ThreadPool.QueueUserWorkItem(item =>
                {
                    Tuple<IShareMachineCustomDataClientCallbackApi, string, List<ProductCameraProcessTraceInfo>> callbackState = item as Tuple<IShareMachineCustomDataClientCallbackApi, string, List<ProductCameraProcessTraceInfo>>;

                    try
                    {
                        // Each client runs on its own work item, so one slow or failing client
                        // does not delay the others.
                        callbackState.Item1.OnCameraProductResultChanged(callbackState.Item2, callbackState.Item3);
                    }
                    catch (Exception ex)
                    {
                        // The exception is caught inside the work item and logged, so a client's
                        // failure never escapes the thread-pool thread.
                        LoggerFactory.ForContext("AbstractShareMachineCustomDataRemoteApi").Warnf("NotifyCameraProductResult(2),{0}, exception:{1}", callbackState.Item2, ex.ToString());
                        bool removeClient = false;
                        if (ex is ObjectDisposedException)
                        {
                            removeClient = true;
                        }
                        else if (ex is SocketException)
                        {
                            SocketError errorCode = (ex as SocketException).SocketErrorCode;
                            // The comparison is exclusive: codes such as ConnectionReset or
                            // TimedOut lie between the two by enum value and drop the client,
                            // while NetworkDown and TryAgain themselves keep it.
                            if (errorCode > SocketError.NetworkDown && errorCode < SocketError.TryAgain)
                            {
                                removeClient = true;
                            }
                        }

                        if (removeClient)
                        {
                            lock (mRemoteClientList)
                            {
                                foreach (var n in mRemoteClientList)
                                {
                                    // The match is by callback, not by name, so if the client
                                    // re-registered with a new callback meanwhile, its fresh entry
                                    // stays.
                                    if (callbackState.Item1.Equals(n.CallbackApi))
                                    {
                                        mRemoteClientList.Remove(n);

                                        LoggerFactory.ForContext("AbstractShareMachineCustomDataRemoteApi").Warnf("NotifyCameraProductResult(3),{0}, remove client:{1}", callbackState.Item2, n.Name);
                                        // Leaving the loop right after Remove keeps the foreach
                                        // from moving on over a list it has just changed.
                                        break;
                                    }
                                }
                            }
                        }
                    }


                }, state);
            });
        }

        public virtual void RegisterClient(string client_id, IShareMachineCustomDataClientCallbackApi listener, Dictionary<string, object> value)
        {
            if (string.IsNullOrEmpty(client_id) || listener == null)
            {
                // Bad input is only logged; the caller gets no error.
                LoggerFactory.ForContext("AbstractShareMachineCustomDataRemoteApi").FormWarnf("Register Ipc Client failed, invalid client_id or callback");
                return;
            }


            lock (mRemoteClientList)
            {
                try
                {
                    var client = mRemoteClientList.Find(m =>
                    {
                        // The last argument makes the match case-insensitive, so "Line1" and
                        // "line1" are one client.
                        if (string.Compare(client_id, m.Name, true) == 0)
                        {
                            return true;
                        }
                        return false;
                    });

                    if (client == null)
                    {
                        mRemoteClientList.Add(new SyncMachineDataClientInfo(client_id, listener, value));
                        // The hook runs while the lock is held, so notify snapshots and other
                        // registrations wait until it returns.
                        this.OnNewClientRegistedSuccess(client_id, listener);
                        LoggerFactory.ForContext("AbstractShareMachineCustomDataRemoteApi").Warnf("RegisterClient(2), add new client: {0}", client_id);
                    }
                    else if (!listener.Equals(client.CallbackApi))
                    {
                        // A known name with a different callback keeps its place but takes the new
                        // callback and custom values; with the same callback nothing changes and
                        // the new values are ignored.
                        client.CallbackApi = listener;
                        client.CustomValue = value;
                        LoggerFactory.ForContext("AbstractShareMachineCustomDataRemoteApi").Warnf("RegisterClient(3), update client: {0}", client_id);

                    }

                }
                catch (Exception ex)
                {
                    // Errors are logged and swallowed; if the hook throws, the entry added before
                    // it stays in the list.
                    LoggerFactory.ForContext("AbstractShareMachineCustomDataRemoteApi").Warnf("RegisterClient(4), client: {0} exception:{1}", client_id, ex.ToString());
                }
            }

        }


        /// <summary>
        /// Called only when a name registers for the first time, not when its callback is replaced.
        /// </summary>
        protected virtual void OnNewClientRegistedSuccess(string client_id, IShareMachineCustomDataClientCallbackApi listener)
        {
        }


        public virtual void UnRegisterClient(string client_id)
        {
            if (string.IsNullOrEmpty(client_id))
            {
                return;
            }

            LoggerFactory.ForContext("AbstractShareMachineCustomDataRemoteApi").Warnf("UnRegisterClient(2) ready for remove client:{0}", client_id);
            lock (mRemoteClientList)
            {
                // Removes every entry whose name matches without regard to case; an unknown name
                // changes nothing.
                mRemoteClientList.RemoveAll(m =>
                {
                    if (string.Compare(client_id, m.Name, true) == 0)
                    {
                        LoggerFactory.ForContext("AbstractShareMachineCustomDataRemoteApi").Warnf("UnRegisterClient(3) remove client:{0} successed", client_id);
                        return true;
                    }
                    return false;
                });
            }
        }
    }
}
