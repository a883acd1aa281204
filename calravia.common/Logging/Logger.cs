using System;
using System.IO;

namespace calravia.common.Logging
{
    /// <summary>
    /// Log levels: Info writes nothing to the file, Debug writes every line.
    /// </summary>
    public enum MessaggeLevelType
    {
        /// <summary>
        /// A line is written when its level is at most the logger's; every line is written at
        /// Debug, so 0 writes nothing and 1 or more writes all.
        /// </summary>
        Info = 0,
        Debug = 1
    }

    /// <summary>
    /// Writes timestamped lines to a log file named from the software name, filtered by level
    /// (0 writes nothing).
    /// </summary>
    public class Logger
    {
        private readonly object _lock = new object();
        private string _path;
        private int _level;

        /// <summary>
        /// Without arguments the path stays null and nothing is written until SetLogFileParams is
        /// called.
        /// </summary>
        public Logger()
        {
        }

        public Logger(string folder, string swName, int level)
        {
            _level = level;
            SetLogFileParams(swName, folder);
        }

        public Logger(string folder, string swName, MessaggeLevelType level) : this(folder, swName, (int)level)
        {
        }

        /// <summary>
        /// The name comes first, then the folder: ("App", folder) writes to App.log in that folder.
        /// </summary>
        public void SetLogFileParams(string productName, string path)
        {
            _path = Path.Combine(path, productName + ".log");
        }

        public int GetLevel()
        {
            return _level;
        }

        public void SetLevel(int level)
        {
            _level = level;
        }

        public void LogException(string location, Exception ex)
        {
            Write((int)MessaggeLevelType.Debug, location + " " + ex);
        }

        public void Log(string data)
        {
            Write((int)MessaggeLevelType.Debug, data);
        }

        public void Log(string data, params object[] args)
        {
            // With no args the text is written as it is, so braces in it don't make Format throw.
            Write((int)MessaggeLevelType.Debug, args == null || args.Length == 0 ? data : string.Format(data, args));
        }

        private void Write(int level, string line)
        {
            if (_path == null || level > _level)
                return;
            // The lock orders writes from this instance only, not from other loggers writing to
            // the same file.
            lock (_lock)
                File.AppendAllText(_path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff ") + line + Environment.NewLine);
        }
    }
}
