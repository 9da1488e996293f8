using System;
using System.Linq;
using System.Threading.Tasks;
using Oblatix.CyveTor.Shared.Logging;
using Microsoft.Identity.Client;

namespace ClientPlugins.Timelines.ExchangeCalendar
{
    // This sample uses the Microsoft Authentication Library for .NET (MSAL.NET)
    // https://github.com/AzureAD/microsoft-authentication-library-for-dotnet 

    /// <summary>
    /// Handles obtaining Office365 user credentials
    /// </summary>
    public class Office365Authentication
    {
        private const string serializedTokenCacheFormat = "MsalV3";

        private readonly Office365Credentials globalCredentials;

        private byte[] serializedTokenCache;

        public Office365Authentication(Office365Credentials globalCredentials)
        {
            this.globalCredentials = globalCredentials;
        }

        /// <summary>
        /// Acquires new Microsoft Graph credentials 
        /// </summary>
        public async Task AuthenticateAsync()
        {
            var publicClientApp = PublicClientApplicationBuilder.Create(AuthenticationConstants.ClientId)
                .WithRedirectUri(AuthenticationConstants.ReplyUri)
                .Build();
            publicClientApp.UserTokenCache.SetAfterAccess(AfterAccessNotification);

            // We are getting only the calendar data access rights
            var result = await publicClientApp.AcquireTokenInteractive(new[] { "Calendars.Read" }).ExecuteAsync();

            globalCredentials.SetGlobalCredentials(result, serializedTokenCache, serializedTokenCacheFormat);
        }

        public async Task RefreshTokenSilentlyAsync()
        {
            serializedTokenCache = globalCredentials.SerializedTokenCache;

            if (serializedTokenCache == null)
            {
                // No previous token saved, starting from scratch
                await AuthenticateAsync().ConfigureAwait(false);
                return;
            }

            // Create a new PublicClientApp instance using the configuration from MSAL.NET
            var publicClientApp = PublicClientApplicationBuilder.Create(AuthenticationConstants.ClientId)
                .WithRedirectUri(AuthenticationConstants.ReplyUri)
                .Build();

            // Restore the cache by adding the delegate BeforeAccess which reads the MSAL.net cache
            publicClientApp.UserTokenCache.SetBeforeAccess(BeforeAccessNotification);

            var accounts = (await publicClientApp.GetAccountsAsync().ConfigureAwait(false));

            // Construct the Afteraccess delegate to write the cache
            publicClientApp.UserTokenCache.SetAfterAccess(AfterAccessNotification);

            AuthenticationResult result;
            try
            {
                var accessScopes = new[] { "Calendars.Read" };
                result = await publicClientApp.AcquireTokenSilent(accessScopes, accounts.FirstOrDefault())
                    .ExecuteAsync();
                globalCredentials.SetGlobalCredentials(result, serializedTokenCache, serializedTokenCacheFormat);
                publicClientApp = null;
            }
            catch (Exception e)
            {
                if (e is MsalUiRequiredException)
                {
                    await AuthenticateAsync().ConfigureAwait(false); // Most probably the token we are using is revoked, ask a new one
                }
                else
                {
                    ApplicationLog.WriteError(e);
                }
            }
        }

        #region Token cache helpers
        void BeforeAccessNotification(TokenCacheNotificationArgs args)
        {
            if (serializedTokenCache != null)
            {
                try
                {
                    args.TokenCache.DeserializeMsalV3(serializedTokenCache);
                }
                catch (Exception e1)
                {
                    ApplicationLog.WriteError(e1);
                    try
                    {
                        args.TokenCache.DeserializeAdalV3(serializedTokenCache);
                    }
                    catch (Exception e2)
                    {
                        ApplicationLog.WriteError(e2);
                    }
                }
            }
        }

        void AfterAccessNotification(TokenCacheNotificationArgs args)
        {
            // if the access operation resulted in a cache update
            if (args.HasStateChanged)
            {
                // reflect changes in the persistent store
                serializedTokenCache = args.TokenCache.SerializeMsalV3();
            }
        }
        #endregion
    }
}
