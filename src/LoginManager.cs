/*
 * Checks the saved session token against the launcher host and keeps SessionStorage in step with
 * the answer. The token is posted as a form field. On a success status, the response body replaces
 * the stored token. On any other status, the stored token is deleted. Any exception, such as a
 * timeout or an unreachable host, returns false and leaves the stored token as it was.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Launcher176
{
    public class LoginManager
    {
        private const string CheckLoginUrl = "http://launcher-host.example/launcher/checklogin";

        // Gửi token phiên đã lưu (session.dat) lên host, lưu lại token host trả về
        public async Task<bool> SendCheckLogin()
        {
            try
            {
                using (var client = new HttpClient())
                {
                    client.Timeout = TimeSpan.FromSeconds(5);
                    // A missing token becomes an empty string, so a first run still posts a
                    // "token" field. The host can then issue a fresh one.
                    var form = new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        { "token", SessionStorage.LoadToken() ?? "" }
                    });

                    using (HttpResponseMessage response = await client.PostAsync(CheckLoginUrl, form))
                    {
                        if (!response.IsSuccessStatusCode)
                        {
                            // Phiên đã hết hiệu lực
                            SessionStorage.DeleteToken();
                            return false;
                        }

                        // The whole response body is stored as the token, without trimming. A host
                        // that answers with the same token leaves the stored value unchanged.
                        SessionStorage.SaveToken(await response.Content.ReadAsStringAsync());
                        return true;
                    }
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
