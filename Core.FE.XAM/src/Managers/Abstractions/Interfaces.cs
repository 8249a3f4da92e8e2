/*
 * Service contracts for culture, sessions, storage, app culture, application info, push
 * registration and file handling.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Models;

namespace Core.FE.XAM.Managers.Abstractions.Interfaces
{
    public interface ICultureManager
    {
        /// <summary>
        /// In CultureManager, setting a different culture applies it, saves it and raises
        /// CultureChanged.
        /// </summary>
        CultureInfo CurrentCulture { get; set; }

        IEnumerable<CultureInfo> SupportedCultures { get; }

        IEnumerable<Language> SupportedLanguages { get; }

        Language CurrentLanguage { get; }

        /// <summary>
        /// CultureManager falls back to the current region when no value has been set, and may
        /// return null.
        /// </summary>
        string CurrentCountryIso2 { get; set; }

        event EventHandler CultureChanged;
    }

    public interface ISessionManager
    {
        Task<UserSession> GetCurrentSession();

        Task StartSession(UserSession session);

        void EndSession();

        Task<bool> IsSessionExpired();

        Task<bool> IsAnonymousSession();
    }

    public interface IStorageManager
    {
        Task<T> GetItemAsync<T>(string key, bool secure = false);

        Task SetItemAsync<T>(string key, T value, bool secure = false);

        Task DeleteItemAsync(string key);
    }

    public interface IAppCulture
    {
        void SetAppCulture(CultureInfo culture, bool changeFlowDirection = true);
    }

    public interface IApplicationManager
    {
        string TenantId { get; }

        string Version { get; }

        string Name { get; }
    }

    public interface IPushNotificationManager
    {
        Task RegisterForPush();

        Task UnregisterForPush();
    }

    public interface IFileManager
    {
        Task Save(string url, FileType type);
    }

    public interface IFileManager2
    {
        void ClearApplicationDataAndCache();
    }
}
