/*
 * Builds a borderless launcher window whose play button is enabled only when the game server
 * answers a TCP connect and the client update reports success. The constructor either relaunches
 * the process elevated and exits, or builds the controls and starts a server probe that repeats
 * every five seconds, plus a login check. On Load, the launcher self-update, client update, notice
 * loading and guide loading run one after another. The launcher step can end the process by
 * handing off to an external updater. UpdateServerStatus and CheckForUpdates each set one flag and
 * then call UpdatePlayButtonState, which combines both flags on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Launcher176
{
    public class MainForm : Form
    {
        private Panel pnlLeft;
        private Label lblLeftTitle;
        private LinkLabel lblLeftInfo;

        private Panel pnlRightInfo;
        private Label lblRightTitle;
        private LinkLabel lblRightInfo;

        private Button btnEnterGame;
        private Label lblStatus;
        private ProgressBar progressBar;

        private Panel pnlRight;
        private FlowLayoutPanel pnlRightMarquee;
        private Timer marqueeTimer;

        private Label lblServerStatus;
        /// <summary>
        /// Written by UpdateServerStatus after each probe; UpdatePlayButtonState enables the play
        /// button only while this flag and isUpdated are both true.
        /// </summary>
        private bool isServerOnline = false;

        private List<string> imageUrls = new List<string>
        {
            "https://via.placeholder.com/100x100.png?text=1",
            "https://via.placeholder.com/100x100.png?text=2",
            "https://via.placeholder.com/100x100.png?text=3",
        };
        private Random rnd = new Random();

        private readonly Updater updater = new Updater();

        /// <summary>
        /// Holds the result of the client update check. It stays false until CheckForUpdates
        /// finishes, so the button stays disabled while the update runs.
        /// </summary>
        private bool isUpdated = false;

        public MainForm()
        {
            // Without Administrator rights no UI is built: RelaunchAsAdmin starts an elevated copy
            // and calls Environment.Exit, so the constructor never returns normally in this
            // branch.
            if (!IsRunAsAdmin())
            {
                MessageBox.Show("Launcher cần chạy dưới quyền Administrator!", "Yêu cầu quyền Admin",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                RelaunchAsAdmin();
            }
            else
            {
                // InitializeComponent runs first, and InitUI then sets Size, which replaces the
                // designer ClientSize. Load handlers fire in the order they are subscribed: the
                // designer handler, the status-label positioning in InitUI, then the async handler
                // below.
                InitializeComponent();
                InitUI();
                // Both checks start before the form is shown; they are async void, so the
                // constructor does not wait for either of them.
                StartServerCheck();
                StartLoginCheck();

                // Each step is awaited in turn, so the client update starts only after the
                // launcher version check, including any prompt it shows, has finished. If that
                // check hands off to the updater, the process is killed and the later steps never
                // run.
                this.Load += async (s, e) =>
                {
                    await CheckLauncherVersion();
                    await CheckForUpdates();
                    await LoadNoticesAsync();
                    await LoadGuideAsync();
                };
            }
        }

        private void UpdatePlayButtonState()
        {
            // When the caller is not on the UI thread, the call is re-posted there with
            // BeginInvoke and this invocation returns at once.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(UpdatePlayButtonState));
                return;
            }

            // Both flags are required. When both are false the update message wins, because
            // isUpdated is tested first.
            if (isUpdated && isServerOnline)
            {
                btnEnterGame.Enabled = true;
                btnEnterGame.BackColor = Color.FromArgb(0, 160, 0);
                lblStatus.Text = "Sẵn sàng vào game!";
            }
            else
            {
                btnEnterGame.Enabled = false;
                btnEnterGame.BackColor = Color.Gray;

                if (!isUpdated)
                    lblStatus.Text = "Đang cập nhật client, vui lòng đợi...";
                else if (!isServerOnline)
                    lblStatus.Text = "Máy chủ đang offline, vui lòng quay lại sau.";
            }
        }

        /// <summary>
        /// The awaited result only decides whether an error box is shown; a false result does not
        /// disable the play button or close the launcher.
        /// </summary>
        private async void StartLoginCheck()
        {

            var loginManager = new LoginManager();

            bool ok = await loginManager.SendCheckLogin();
            if (!ok)
            {
                MessageBox.Show("Launcher có vấn đề liên hệ Admin!", "Lỗi",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private static bool IsRunAsAdmin()
        {
            var id = System.Security.Principal.WindowsIdentity.GetCurrent();
            var principal = new System.Security.Principal.WindowsPrincipal(id);
            return principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// The runas verb asks Windows to start the same executable elevated. If the user declines
        /// the prompt, Process.Start throws and the catch shows the refusal message; either way
        /// Environment.Exit ends this unelevated instance.
        /// </summary>
        private static void RelaunchAsAdmin()
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = Application.ExecutablePath,
                    Verb = "runas"
                };
                Process.Start(startInfo);
            }
            catch
            {
                MessageBox.Show("Bạn đã từ chối quyền Administrator.\nLauncher không thể tiếp tục.",
                                "Lỗi", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            Environment.Exit(0);
        }

        /// <summary>
        /// Positions are fixed for a 900x500 window. Size is set before FormBorderStyle becomes
        /// None, and the ClientSize reads below come after that, so ClientSize is 900x500 here:
        /// both panels are 500 - 2*10 - 60 = 420 high, and the right panel starts at x = 410 + 10 =
        /// 420.
        /// </summary>
        private void InitUI()
        {
            this.Text = "Maple Launcher";
            Size = new Size(900, 500);
            StartPosition = FormStartPosition.CenterScreen;

            int margin = 10;
            int marginBottom = 60;

            this.FormBorderStyle = FormBorderStyle.None;
            this.BackColor = Color.Black;
            this.Icon = Properties.Resources.icone;

            this.BackgroundImage = Properties.Resources.bgr;
            this.BackgroundImageLayout = ImageLayout.Stretch;

            pnlLeft = new Panel
            {
                Location = new Point(margin, margin),
                Size = new Size(400, this.ClientSize.Height - 2 * margin - marginBottom),
                BackColor = Color.Transparent,
                BorderStyle = BorderStyle.None
            };
            this.Controls.Add(pnlLeft);

            lblLeftTitle = new Label
            {
                Text = "Thông báo trò chơi",
                Font = new Font("Segoe UI", 14F, FontStyle.Bold),
                ForeColor = Color.Orange,
                Location = new Point(10, 10),
                AutoSize = true,
                BackColor = Color.Transparent
            };
            pnlLeft.Controls.Add(lblLeftTitle);

            lblServerStatus = new Label
            {
                Text = "Đang kiểm tra máy chủ...",
                ForeColor = Color.Yellow,
                Font = new Font("Segoe UI", 11F, FontStyle.Bold),
                AutoSize = true,
                BackColor = Color.Transparent
            };
            this.Controls.Add(lblServerStatus);
            lblServerStatus.BringToFront();

            // The label is placed during Load because btnEnterGame is created further down in this
            // method. At Load it is aligned with the button's left edge and ends 5 px above the
            // button's top.
            this.Load += (s, e) =>
            {
                lblServerStatus.Location = new Point(
                    btnEnterGame.Left,
                    btnEnterGame.Top - lblServerStatus.Height - 5
                );
            };

            // AutoSize is off, so notices stay inside a fixed box in the left panel: 380 wide, and
            // 420 minus the title's bottom minus 20 high.
            lblLeftInfo = new LinkLabel
            {
                Text = "Đang tải thông báo...",
                Font = new Font("Consolas", 12f),
                ForeColor = Color.White,
                Location = new Point(10, lblLeftTitle.Bottom + 10),
                Size = new Size(pnlLeft.Width - 20, pnlLeft.Height - lblLeftTitle.Bottom - 20),
                AutoSize = false,
                BackColor = Color.Transparent,
                LinkColor = Color.Cyan,
                ActiveLinkColor = Color.LightBlue,
                VisitedLinkColor = Color.Purple,
                LinkBehavior = LinkBehavior.HoverUnderline
            };
            lblLeftInfo.LinkClicked += LblLeftInfo_LinkClicked;
            pnlLeft.Controls.Add(lblLeftInfo);

            pnlRightInfo = new Panel
            {
                Size = new Size(460, this.ClientSize.Height - 2 * margin - marginBottom),
                Location = new Point(pnlLeft.Right + margin, margin),
                BackColor = Color.Transparent,
                BorderStyle = BorderStyle.None
            };
            this.Controls.Add(pnlRightInfo);

            lblRightTitle = new Label
            {
                Text = "Thông tin & Hướng dẫn chơi",
                Font = new Font("Segoe UI", 14F, FontStyle.Bold),
                ForeColor = Color.Orange,
                Location = new Point(0, 0),
                AutoSize = true,
                BackColor = Color.Transparent
            };
            pnlRightInfo.Controls.Add(lblRightTitle);

            // Unlike the left label this one is AutoSize, so its size follows the guide text
            // instead of a fixed box.
            lblRightInfo = new LinkLabel
            {
                Text = "Đang tải hướng dẫn...",
                Font = new Font("Consolas", 12),
                ForeColor = Color.White,
                Location = new Point(0, lblRightTitle.Bottom + 10),
                AutoSize = true,
                BackColor = Color.Transparent,
                LinkColor = Color.Cyan,
                ActiveLinkColor = Color.LightBlue,
                VisitedLinkColor = Color.Purple,
                LinkBehavior = LinkBehavior.HoverUnderline
            };
            lblRightInfo.LinkClicked += LblRightInfo_LinkClicked;
            pnlRightInfo.Controls.Add(lblRightInfo);

            lblStatus = new Label
            {
                Text = "Đang kiểm tra cập nhật...",
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 10),
                AutoSize = true,
                Location = new Point(margin, this.ClientSize.Height - marginBottom),
                BackColor = Color.Transparent
            };
            this.Controls.Add(lblStatus);

            // Anchored left, right and bottom so it keeps its 10 px margins if the window is
            // resized. Its Value starts at 0 and is driven by the updater, which receives this
            // control.
            progressBar = new ProgressBar
            {
                Width = this.ClientSize.Width - 2 * margin,
                Height = 8,
                Location = new Point(margin, this.ClientSize.Height - 15),
                Value = 0,
                Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right
            };
            this.Controls.Add(progressBar);

            // -----------------------------
            // Thêm nút X (đóng launcher)
            // -----------------------------
            Button btnClose = new Button
            {
                Text = "X",
                Size = new Size(30, 30),
                Location = new Point(this.ClientSize.Width - 35, 5),  // Góc phải
                BackColor = Color.Red,
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat
            };
            btnClose.FlatAppearance.BorderSize = 0;
            btnClose.Click += (s, e) => this.Close();   // Bấm vào thì đóng
            this.Controls.Add(btnClose);
            btnClose.BringToFront(); // Đảm bảo luôn hiển thị trên cùng

            // Created disabled and grey; only UpdatePlayButtonState enables it. At 900x500 it sits
            // at x = 900 - 190 = 710 and y = 500 - 60 - 25 = 415, so its bottom at 475 stays above
            // the progress bar at y = 485.
            btnEnterGame = new Button
            {
                Name = "btnEnterGame",
                Text = "VÀO GAME",
                Width = 180,
                Height = 60,
                Location = new Point(this.ClientSize.Width - 190, this.ClientSize.Height - marginBottom - 25),
                BackColor = Color.Gray,
                FlatStyle = FlatStyle.Flat,
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 14f, FontStyle.Bold),
                Anchor = AnchorStyles.Bottom | AnchorStyles.Right,
                Enabled = false
            };

            btnEnterGame.FlatAppearance.BorderSize = 0;
            btnEnterGame.Click += BtnEnterGame_Click;
            this.Controls.Add(btnEnterGame);
            // The right info panel spans y 10 to 430 and overlaps the button's top rows, so
            // BringToFront keeps the button above it.
            btnEnterGame.BringToFront();
        }

        /// <summary>
        /// Runs for the life of the form. Each pass fetches the host through Program.GetIpVPS, a
        /// synchronous web request on the calling thread, then probes port 8484 with a 1.5 s limit
        /// and waits 5 s. One cycle therefore takes about 5 to 6.5 s plus the lookup time.
        /// </summary>
        private async void StartServerCheck()
        {
            while (true)
            {
                var ok = await CheckServerAsync(Program.GetIpVPS(), 8484);
                UpdateServerStatus(ok);
                await Task.Delay(5000);
            }
        }

        /// <summary>
        /// The labels are changed directly, so this relies on StartServerCheck resuming on the
        /// form's UI synchronization context. The play button update marshals itself separately.
        /// </summary>
        private void UpdateServerStatus(bool online)
        {
            if (online)
            {
                lblServerStatus.Text = "Máy chủ: Online";
                lblServerStatus.ForeColor = Color.Lime;
                isServerOnline = true;
            }
            else
            {
                lblServerStatus.Text = "Máy chủ: Offline";
                lblServerStatus.ForeColor = Color.Red;
                isServerOnline = false;
            }

            UpdatePlayButtonState();
        }

        /// <summary>
        /// Races the connect against a 1500 ms delay and reports true only if the connect finished
        /// first and the socket is connected. A refused connection also finishes first but leaves
        /// Connected false. On timeout the using block disposes the client while the connect is
        /// still pending.
        /// </summary>
        private async Task<bool> CheckServerAsync(string host, int port)
        {
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    var connectTask = client.ConnectAsync(host, port);
                    var timeoutTask = Task.Delay(1500);
                    var completed = await Task.WhenAny(connectTask, timeoutTask);

                    return completed == connectTask && client.Connected;
                }
            }
            catch { return false; }
        }

        /// <summary>
        /// Program.LaunchMaple catches its own failures and shows a message box. Application.Exit
        /// follows it in the same try block, so the launcher closes once the launch call returns.
        /// </summary>
        private void BtnEnterGame_Click(object sender, EventArgs e)
        {
            lblStatus.Text = "Đang vào game...";
            try
            {
                Program.LaunchMaple();
                Application.Exit();
            }
            catch
            {
                lblStatus.Text = "Không tìm thấy file MapleStory.exe!";
            }
        }

        /// <summary>
        /// The updater gets the progress bar and status label to report on directly. Its boolean
        /// result becomes isUpdated, and since this runs once per Load, a false result keeps the
        /// play button disabled for the rest of the session.
        /// </summary>
        private async Task CheckForUpdates()
        {
            isUpdated = await updater.CheckAndUpdateAsync(progressBar, lblStatus, null, null);
            UpdatePlayButtonState();
        }

        private async Task LoadNoticesAsync()
        {
            string url = "http://launcher-host.example/launcher/notice.txt";
            try
            {
                using (var client = new HttpClient())
                {
                    client.Timeout = TimeSpan.FromSeconds(5);
                    string notices = await client.GetStringAsync(url);

                    // Invoke runs the rebuild on the label's UI thread and waits for it.
                    // Links.Clear removes the label's existing links, so only the URL ranges added
                    // below are clickable.
                    lblLeftInfo.Invoke(new Action(() =>
                    {
                        lblLeftInfo.Text = "";
                        lblLeftInfo.Links.Clear();

                        // Splitting on both separators handles either line ending; \r\n is listed
                        // first, so it is consumed as one separator rather than leaving a stray
                        // \r.
                        string[] lines = notices.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);

                        // currentIndex is the offset where the current line starts in the rebuilt
                        // Text, which is what LinkLabel ranges are measured against. Example with
                        // a \r\n newline: lines "Hi" and "see " followed by a 12-character URL
                        // place the second line at 2 + 2 = 4, so its match at index 4 becomes a
                        // link from 8 with length 12.
                        int currentIndex = 0;
                        foreach (string line in lines)
                        {
                            // Thêm dòng gốc vào lblLeftInfo
                            lblLeftInfo.Text += line + Environment.NewLine;

                            // Tìm các đoạn URL trong dòng
                            MatchCollection matches = Regex.Matches(line, @"https?://[^\s]+");
                            // The match stops only at whitespace, so punctuation written right
                            // after a URL becomes part of both the link range and its LinkData.
                            foreach (Match match in matches)
                            {
                                int linkIndex = currentIndex + match.Index;
                                lblLeftInfo.Links.Add(linkIndex, match.Length, match.Value);
                            }

                            // The offset must advance by exactly what the Text += above appended,
                            // line plus newline, or every later link range shifts.
                            currentIndex += line.Length + Environment.NewLine.Length;
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                // Any failure, including the 5 s timeout, replaces the notices with the exception
                // message.
                lblLeftInfo.Invoke(new Action(() =>
                {
                    lblLeftInfo.Text = "Không thể tải thông báo.\nLỗi: " + ex.Message;
                }));
            }
        }


        private async Task LoadGuideAsync()
        {
            string url = "http://launcher-host.example/launcher/guide.txt";

            try
            {
                using (var client = new HttpClient())
                {
                    client.Timeout = TimeSpan.FromSeconds(5);
                    byte[] data = await client.GetByteArrayAsync(url);
                    // The body is decoded as UTF-8 whatever charset the server declares, unlike
                    // the notices, which rely on GetStringAsync's decoding.
                    string guideText = Encoding.UTF8.GetString(data);

                    lblRightInfo.Invoke(new Action(() =>
                    {
                        lblRightInfo.Text = "";
                        lblRightInfo.Links.Clear();

                        string[] lines = guideText.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
                        int currentIndex = 0;

                        foreach (string line in lines)
                        {
                            if (string.IsNullOrWhiteSpace(line))
                            {
                                // Dòng trống không được thêm vào nên không tính index
                                continue;
                            }

                            // Thêm dòng gốc vào lblRightInfo
                            lblRightInfo.Text += line + Environment.NewLine;

                            // Tìm các đoạn URL trong dòng
                            MatchCollection matches = Regex.Matches(line, @"https?://[^\s]+");
                            foreach (Match match in matches)
                            {
                                int linkIndex = currentIndex + match.Index;
                                lblRightInfo.Links.Add(linkIndex, match.Length, match.Value);
                            }

                            currentIndex += line.Length + Environment.NewLine.Length;
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                lblRightInfo.Invoke(new Action(() =>
                {
                    lblRightInfo.Text = "Không thể tải hướng dẫn.\nLỗi: " + ex.Message;
                }));
            }

        }

        /// <summary>
        /// LinkData holds the matched URL text. With UseShellExecute the shell opens it with its
        /// default handler, and any start failure shows the URL in a message box.
        /// </summary>
        private void LblLeftInfo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (e.Link.LinkData != null)
            {
                string url = e.Link.LinkData.ToString();
                try
                {
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = url,
                        UseShellExecute = true
                    });
                }
                catch
                {
                    MessageBox.Show("Không thể mở link: " + url);
                }
            }
        }

        /// <summary>
        /// Behaves the same as LblLeftInfo_LinkClicked, for links in the guide label.
        /// </summary>
        private void LblRightInfo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (e.Link.LinkData != null)
            {
                string url = e.Link.LinkData.ToString();
                try
                {
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = url,
                        UseShellExecute = true
                    });
                }
                catch
                {
                    MessageBox.Show("Không thể mở link: " + url);
                }
            }
        }

        // Kiểm tra version.txt và tự update launcher nếu cần
        private async Task CheckLauncherVersion()
        {
            // The remote file is read as two lines: an integer version, then the download URL. A
            // non-numeric first line or a missing second line throws inside the try, so the error
            // box appears and no update is offered.
            string versionUrl = "http://launcher-host.example/launcher/version_launcher.txt";
            // This path is relative and resolved against the current directory. A missing or
            // non-numeric file counts as version 0, so any server version above 0 offers the
            // update.
            string localVersionFile = "version.txt";

            try
            {
                using (var client = new HttpClient())
                {
                    client.Timeout = TimeSpan.FromSeconds(5);
                    string content = await client.GetStringAsync(versionUrl);
                    // Only \n splits the lines; the Trim calls below remove a leftover \r from
                    // Windows line endings.
                    var split = content.Split('\n');

                    int serverVersion = int.Parse(split[0].Trim());
                    string updateUrl = split[1].Trim();

                    int localVersion = 0;
                    if (File.Exists(localVersionFile))
                    {
                        var txt = File.ReadAllText(localVersionFile).Trim();
                        if (int.TryParse(txt, out int v)) localVersion = v;
                    }

                    // Example: server "5" against local "3" shows the prompt, while an equal or
                    // lower server version does nothing.
                    if (serverVersion > localVersion)
                    {
                        if (MessageBox.Show("Launcher có phiên bản mới!\nBạn có muốn cập nhật không?",
                            "Cập nhật Launcher",
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Information) == DialogResult.Yes)
                        {
                            await UpdateLauncher(updateUrl, serverVersion, localVersionFile);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Không thể kiểm tra phiên bản Launcher.\n" + ex.Message);
            }
        }

        internal class NativeMethods
        {
            [DllImport("user32.dll")]
            internal static extern bool ReleaseCapture();

            [DllImport("user32.dll")]
            internal static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
        }

        // Update launcher
        private async Task UpdateLauncher(string url, int newVersion, string versionFile)
        {
            // Both names are relative to the current directory and must match the names
            // StartUpdate uses.
            string tempFile = "Launcher_new.exe";
            string updaterFile = "Updater.exe";

            // The steps run in order: download, require Updater.exe, record the new version, then
            // hand off. The version file is written only after the download succeeded and
            // Updater.exe was found, and before StartUpdate ends this process.
            try
            {
                // Download tệp mới
                using (var client = new HttpClient())
                {
                    // 15 s covers the whole executable download, longer than the 5 s used for the
                    // text files.
                    client.Timeout = TimeSpan.FromSeconds(15);
                    byte[] data = await client.GetByteArrayAsync(url);
                    // Overwrites any Launcher_new.exe left from an earlier run.
                    File.WriteAllBytes(tempFile, data);
                }

                // Đảm bảo Updater.exe tồn tại
                if (!File.Exists(updaterFile))
                    throw new Exception("Không tìm thấy " + updaterFile);

                // Ghi phiên bản mới
                File.WriteAllText(versionFile, newVersion.ToString());

                // Chạy Updater
                StartUpdate();
            }
            catch (Exception ex)
            {
                // When present, the inner exception's full text, stack trace included, is appended
                // to the message.
                string detail = "Cập nhật thất bại!\n" + ex.Message + "\n\n" +
                                (ex.InnerException != null ? ex.InnerException.ToString() : "");

                MessageBox.Show(detail, "Lỗi cập nhật 1");

                // The same detail is written to launcher_update_error.txt in the current
                // directory, replacing any earlier log.
                File.WriteAllText("launcher_update_error.txt", detail);
            }
        }

        /// <summary>
        /// Passes the new file name and the running executable's full path as two quoted arguments,
        /// so paths with spaces stay whole. It then kills this process at once, which skips form
        /// closing and every other shutdown handler.
        /// </summary>
        private void StartUpdate()
        {
            string updaterFile = "Updater.exe";
            string currentExe = Process.GetCurrentProcess().MainModule.FileName;
            string newExe = "Launcher_new.exe"; // file update

            if (!File.Exists(updaterFile))
            {
                MessageBox.Show("Không tìm thấy LauncherUpdater.exe!");
                return;
            }

            // Run updater, truyền path file mới và file hiện tại
            Process.Start(updaterFile, $"\"{newExe}\" \"{currentExe}\"");

            // Đóng launcher hiện tại
            Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// Its 282x253 ClientSize is replaced when InitUI sets Size. It subscribes MainForm_Load,
        /// which only writes to the console.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // MainForm
            this.ClientSize = new System.Drawing.Size(282, 253);
            this.Name = "MainForm";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.ResumeLayout(false);
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            Console.WriteLine("MainForm loaded!");
        }
    }

    /// <summary>
    /// The base MainForm constructor runs before this one, so by then the process has either exited
    /// for elevation or InitUI has already added the controls.
    /// </summary>
    public class PreviewForm : MainForm
    {
        public PreviewForm()
        {
            InitUIForPreview();
        }

        private void InitUIForPreview()
        {
            // Triggers the internal UI setup from MainForm, unless MainForm's constructor already ran it
            var method = typeof(MainForm).GetMethod("InitUI", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // InitUI is private to MainForm, hence the reflection. Without the Count check a
            // second call would add a duplicate set of controls and another Load handler.
            if (Controls.Count == 0) method?.Invoke(this, null);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // PreviewForm
            this.ClientSize = new System.Drawing.Size(782, 652);
            this.Name = "PreviewForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
