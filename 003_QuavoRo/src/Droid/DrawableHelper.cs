/*
 * Resolves resource IDs by name within the app's package; Android's GetIdentifier returns 0 when
 * no resource matches.
 */
using Android.Content;

namespace QuavoRo.Droid
{
    public class DrawableHelper
    {
        public static int GetDrawableId(Context context, string drawableName)
        {
            return context.Resources.GetIdentifier(
                string.Format("drawable/{0}", drawableName), null, context.PackageName);
        }

        public static int GetMipmapId(Context context, string mipmapName)
        {
            // The resource type goes as a separate argument here, not as a name prefix.
            return context.Resources.GetIdentifier(
                mipmapName, "mipmap", context.PackageName);
        }
    }
}
