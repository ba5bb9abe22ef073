/*
 * Declares string storage keyed by string, with put and get operations.
 */
namespace QuavoRo.Services
{
    public interface IDataService
    {
        void PutString(string key, string value);
        string GetString(string key);
    }
}
