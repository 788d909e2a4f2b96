/*
 * Brings client files under Application.StartupPath in line with the md5sum-style list files.txt
 * from the host, reporting progress on the WinForms controls passed in. A file is downloaded only
 * when it is missing or its MD5 differs from the listed one. Each download is checked before it is
 * written. The first malformed line, failed request or bad hash ends the whole run: files already
 * written stay, the error goes to lblStatus, and the result is false. lblFile and fileProgressBar
 * may be null; progressBar and lblStatus are used without checks.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Launcher176
{
    public class Updater
    {
        private const string BaseUrl = "http://launcher-host.example/launcher/";

        // Tải các file client bị thiếu hoặc sai MD5 theo danh sách files.txt (định dạng md5sum)
        public async Task<bool> CheckAndUpdateAsync(ProgressBar progressBar, Label lblStatus, Label lblFile, ProgressBar fileProgressBar)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    client.Timeout = TimeSpan.FromSeconds(15);
                    string list = await client.GetStringAsync(BaseUrl + "files.txt");
                    // Splitting on both separators accepts lists with Windows or Unix line
                    // endings. Empty lines are dropped, so they neither fail the regex nor count
                    // toward progress.
                    string[] lines = list.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);

                    progressBar.Value = 0;
                    for (int i = 0; i < lines.Length; i++)
                    {
                        // The hash is followed by a space, then a space or '*'. For example,
                        // "0123456789abcdef0123456789abcdef  Data/Base.dat" yields the hash and
                        // "Data/Base.dat".
                        Match entry = Regex.Match(lines[i], @"^([0-9a-fA-F]{32}) [ *](.+)$");
                        if (!entry.Success)
                            throw new Exception("Danh sách file không hợp lệ: " + lines[i]);

                        // The hash is lowercased because GetMd5 returns lowercase hex, so
                        // uppercase hashes in the list still compare equal.
                        string md5 = entry.Groups[1].Value.ToLowerInvariant();
                        string relativePath = entry.Groups[2].Value;
                        string localFile = Path.Combine(Application.StartupPath, relativePath.Replace('/', Path.DirectorySeparatorChar));

                        if (!File.Exists(localFile) || GetMd5(File.ReadAllBytes(localFile)) != md5)
                        {
                            lblStatus.Text = $"Đang tải {relativePath} ({i + 1}/{lines.Length})...";
                            if (lblFile != null) lblFile.Text = relativePath;

                            byte[] data = await client.GetByteArrayAsync(BaseUrl + "client/" + relativePath);
                            // Checking before writing means a corrupt download throws and never
                            // replaces the local file.
                            if (GetMd5(data) != md5)
                                throw new Exception("Sai MD5: " + relativePath);

                            // Creates nested folders such as Data for paths with '/' in the list.
                            Directory.CreateDirectory(Path.GetDirectoryName(localFile));
                            File.WriteAllBytes(localFile, data);
                            if (fileProgressBar != null) fileProgressBar.Value = 100;
                        }

                        // Integer division: with 3 lines, the bar reads 33, then 66, then 100.
                        progressBar.Value = (i + 1) * 100 / lines.Length;
                    }

                    progressBar.Value = 100;
                    lblStatus.Text = "Client đã được cập nhật!";
                    return true;
                }
            }
            catch (Exception ex)
            {
                lblStatus.Text = "Không thể cập nhật client.\nLỗi: " + ex.Message;
                return false;
            }
        }

        private static string GetMd5(byte[] data)
        {
            using (var md5 = MD5.Create())
            {
                // Produces 32 lowercase hex digits with the dashes removed, matching the list
                // format.
                return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "").ToLowerInvariant();
            }
        }
    }
}
