/*
 * Contract exposing the store ID and language code, both read-only.
 */
namespace QuavoRo.Services
{
    public interface IStoreService
    {
        string StoreID { get; }

        string LanguageCode { get; }

    }
}
