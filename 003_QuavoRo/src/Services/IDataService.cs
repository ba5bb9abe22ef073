/*
 * Contract for storing and reading string values by key.
 */
namespace QuavoRo.Services
{
    public interface IDataService
    {
        void PutString(string key, string value);

        string GetString(string key);
    }
}
