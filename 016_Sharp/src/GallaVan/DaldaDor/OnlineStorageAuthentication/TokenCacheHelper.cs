using System.IO;
using System.Security.Cryptography;
using Microsoft.Identity.Client;

namespace GallaVan.DaldaDor.OnlineStorageAuthentication
{
    /// <summary>
    /// Keeps the Microsoft sign-in token cache in a file protected for the current user, so that a
    /// later start signs in silently.
    /// </summary>
    public static class TokenCacheHelper
    {
        public static readonly string CacheFilePath = Path.Combine(Sharp.CustomDialog.GallaVanUtility.Utility.GetLocalApplicationDataFolder(), "GallaVan", "msalcache.bin");

        private static readonly object FileLock = new object();

        /// <summary>
        /// The cache being persisted; set to null on sign-out, after which nothing is written.
        /// </summary>
        public static ITokenCache usertokenCache = null;

        public static ITokenCache GetUserCache(ITokenCache tokenCache)
        {
            usertokenCache = tokenCache;
            tokenCache.SetBeforeAccess(BeforeAccessNotification);
            tokenCache.SetAfterAccess(AfterAccessNotification);
            return tokenCache;
        }

        private static void BeforeAccessNotification(TokenCacheNotificationArgs args)
        {
            lock (FileLock)
            {
                if (usertokenCache != null && File.Exists(CacheFilePath))
                    args.TokenCache.DeserializeMsalV3(ProtectedData.Unprotect(File.ReadAllBytes(CacheFilePath), null, DataProtectionScope.CurrentUser));
            }
        }

        private static void AfterAccessNotification(TokenCacheNotificationArgs args)
        {
            if (!args.HasStateChanged)
                return;
            lock (FileLock)
            {
                if (usertokenCache == null)
                {
                    File.Delete(CacheFilePath);
                    return;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(CacheFilePath));
                File.WriteAllBytes(CacheFilePath, ProtectedData.Protect(args.TokenCache.SerializeMsalV3(), null, DataProtectionScope.CurrentUser));
            }
        }
    }
}
