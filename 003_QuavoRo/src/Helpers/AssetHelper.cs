/*
 * Reads the whole file at the given path into one string.
 */
using System.IO;

namespace QuavoRo.Helpers
{
    public class AssetHelper : IAssetHelper
    {
        public string ReadStringFile(string filePath)
        {
            return File.ReadAllText(filePath);
        }
    }
}
