using System.Drawing;

namespace ElreVan.Properties
{
    /// <summary>
    /// The library's images, embedded in ElreVan.dll from this folder. application_server_error.png
    /// is a blank placeholder.
    /// </summary>
    internal class Resources
    {
        internal static Bitmap application_server_error
        {
            get { return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("ElreVan.Properties.application_server_error.png")); }
        }
    }
}
