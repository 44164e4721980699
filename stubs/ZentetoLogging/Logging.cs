// Stand-in for the maker's logging assembly ZentetoLogging (namespace Zenteto.Logging), which is not
// available here. It keeps the call shapes the library uses and writes real log lines to standard error:
// time, level, logger name, message and exception.
using System;

namespace Zenteto.Logging
{
    /// <summary>
    /// 日志级别
    /// </summary>
    [Flags]
    public enum Category
    {
        Debug = 1,
        Info = 2,
        Warn = 4,
        /// <summary>
        /// Warn的别名
        /// </summary>
        Warning = Warn,
        Error = 8,
        Exception = 16,
        Fatal = 32,
    }

    /// <summary>
    /// 日志接口
    /// </summary>
    public interface ILogger
    {
        string Name { get; }
        void Print(Category level, string message);
        void Info(string message);
        void Infof(string format, params object[] args);
        void Warn(string message);
        void Warnf(string format, params object[] args);
        /// <summary>
        /// 警告并提示到界面
        /// </summary>
        void FormWarnf(string format, params object[] args);
        void Error(string message, Exception ex);
        /// <summary>
        /// 错误并提示到界面
        /// </summary>
        void FormErrorf(string format, params object[] args);
    }

    /// <summary>
    /// 日志工厂
    /// </summary>
    public static class LoggerFactory
    {
        public static ILogger GetLogger(Type type)
        {
            return new StandardErrorLogger(type.FullName);
        }

        public static ILogger GetLogger(string name)
        {
            return new StandardErrorLogger(name);
        }

        public static ILogger ForContext(Type type)
        {
            return GetLogger(type);
        }

        public static ILogger ForContext(string name)
        {
            return GetLogger(name);
        }
    }

    internal class StandardErrorLogger : ILogger
    {
        private static readonly object sLock = new object();

        public StandardErrorLogger(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public void Print(Category level, string message)
        {
            Write(level, message, null);
        }

        public void Info(string message)
        {
            Write(Category.Info, message, null);
        }

        public void Infof(string format, params object[] args)
        {
            Write(Category.Info, Format(format, args), null);
        }

        public void Warn(string message)
        {
            Write(Category.Warn, message, null);
        }

        public void Warnf(string format, params object[] args)
        {
            Write(Category.Warn, Format(format, args), null);
        }

        public void FormWarnf(string format, params object[] args)
        {
            Write(Category.Warn, Format(format, args), null);
        }

        public void Error(string message, Exception ex)
        {
            Write(Category.Error, message, ex);
        }

        public void FormErrorf(string format, params object[] args)
        {
            Write(Category.Error, Format(format, args), null);
        }

        private static string Format(string format, object[] args)
        {
            return (args == null || args.Length == 0) ? format : string.Format(format, args);
        }

        private void Write(Category level, string message, Exception ex)
        {
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} [{2}] {3}", DateTime.Now, level, Name, message);
            if (ex != null)
            {
                line += Environment.NewLine + ex;
            }
            lock (sLock)
            {
                Console.Error.WriteLine(line);
            }
        }
    }
}
