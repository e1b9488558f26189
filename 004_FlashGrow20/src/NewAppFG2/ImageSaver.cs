using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using FlashGrow20.Data;

namespace NewAppFG2
{
    /// <summary>
    /// Keeps the latest image of each processing stage in the program's data folder, under its name.
    /// </summary>
    public class ImageSaver
    {
        public static ImageSaver Instance { get; } = new ImageSaver();

        ImageSaver() { }

        public void SaveImage(string name, Bitmap bitmap)
        {
            if (bitmap != null)
                bitmap.Save(Path.Combine(AppDataPathProvider.Instance.GetVersionDataFolderPath(), name + ".png"), ImageFormat.Png);
        }
    }
}
