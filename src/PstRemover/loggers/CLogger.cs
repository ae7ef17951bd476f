/*
 * Appends timestamped lines to a per-process log file in a Config\Logs folder beside the assembly.
 * GetObject hands out one lazily created shared instance. WriteLog takes a named mutex, builds the
 * line from the caller's member name and line number, opens or rolls over the file, appends, and
 * releases the mutex. WriteLog swallows every error it hits.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.AccessControl;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace PstRemover.loggers
{
    public class CLogger
    {
        System.Threading.Mutex m_objMutex;
        private static CLogger m_object;
        private string m_FilePath = "";
        private string m_FileName = "";
        private string CurrentFilePath = "";
        private int m_MaxFileSize = 10485760; // 10 MB default
        private string m_JobId = "";
        private CLogger()
        {
            int currentProcessID = Process.GetCurrentProcess().Id;
            // The base name is Pprt plus the process ID, such as Pprt4120. Each log file appends a
            // yyyyMMdd_HHmmss timestamp and .txt to it.
            m_FileName = $"Pprt{currentProcessID}";


            // Named mutex built from the process-specific base name and initially unowned. It
            // serializes WriteLog calls.
            m_objMutex = new Mutex(false, "SPST" + m_FileName);
        }

        public static CLogger GetObject()
        {
            if (m_object == null)
            {
                m_object = new CLogger();
            }
            return m_object;
        }

        public void WriteLog(string text, [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string FunName = "")
        {
            try
            {
                m_objMutex.WaitOne();

                // Line layout is the time as dd MM yy HH:mm:ss, the caller member, the caller
                // line, then the text, joined by space-colon-space. Each line is written with a
                // newline in front of it.
                string logLine = string.Join(" : ", DateTime.Now.ToString("dd MM yy HH:mm:ss"), FunName, lineNumber.ToString(), text);

                if (string.IsNullOrEmpty(CurrentFilePath))
                {
                    string timestamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
                    string fileNameWithExtAndWithoutDir = $"{m_FileName}{timestamp}.txt";
                    CurrentFilePath = GetLogFilePath(fileNameWithExtAndWithoutDir);
                }
                FileInfo f = new FileInfo(CurrentFilePath);


                if (!File.Exists(CurrentFilePath))
                {
                    File.Create(CurrentFilePath).Close();
                }

                // Over the limit, a new timestamped name is chosen and this line goes into the new
                // file.
                if (f.Length > m_MaxFileSize)
                {
                    string timestamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
                    string fileNameWithExtAndWithoutDir = $"{m_FileName}{timestamp}.txt";
                    CurrentFilePath = GetLogFilePath(fileNameWithExtAndWithoutDir);
                }
                File.AppendAllText(CurrentFilePath, Environment.NewLine + logLine);

            }
            catch (Exception)
            {
            }
            finally
            {
                try
                {
                    m_objMutex.ReleaseMutex();
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// Builds Config\Logs under the executing assembly's folder, creating it if needed. On
        /// error it prints to the console and returns an empty string. WriteLog then fails quietly
        /// and picks a new name on its next call.
        /// </summary>
        public static string GetLogFilePath(string FileNameWithExtAndWithoutDir)
        {
            string FullFileName = "";
            try
            {
                string AssemblyLocationStr = @Assembly.GetExecutingAssembly().Location;

                string ExcDirectory = Path.GetDirectoryName(Path.GetFullPath(AssemblyLocationStr));
                string AppDataPath = Path.Combine(ExcDirectory, "Config", "Logs");

                if (!Directory.Exists(AppDataPath))
                {
                    Directory.CreateDirectory(AppDataPath);
                }
                FullFileName = EnsureLongPath(Path.Combine(AppDataPath, FileNameWithExtAndWithoutDir));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return FullFileName;
        }

        /// <summary>
        /// Blank or relative paths come back unchanged. Rooted paths are made full, and if 260
        /// characters or longer they get the \\?\ extended-length prefix unless it is already
        /// present.
        /// </summary>
        public static string EnsureLongPath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return path;

            if (!Path.IsPathRooted(path))
                return path;

            string fullPath = Path.GetFullPath(path);

            if (fullPath.Length >= 260 && !fullPath.StartsWith(@"\\?\"))
            {
                return @"\\?\" + fullPath;
            }

            return fullPath;
        }
    }
}
