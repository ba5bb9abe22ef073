/*
 * Declares read-write session properties: the store and its last update time, an updating flag,
 * cart count, widget refresh flag, language code and product width.
 */
using QuavoRo.DTO;
using System;

namespace QuavoRo.Services
{
    public interface ISessionService
    {
        bool IsUpdating { get; set; }
        DateTime LastStoreUpdate { get; set; }
        StoreDTO Store { get; set; }
        string LastCartItemCount { get; set; }
        bool RefreshHomePageWidgets { get; set; }
        string LanguageISOCode { get; set; }
        double HorizontalProductWidth { get; set; }
    }
}
