using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Launcher176.Tests
{
    // VÀO GAME và tự cập nhật kết thúc tiến trình: chạy Launcher176.exe riêng, bấm bằng xdotool
    [Collection("stand-ins")]
    public class LauncherProcessTests
    {
        private readonly StandIns standIns;

        public LauncherProcessTests(StandIns standIns)
        {
            this.standIns = standIns;
        }

        // Bấm vào giữa cửa sổ X tên window (nút bị tắt thì không nhận) cho đến khi launcher thoát
        private static void RunAndClick(string dir, string window)
        {
            Process launcher = StandIns.Run("mono", "Launcher176.exe", dir);
            try
            {
                StandIns.Until(() =>
                {
                    StandIns.Run("xdotool", $"search --name \"{window}\" mousemove --window %1 20 10 click 1").WaitForExit();
                    return launcher.WaitForExit(1000);
                }, 60);
            }
            finally
            {
                if (!launcher.HasExited) launcher.Kill();
            }
            // exe được launcher chạy có thể ghi started.txt sau khi launcher đã thoát
            StandIns.Until(() => File.Exists(Path.Combine(dir, "started.txt")));
        }

        [Fact]
        public void EnterGameStartsTheClientWithTheFakeIpAndEndsTheLauncher()
        {
            string record = Path.Combine(standIns.LauncherDir, "started.txt");
            File.Delete(record);

            RunAndClick(standIns.LauncherDir, "^V.*O GAME$");

            Assert.EndsWith(" | " + standIns.LauncherDir + " | GameLaunching 127.0.0.1 8484\n", File.ReadAllText(record));
        }

        [Fact]
        public void NewerVersionAnsweredYesIsDownloadedAndHandedToUpdater()
        {
            string dir = Path.Combine(Path.GetTempPath(), "launcher-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.Copy(Path.Combine(standIns.LauncherDir, "Launcher176.exe"), Path.Combine(dir, "Launcher176.exe"));
            standIns.BuildExes(dir);

            RunAndClick(dir, "^Yes$");

            Assert.Equal(File.ReadAllBytes(standIns.HostFile("Launcher_new.exe")), File.ReadAllBytes(Path.Combine(dir, "Launcher_new.exe")));
            Assert.Equal(File.ReadAllLines(standIns.HostFile("version_launcher.txt"))[0], File.ReadAllText(Path.Combine(dir, "version.txt")));
            Assert.Matches("^Updater.exe \\| " + dir + " \\| Launcher_new.exe \\S+\n$", File.ReadAllText(Path.Combine(dir, "started.txt")));
            Directory.Delete(dir, true);
        }
    }
}
