/*
 * Drives MainForm through its private fields and methods by reflection. StandIns.Until pumps the
 * message loop so the form's awaited work can finish on this thread. OpenReady waits until the
 * form reports it is ready and the guide has loaded. From there, tests stop the host or game
 * server, block a client file, or click links and buttons, then check label texts, colors and
 * button state.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace Launcher176.Tests
{
    [Collection("stand-ins")]
    public class MainFormTests
    {
        private readonly StandIns standIns;

        public MainFormTests(StandIns standIns)
        {
            this.standIns = standIns;
        }

        private static T Get<T>(MainForm form, string field)
        {
            // Fields are looked up by name at run time. If a MainForm field is renamed, GetField
            // returns null and the test fails with a NullReferenceException instead of a compile
            // error.
            return (T)typeof(MainForm).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        private static void Call(MainForm form, string method)
        {
            // The private method must take no parameters and return a Task. A faulted task also
            // counts as completed, so the assertions that follow check the form's state, not the
            // task's result.
            var task = (Task)typeof(MainForm).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
            StandIns.Until(() => task.IsCompleted);
        }

        // Mở launcher như Program.Main và đợi đến khi sẵn sàng vào game
        private static MainForm OpenReady()
        {
            var form = new MainForm();
            form.Show();
            // Both conditions are needed: the status can already read ready while the guide label
            // still shows its loading text.
            StandIns.Until(() => Get<Label>(form, "lblStatus").Text == "Sẵn sàng vào game!"
                && !Get<LinkLabel>(form, "lblRightInfo").Text.StartsWith("Đang tải"));
            return form;
        }

        private static void AssertLinksAtUrls(LinkLabel label, int count)
        {
            // Each link must carry an http URL as LinkData and span exactly that URL in the text.
            // For a link at Start 5 with Length 20, Text.Substring(5, 20) must equal LinkData.
            Assert.Equal(count, label.Links.Count);
            foreach (LinkLabel.Link link in label.Links)
            {
                string url = (string)link.LinkData;
                Assert.StartsWith("http", url);
                Assert.Equal(url, label.Text.Substring(link.Start, link.Length));
            }
        }

        [Fact]
        public void OpensWithArtNoticesAndGuideLinkedAtTheirUrls()
        {
            using (MainForm form = OpenReady())
            {
                Assert.NotNull(form.Icon);
                Assert.NotNull(form.BackgroundImage);
                Assert.Equal(FormBorderStyle.None, form.FormBorderStyle);

                LinkLabel notices = Get<LinkLabel>(form, "lblLeftInfo");
                // The notice text must begin with the first line of the host's notice.txt.
                Assert.StartsWith(File.ReadAllLines(standIns.HostFile("notice.txt"))[0], notices.Text);
                AssertLinksAtUrls(notices, 3);

                LinkLabel guide = Get<LinkLabel>(form, "lblRightInfo");
                // A double newline would mean an empty line was left in the guide text.
                Assert.DoesNotContain(Environment.NewLine + Environment.NewLine, guide.Text);
                AssertLinksAtUrls(guide, 2);
            }
        }

        // Bấm link như người dùng; Mono không mở được link bằng shell nên hộp thoại lỗi hiện ra:
        // đọc nội dung của nó rồi đóng lại
        private static string ClickLink(LinkLabel label, int index)
        {
            string shown = null;
            // A Windows Forms timer ticks on this thread even while the modal message box runs its
            // own loop. That lets the handler find the box by Mono's type name, read its private
            // msgbox_text and close it, so Invoke can return. If no box ever appears, the result
            // stays null.
            using (var timer = new Timer { Interval = 200 })
            {
                timer.Tick += (s, e) =>
                {
                    Form box = null;
                    foreach (Form open in Application.OpenForms)
                        if (open.GetType().Name == "MessageBoxForm") box = open;
                    if (box == null) return;
                    shown = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                    box.Close();
                };
                timer.Start();
                // Calling OnLinkClicked raises LinkClicked just as a real click would.
                typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(label, new object[] { new LinkLabelLinkClickedEventArgs(label.Links[index]) });
            }
            return shown;
        }

        [Fact]
        public void ClickedLinkIsOpenedWithItsUrl()
        {
            using (MainForm form = OpenReady())
            {
                foreach (string field in new[] { "lblLeftInfo", "lblRightInfo" })
                {
                    LinkLabel label = Get<LinkLabel>(form, field);
                    // Link 1 of each label must reach the error box with its own LinkData in the
                    // message.
                    Assert.Equal("Không thể mở link: " + label.Links[1].LinkData, ClickLink(label, 1));
                }
            }
        }

        [Fact]
        public void NoticesAndGuideShowErrorWhenHostIsUnreachable()
        {
            using (MainForm form = OpenReady())
            {
                standIns.StopHost();
                try
                {
                    // The loaders are called directly after OpenReady, so the error texts come
                    // from these calls and not from the first load.
                    Call(form, "LoadNoticesAsync");
                    Call(form, "LoadGuideAsync");
                }
                finally
                {
                    standIns.StartHost();
                }
                Assert.StartsWith("Không thể tải thông báo.", Get<LinkLabel>(form, "lblLeftInfo").Text);
                Assert.StartsWith("Không thể tải hướng dẫn.", Get<LinkLabel>(form, "lblRightInfo").Text);
            }
        }

        [Fact]
        public void ServerGoesOfflineWithoutGameServerAndPlayButtonTurnsGrey()
        {
            using (MainForm form = OpenReady())
            {
                Label server = Get<Label>(form, "lblServerStatus");
                Button play = Get<Button>(form, "btnEnterGame");
                // Online state: lime status text, with the play button enabled and green (0, 160,
                // 0).
                Assert.Equal(Color.Lime, server.ForeColor);
                Assert.True(play.Enabled);
                Assert.Equal(Color.FromArgb(0, 160, 0), play.BackColor);

                standIns.StopGameServer();
                try
                {
                    // Nothing is called here. The form must notice the missing game server by
                    // itself within Until's default 20 seconds.
                    StandIns.Until(() => server.Text == "Máy chủ: Offline");
                }
                finally
                {
                    standIns.StartGameServer();
                }
                Assert.Equal(Color.Red, server.ForeColor);
                Assert.False(play.Enabled);
                Assert.Equal(Color.Gray, play.BackColor);
                Assert.Equal("Máy chủ đang offline, vui lòng quay lại sau.", Get<Label>(form, "lblStatus").Text);
            }
        }

        [Fact]
        public void PlayButtonStaysGreyWhenClientCannotBeUpdated()
        {
            string blocked = Path.Combine(Application.StartupPath, "Skin.dat");
            using (MainForm form = OpenReady())
            {
                // Một thư mục trùng tên file client: không ghi được file
                File.Delete(blocked);
                // The file is deleted first because a directory cannot be created over an existing
                // file. A directory in its place then makes writing Skin.dat fail during the
                // update.
                Directory.CreateDirectory(blocked);
                try
                {
                    Call(form, "CheckForUpdates");
                }
                finally
                {
                    Directory.Delete(blocked);
                }
                Assert.False(Get<Button>(form, "btnEnterGame").Enabled);
                // After a failed update, the status keeps the updating message and the button
                // stays disabled.
                Assert.Equal("Đang cập nhật client, vui lòng đợi...", Get<Label>(form, "lblStatus").Text);
            }
        }

        [Fact]
        public void PreviewFormLaysOutTheUiOnce()
        {
            using (var form = new PreviewForm())
            {
                // Find is not recursive, so Single checks that exactly one top-level btnEnterGame
                // was added.
                Assert.Single(form.Controls.Find("btnEnterGame", false));
            }
        }

        [Fact]
        public void RedXClosesTheLauncher()
        {
            // No using block here: the X button closes the form, and closing a form opened with
            // Show disposes it, which Until waits for.
            MainForm form = OpenReady();
            foreach (Control control in form.Controls)
                if (control is Button && control.Text == "X") ((Button)control).PerformClick();
            StandIns.Until(() => form.IsDisposed);
        }
    }
}
