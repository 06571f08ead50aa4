using System;
using System.IO;
using System.Linq;
using AldeNo;
using Xunit;

namespace Program.Tests.AldeNo
{
    public class LoggerTests
    {
        [Fact]
        public void InfoWritesAnEncryptedLineToTheLogFile()
        {
            const string message = "logger test message";
            Logger.Instance.Info(message);

            var file = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Logs"), "AldeNo*.logx").OrderBy(File.GetLastWriteTimeUtc).Last();
            string text;
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
                text = reader.ReadToEnd();

            Assert.Contains("INFO", text);
            Assert.DoesNotContain(message, text);
        }

        [Fact]
        public void CleanUpDeletesOnlyMatchingFilesOlderThanTheDate()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            var old = Path.Combine(dir, "AldeNo_1.logx");
            var recent = Path.Combine(dir, "AldeNo_2.logx");
            var other = Path.Combine(dir, "Other_1.logx");
            foreach (var f in new[] { old, recent, other }) File.WriteAllText(f, "x");
            File.SetLastWriteTime(old, DateTime.Now.AddDays(-20));
            File.SetLastWriteTime(other, DateTime.Now.AddDays(-20));

            Logger.Instance.CleanUp(dir, "AldeNo", ".logx", DateTime.Now.AddDays(-10));

            Assert.False(File.Exists(old));
            Assert.True(File.Exists(recent));
            Assert.True(File.Exists(other));
            Assert.Throws<ArgumentException>(() => Logger.Instance.CleanUp(dir, "", ".logx", DateTime.Now));
        }

        [Fact]
        public void EncryptMessageSplitsIntoBlocksOf86Bytes()
        {
            // 100 UTF-16 characters are 200 bytes: two full blocks and a remainder.
            var encrypted = RSAEncrytor.Instance.EncryptMessage(new string('a', 100));

            Assert.Equal(3 * 172, encrypted.Length);
        }
    }
}
