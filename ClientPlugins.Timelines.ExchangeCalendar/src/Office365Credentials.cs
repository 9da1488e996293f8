/*
 * Holds one set of Office 365 credentials (expiry, access token, account email, serialized token
 * cache and its format name) that are filled either from an MSAL authentication result or from
 * values saved in timeline options. SetGlobalCredentials overwrites all five values, while the
 * timeline path leaves Email as it was.
 */
using System;
using System.Linq;
using Microsoft.Identity.Client;

namespace ClientPlugins.Timelines.ExchangeCalendar
{
    /// <summary>
    /// Handles the plugin global credentials as well as storing and retrieving previously filled credentials from timeline options
    /// </summary>
    public class Office365Credentials
    {
        internal DateTimeOffset ValidUntil { get; private set; }
        internal string AccessToken { get; private set; }
        internal string Email { get; private set; }
        internal byte[] SerializedTokenCache { get; private set; }
        internal string SerializedTokenCacheFormat { get; private set; }

        public Office365Credentials(DateTimeOffset validUntilUtc, string accessToken, string email, byte[] serializedTokenCache)
        {
            ValidUntil = validUntilUtc;
            AccessToken = accessToken;
            Email = email;
            SerializedTokenCache = serializedTokenCache;
        }

        public Office365Credentials()
        {
        }

        public void SetGlobalCredentials(AuthenticationResult authResult, byte[] serializedTokenCache, string serializedTokenCacheFormat)
        {
            // ExpiresOn is converted to UTC so ValidUntil holds a UTC time regardless of the
            // offset MSAL reports.
            ValidUntil = authResult.ExpiresOn.ToUniversalTime();
            AccessToken = authResult.AccessToken;
            Email = authResult.Account.Username;
            SerializedTokenCache = serializedTokenCache;
            SerializedTokenCacheFormat = serializedTokenCacheFormat;
        }

        public void SetGlobalCredentialsFromTimelineOptions(ExchangeCalendarTimeline timeline)
        {
            try
            {
                // A stored date string that is not parseable becomes MinValue, the earliest
                // possible time, instead of failing the restore.
                ValidUntil = DateTimeOffset.Parse(timeline.ValidUntilUtc);
            }
            catch (FormatException)
            {
                ValidUntil = DateTimeOffset.MinValue;
            }
            AccessToken = timeline.AccessToken;
            // The stored cache is copied element by element into a new byte array, with each
            // element cast to a byte.
            SerializedTokenCache = timeline.SerializedTokenCache.Select(x => (byte)x).ToArray();
            SerializedTokenCacheFormat = timeline.SerializedTokenCacheFormat;
        }
    }
}
