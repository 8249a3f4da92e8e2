/*
 * Keeps the user's session in memory and persists it to secure storage under one fixed key.
 * GetCurrentSession loads the session on first use and substitutes an empty, anonymous session
 * when nothing is stored, so it never returns null. StartSession fills a missing expiry from the
 * JWT before saving. Expiry checks treat anonymous sessions as expired and treat sessions with no
 * known expiry as still valid.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Threading.Tasks;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Models;

namespace Core.FE.XAM.Managers
{
    public sealed class SessionManager : ISessionManager
    {
        private const string SessionKey = "UserSession";

        private readonly IStorageManager _storageManager;
        /// <summary>
        /// Null until the first read or StartSession; EndSession replaces it with a fresh empty
        /// session rather than null.
        /// </summary>
        private UserSession _current;

        public SessionManager(IStorageManager storageManager)
        {
            _storageManager = storageManager;
        }

        public async Task<UserSession> GetCurrentSession()
        {
            if (_current == null)
            {
                _current = await _storageManager.GetItemAsync<UserSession>(SessionKey, true) ?? new UserSession();
            }

            return _current;
        }

        public async Task StartSession(UserSession session)
        {
            // A caller-supplied ExpiresAt is kept, and only a null one is read from the token. A
            // null session throws here, before anything is cached or saved.
            session.ExpiresAt ??= ReadExpiry(session.Token);
            _current = session;
            await _storageManager.SetItemAsync(SessionKey, session, true);
        }

        public void EndSession()
        {
            _current = new UserSession();
            // The delete task is not awaited, so the in-memory reset is in place before storage
            // has finished removing the entry.
            _storageManager.DeleteItemAsync(SessionKey);
        }

        public async Task<bool> IsSessionExpired()
        {
            UserSession session = await GetCurrentSession();
            if (session.IsAnonymous)
            {
                return true;
            }

            DateTime? expiresAt = session.ExpiresAt ?? ReadExpiry(session.Token);
            // The comparison is <=, so a token whose expiry is exactly the current UTC instant
            // already counts as expired.
            return expiresAt.HasValue && expiresAt.Value <= DateTime.UtcNow;
        }

        public async Task<bool> IsAnonymousSession() => (await GetCurrentSession()).IsAnonymous;

        private static DateTime? ReadExpiry(string token)
        {
            var handler = new JwtSecurityTokenHandler();
            if (string.IsNullOrWhiteSpace(token) || !handler.CanReadToken(token))
            {
                return null;
            }

            DateTime validTo = handler.ReadJwtToken(token).ValidTo;
            // The JWT handler reports DateTime.MinValue for ValidTo when the token has no exp
            // claim; that value is mapped to null, meaning no known expiry.
            return validTo == DateTime.MinValue ? null : validTo;
        }
    }
}
