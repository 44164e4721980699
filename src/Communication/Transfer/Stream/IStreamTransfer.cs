/*
 * Declares client and server contracts for stream-style transfers: FTP file and directory
 * operations, HTTP requests, downloads and event posting, an HTTP server that dispatches requests
 * to registered listeners, network discovery that broadcasts and lists remote machines, and stream
 * connections driven by Begin calls. Most operations report through OperateResult, while existence
 * checks return a plain bool. INetworkDiscoveryConnection, unlike the others, does not extend
 * IConnection.
 */
using Zenteto.CommonModelLibrary.Base;
using Zenteto.CommonModelLibrary.Communication.Content;
using Zenteto.CommonModelLibrary.Communication.Events;
using Zenteto.CommonModelLibrary.Machine.Data;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.Args;
using Zenteto.CommonModelLibrary.Model.Data;
using Zenteto.CommonModelLibrary.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Zenteto.CommonModelLibrary.Communication.Transfer.Stream
{
    using Zenteto.CommonModelLibrary.Communication.Events.General;

    /// <summary>
    /// Ftp 通信器，客户端
    /// </summary>
    public interface IFtpRequestConnection : IConnection
    {
        OperateResult CreateDirectory(String path);

        OperateResult DeleteDirectory(String path);

        /// <summary>
        /// A bool answer gives only yes or no, with no OperateResult to carry a failure reason.
        /// </summary>
        bool DirectoryExists(String path);

        String[] GetNameListing();

        /// <summary>
        /// The parameterless overload takes no path; this one lists the given path.
        /// </summary>
        String[] GetNameListing(String path);

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="remoteFile"></param>
        /// <param name="localPath"></param>
        /// <param name="existsMode"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        OperateResult DownloadFile(String remoteFile, String localPath, EnumFileExists existsMode = EnumFileExists.Overwrite, IProgress<FtpProgressEventArgs> progress = null);

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="localFile"></param>
        /// <param name="remotePath"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        OperateResult UploadFile(String localFile, String remotePath, IProgress<FtpProgressEventArgs> progress = null);

        OperateResult Rename(String path, String dest);

        OperateResult DeleteFile(String path);

        bool FileExists(String path);

        /// <summary>
        /// The size sits inside OperateResult&lt;long&gt;, so check success before reading it.
        /// </summary>
        OperateResult<long> GetFileSize(String path);
    }

    /// <summary>
    /// Http 通信器，客户端
    /// </summary>
    public interface IHttpRequestConnection : IConnection
    {
        /// <summary>
        /// Request takes every option explicitly, including the URL, method, encoding, content
        /// type, timeout and optional headers.
        /// </summary>
        OperateResult<String> Request(String url, String body, EnumHttpMethod method, EnumHttpEncoding encoding, EnumHttpContentType contenttype, int timeout, IList<KeyValuePair<String, String>> headers = null);

        /// <summary>
        /// Post and Get take only a body and headers, so their URL, encoding, content type and
        /// timeout come from somewhere other than the call.
        /// </summary>
        OperateResult<String> Post(String body, IList<KeyValuePair<string, string>> headers = null);

        OperateResult<String> Get(String body, IList<KeyValuePair<string, string>> headers = null);

        /// <summary>
        /// 下载文件，处理超时
        /// </summary>
        /// <param name="url"></param>
        /// <param name="save_to"></param>
        /// <param name="download_process"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        OperateResult DownloadFile(String url, String save_to, Action<long> download_process = null, int timeout = -1);

        /// <summary>
        /// 提交一个和事件相关联的数据
        /// </summary>
        /// <param name="event_name"></param>
        /// <param name="EventCode"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        OperateResult<AbstractMessageContentBase> PostCommunicateEvent(String event_name, CommunicateEventCode EventCode, AbstractMessageContentBase value);
    }

    /// <summary>
    /// Http 通信器，服务端
    /// </summary>
    public interface IHttpServerConnection : IConnection
    {
        /// <summary>
        /// Each listener receives a StreamRequestEventMessage and returns an OperateResult.
        /// </summary>
        void RegisterListener(Func<StreamRequestEventMessage, OperateResult> listener);

        /// <summary>
        /// Removal takes the listener delegate itself, so keep the reference that was registered.
        /// </summary>
        void UnregisterListener(Func<StreamRequestEventMessage, OperateResult> listener);

        /// <summary>
        /// 需要进行普通文本并且指定为unicode输出
        /// </summary>
        Encoding GetResponseEncoding();
    }


    /// <summary>
    /// 网络发现通信器
    /// </summary>
    public interface INetworkDiscoveryConnection
    {
        /// <summary>
        /// 设置站点名字
        /// </summary>
        String StationName { get; }

        /// <summary>
        /// 远程连接的列表
        /// </summary>
        MachineHeartBeatInfo[] RemoteMachineList { get; }

        /// <summary>
        /// Takes a buffer and a start offset but no length.
        /// </summary>
        int Broadcast(byte[] buffer, int offset);
    }

    /// <summary>
    /// 基于流的连接
    /// </summary>
    public interface IStreamConnection : IConnection
    {
        /// <summary>
        /// The Begin methods return void, so their outcome cannot be read from the call itself.
        /// </summary>
        void BeginSend(TransferStreamPacketInfo packet);

        void BeginReceive();

        /// <summary>
        /// removeconnection chooses whether the connection is also removed; ex optionally carries
        /// the exception behind the disconnect.
        /// </summary>
        void BeginDisconnect(bool removeconnection, Exception ex = null);
    }
}
