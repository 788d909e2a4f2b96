using System.Drawing;
using System.IO;

namespace Launcher176.Properties
{
    // Ảnh và icon của launcher, nhúng trong assembly (icone.ico, bgr.png)
    internal static class Resources
    {
        internal static Icon icone => new Icon(Open("icone.ico"));

        internal static Image bgr => Image.FromStream(Open("bgr.png"));

        private static Stream Open(string name)
        {
            return typeof(Resources).Assembly.GetManifestResourceStream(name);
        }
    }
}
