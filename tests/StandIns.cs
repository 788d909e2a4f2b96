using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Launcher176.Tests
{
    // Starts the stand-ins of stubs/ for the tests: the launcher host (reached through http_proxy),
    // the game server on 8484, and the game client and Updater.exe stand-ins beside Launcher176.exe.
    // In this process Application.StartupPath is the test host's folder: the client files that
    // Updater writes there are removed at the end.
    public class StandIns : IDisposable
    {
        public readonly string Root;
        public readonly string LauncherDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
        private readonly int port;
        private readonly string tokens = Path.GetTempFileName();
        private Process host, gameServer;

        public StandIns()
        {
            Root = LauncherDir;
            while (!File.Exists(Path.Combine(Root, "stubs", "host.py")))
                Root = Path.GetDirectoryName(Root);

            BuildExes(LauncherDir);
            Environment.CurrentDirectory = LauncherDir;
            SessionStorage.DeleteToken(); // token của lần chạy trước: host mới không nhận
            File.WriteAllText("version.txt", File.ReadAllLines(HostFile("version_launcher.txt"))[0]);

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
            // Một lỗi trong vòng lặp của form không được mở hộp thoại chặn test
            Application.ThreadException += (s, e) => Console.WriteLine(e.Exception);

            StartHost();
            StartGameServer();
        }

        public string HostFile(string name) => Path.Combine(Root, "stubs", "host", name);

        public void BuildExes(string dir) => Run("bash", Path.Combine(Root, "stubs", "exes.sh") + " \"" + dir + "\"").WaitForExit();

        public void StartHost() => host = StartPython("host.py " + port + " \"" + tokens + "\"", port);

        public void StopHost() => Stop(host);

        public void StartGameServer() => gameServer = StartPython("gameserver.py", 8484);

        public void StopGameServer() => Stop(gameServer);

        public static Process Run(string file, string arguments, string dir = null)
        {
            return Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false, WorkingDirectory = dir ?? "" });
        }

        private Process StartPython(string arguments, int listenPort)
        {
            Process p = Run("python3", Path.Combine(Root, "stubs", arguments));
            Until(() => { try { using (new TcpClient("127.0.0.1", listenPort)) return true; } catch { return false; } }, 10);
            return p;
        }

        private static void Stop(Process p)
        {
            p.Kill();
            p.WaitForExit();
        }

        // Chạy vòng lặp thông điệp của form cho đến khi điều kiện đúng
        public static void Until(Func<bool> condition, int seconds = 20)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed.TotalSeconds < seconds, "timed out");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        public void Dispose()
        {
            string client = HostFile("client");
            foreach (string file in Directory.GetFiles(client))
                File.Delete(Path.Combine(Application.StartupPath, Path.GetFileName(file)));
            foreach (string folder in Directory.GetDirectories(client))
                Directory.Delete(Path.Combine(Application.StartupPath, Path.GetFileName(folder)), true);
            Stop(host);
            Stop(gameServer);
            File.Delete(tokens);
        }
    }

    [CollectionDefinition("stand-ins")]
    public class StandInsCollection : ICollectionFixture<StandIns> { }
}
