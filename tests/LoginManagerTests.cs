/*
 * Calls SendCheckLogin against the host run by the shared StandIns fixture and checks what
 * SessionStorage holds afterwards. All tests share one stored token, so each one sets or deletes
 * it first.
 */
using System.Threading.Tasks;
using Xunit;

namespace Launcher176.Tests
{
    [Collection("stand-ins")]
    public class LoginManagerTests
    {
        private readonly StandIns standIns;

        public LoginManagerTests(StandIns standIns)
        {
            this.standIns = standIns;
        }

        [Fact]
        public async Task FirstCheckStoresTheIssuedTokenAndTheNextKeepsIt()
        {
            SessionStorage.DeleteToken();

            // With no stored token, an empty token is posted and the host is expected to issue
            // one.
            Assert.True(await new LoginManager().SendCheckLogin());
            string token = SessionStorage.LoadToken();
            Assert.False(string.IsNullOrEmpty(token));

            // The second call sends the issued token back, and the host answers with that same
            // token.
            Assert.True(await new LoginManager().SendCheckLogin());
            Assert.Equal(token, SessionStorage.LoadToken());
        }

        [Fact]
        public async Task TokenTheHostNeverIssuedIsRefusedAndDeleted()
        {
            SessionStorage.SaveToken("never-issued");

            // A non-success status deletes the token, so LoadToken then returns null.
            Assert.False(await new LoginManager().SendCheckLogin());
            Assert.Null(SessionStorage.LoadToken());
        }

        [Fact]
        public async Task UnreachableHostFailsAndKeepsTheToken()
        {
            SessionStorage.SaveToken("kept");
            // With the host stopped, the post throws and the catch path keeps the token. The
            // finally block restarts the host for later tests.
            standIns.StopHost();
            try
            {
                Assert.False(await new LoginManager().SendCheckLogin());
            }
            finally
            {
                standIns.StartHost();
            }
            Assert.Equal("kept", SessionStorage.LoadToken());
            // Removes "kept" so later tests do not start with it.
            SessionStorage.DeleteToken();
        }
    }
}
