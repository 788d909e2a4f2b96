/*
 * Runs Updater.CheckAndUpdateAsync against the host from StandIns and compares the written files
 * with the host's copies under client. StandIns removes the written files when the collection
 * ends.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Launcher176.Tests
{
    [Collection("stand-ins")]
    public class UpdaterTests
    {
        private readonly StandIns standIns;

        public UpdaterTests(StandIns standIns)
        {
            this.standIns = standIns;
        }

        // Như trên form: phần tiếp theo sau await chạy trong vòng lặp thông điệp
        private static bool Update(ProgressBar progressBar, Label lblStatus)
        {
            // lblFile and fileProgressBar are passed as null, which the updater skips. Waiting
            // with Until pumps messages so the continuations after each await can run.
            var task = new Updater().CheckAndUpdateAsync(progressBar, lblStatus, null, null);
            StandIns.Until(() => task.IsCompleted);
            return task.Result;
        }

        [Fact]
        public void FetchesMissingAndChangedClientFiles()
        {
            string missing = Path.Combine(Application.StartupPath, "Skin.dat");
            string changed = Path.Combine(Application.StartupPath, "Data", "Base.dat");
            // Skin.dat is deleted so it counts as missing, and Base.dat gets the content "old" so
            // its MD5 differs. Both must then be downloaded.
            File.Delete(missing);
            Directory.CreateDirectory(Path.GetDirectoryName(changed));
            File.WriteAllText(changed, "old");
            var progressBar = new ProgressBar();

            Assert.True(Update(progressBar, new Label()));

            Assert.Equal(File.ReadAllBytes(standIns.HostFile("client/Skin.dat")), File.ReadAllBytes(missing));
            Assert.Equal(File.ReadAllBytes(standIns.HostFile("client/Data/Base.dat")), File.ReadAllBytes(changed));
            // Whatever was fetched, the bar ends at 100 after a full run.
            Assert.Equal(100, progressBar.Value);
        }

        [Fact]
        public void FailsWithTheErrorShownWhenHostIsUnreachable()
        {
            var lblStatus = new Label();
            // With the host stopped, fetching files.txt throws before any file is touched. The
            // host is restarted in finally so later tests can reach it.
            standIns.StopHost();
            try
            {
                Assert.False(Update(new ProgressBar(), lblStatus));
            }
            finally
            {
                standIns.StartHost();
            }
            // The label text starts with the catch block's prefix, followed by the exception
            // message.
            Assert.StartsWith("Không thể cập nhật client.\nLỗi: ", lblStatus.Text);
        }
    }
}
