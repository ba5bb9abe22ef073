/*
 * Declares read-only store identifier and language code properties, with no setters.
 */
using QuavoRo.DTO;

namespace QuavoRo.Services
{
    public interface IStoreService
    {
        string StoreID { get; }
        string LanguageCode { get; }
    }
}
