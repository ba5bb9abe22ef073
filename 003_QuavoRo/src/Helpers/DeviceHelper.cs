using System;
using Android.Content;

namespace QuavoRo.Helpers
{
    public static class DeviceHelper
    {
        private const string PreferencesName = "Device";
        private const string UniqueIdKey = "UniqueId";

        /// <summary>
        /// An id made for this installation on first use and kept in the app's preferences, so
        /// the server sees the same device on every launch.
        /// </summary>
        public static string GetUniqueId(Context context)
        {
            var preferences = context.GetSharedPreferences(PreferencesName, FileCreationMode.Private);
            var id = preferences.GetString(UniqueIdKey, null);
            if (string.IsNullOrEmpty(id))
            {
                id = Guid.NewGuid().ToString("N");
                var editor = preferences.Edit();
                editor.PutString(UniqueIdKey, id);
                editor.Commit();
            }
            return id;
        }
    }
}
