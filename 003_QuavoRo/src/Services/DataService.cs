/*
 * Stores string settings in a private Android shared-preferences file named "User". Each change is
 * written synchronously, and a missing key reads as an empty string.
 */
using Android.App;
using Android.Content;

namespace QuavoRo.Services
{
    public class DataService : IDataService
    {
        private static readonly string CONFIG_FILE_NAME = "User";

        private ISharedPreferences _prefs;

        public DataService()
        {
            _prefs = Application.Context.GetSharedPreferences(CONFIG_FILE_NAME, FileCreationMode.Private);
        }

        public void PutString(string key, string value)
        {
            ISharedPreferencesEditor editor = _prefs.Edit();

            // A null value removes the key, so a later GetString returns empty for it.
            if (value == null)
            {
                editor.Remove(key);
            }
            else
            {
                editor.PutString(key, value);
            }

            // Commit writes synchronously before returning, unlike Apply.
            editor.Commit();
        }

        public string GetString(string key)
        {
            var res = _prefs.GetString(key, string.Empty);
            return res;
        }
    }
}
