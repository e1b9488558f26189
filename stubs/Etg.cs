// Stand-in for the outside library Etg, which reads a text hidden in an image. It decodes
// nothing: the stores here keep their files unencrypted (SQLiteStorage.encriptar = false), so
// this is never reached.
using System;
using System.Drawing;

namespace Etg
{
    public static class Etg_BMP
    {
        public static string Read(Bitmap image)
        {
            throw new NotSupportedException("Etg is not available here: the stores are not encrypted.");
        }
    }
}
