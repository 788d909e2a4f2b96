/*
 * Starts the launcher and supplies its network and game-start helpers. Main runs MainForm on an
 * STA thread. GetIpVPS and GetIpFake each fetch a text file synchronously and return its whole
 * body: the first feeds the server probe, and the second is passed to the game as its host in
 * LaunchMaple.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Launcher176
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false); // vẽ chuẩn chữ
            Application.Run(new MainForm()); // Main form là MainForm
        }

        /// <summary>
        /// Returns the body unchanged, including any trailing newline, and lets network errors
        /// reach the caller.
        /// </summary>
        public static string GetIpFake()
        {
            string sURL;
            sURL = "http://launcher-host.example/launcher/IpFake.txt";

            string retorno = "";
            System.Net.WebRequest wrGETURL;

            wrGETURL = System.Net.WebRequest.Create(sURL);

            using (System.Net.WebResponse objResponse = wrGETURL.GetResponse())
            using (StreamReader sr = new StreamReader(objResponse.GetResponseStream()))
            {
                retorno = sr.ReadToEnd();
            }
            return retorno;
        }
        /// <summary>
        /// Same blocking fetch as GetIpFake; MainForm calls it on every server-probe pass.
        /// </summary>
        public static string GetIpVPS()
        {
            string sURL;

            sURL = "http://launcher-host.example/launcher/HostIP.txt";

            string retorno = "";

            System.Net.WebRequest wrGETURL;
            wrGETURL = System.Net.WebRequest.Create(sURL);

            using (System.Net.WebResponse objResponse = wrGETURL.GetResponse())
            using (StreamReader sr = new StreamReader(objResponse.GetResponseStream()))
            {
                retorno = sr.ReadToEnd();
            }

            return retorno;
        }

        public static void LaunchMaple()
        {
            try
            {
                // Cấu hình file exe MapleStory
                var psi = new ProcessStartInfo();
                psi.FileName = "MapleStory.exe";                          // Tên file gốc
                // Whitespace and double quotes are removed, so a quoted host followed by a newline
                // reduces to the bare host. The arguments become GameLaunching, that host and
                // 8484.
                psi.Arguments = "GameLaunching " + Regex.Replace(Program.GetIpFake(), "[\\s\"]", "") + " 8484"; // Truyền thêm tham số nếu cần
                psi.WorkingDirectory = Application.StartupPath;          // Thư mục Launcher (phải đúng chỗ có MapleStory.exe)
                // With shell execution off, the file is started directly as an executable. A
                // GetIpFake failure is also caught below, so no game starts in that case.
                psi.UseShellExecute = false;

                // Chạy MapleStory.exe
                Process.Start(psi);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Không thể chạy MapleStory.exe!\n" + ex.Message);
            }
        }
    }
}
