namespace QuavoRo.Helpers
{
    public static class ImageResourcePath
    {
        /// <summary>
        /// Name of the embedded resource for an image file in Assets/Images.
        /// </summary>
        public static string GetImageResourcePath(string fileName)
        {
            return "QuavoRo.Assets.Images." + fileName;
        }
    }
}
