// Stand-in for Google's sign-in page: instead of the user's consent in a browser, it stores a token for a user (the
// timeline's key) in the data store the client library reads, as the library does after a sign-in. The token does
// not expire, so the client never asks Google to refresh it.
using System;
using System.Threading.Tasks;
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Util.Store;

namespace GoogleCalendarApi
{
    public static class SignIn
    {
        public static Task StoreTokenAsync(string dataStoreFolder, string user)
        {
            var token = new TokenResponse
            {
                AccessToken = Guid.NewGuid().ToString("N"),
                RefreshToken = Guid.NewGuid().ToString("N"),
                TokenType = "Bearer",
                ExpiresInSeconds = (long)TimeSpan.FromDays(3650).TotalSeconds,
                IssuedUtc = DateTime.UtcNow
            };
            return new FileDataStore(dataStoreFolder, true).StoreAsync(user, token);
        }
    }
}
