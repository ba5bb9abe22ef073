/*
 * Contract for shared session state: the current store, its last update time, cart count and
 * refresh flags.
 */
using System;
using QuavoRo.DTO;

namespace QuavoRo.Services
{
    public interface ISessionService
    {
        bool IsUpdating { get; set; }

        DateTime LastStoreUpdate { get; set; }

        StoreDTO Store { get; set; }

        string LastCartItemCount { get; set; }

        bool RefreshHomePageWidgets { get; set; }

    }
}
