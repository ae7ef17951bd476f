/*
 * The program's log: CLogger writes each line into its log file under Config/Logs.
 */
using System;
using System.IO;
using System.Linq;
using PstRemover.loggers;
using Xunit;

namespace PstRemover.Tests
{
    public class CLoggerTests
    {
        [Fact]
        public void WritesTheLineIntoItsLogFile()
        {
            string text = "log line " + Guid.NewGuid();

            CLogger.GetObject().WriteLog(text);

            string logs = Path.GetDirectoryName(CLogger.GetLogFilePath("probe.txt"))!;
            Assert.Contains(Directory.GetFiles(logs, "Pprt*.txt"), file => File.ReadAllText(file).Contains(text));
        }
    }
}
