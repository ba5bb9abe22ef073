/*
 * Contract for reading a file at a path and returning its contents as a string.
 */
using Android.Content;

namespace QuavoRo.Helpers
{
    public interface IAssetHelper
    {
        string ReadStringFile(string filePath);
    }
}
