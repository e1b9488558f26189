/*
 * File helpers. One shows an image-file open dialog that starts from the folder and name of a
 * given path and returns the chosen path, or null on Cancel. The others build a file path that
 * does not exist yet by incrementing a numeric suffix on the file name.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace FlashGrow20
{
    public static class FileTools
    {
        public static string ImageFilePathDialog(string filePath)
        {
            string name = null;

            OpenFileDialog openFile = new OpenFileDialog();
            string directory = Path.GetDirectoryName(filePath);
            string fileName = Path.GetFileName(filePath);
            openFile.RestoreDirectory = true;
            // The initial directory is set only if it exists; otherwise the dialog picks its own
            // starting folder.
            if (Directory.Exists(directory))
                openFile.InitialDirectory = directory;
            openFile.FileName = fileName;
            openFile.Filter = "All Images (*.bmp;*.jpg;*.png)|*.bmp;*.jpg;*.png|JPEG File (*.jpg)| *.jpg|Bitmap File (*.bmp)| *.bmp|PNG File (*.png)| *.png";
            openFile.Title = "Image File";

            DialogResult isOK;
            // Shows the dialog again until the result is OK or Cancel.
            do
            {
                isOK = openFile.ShowDialog();
                if (isOK == DialogResult.OK)
                {
                    name = openFile.FileName;
                    break;
                }
                if (isOK == DialogResult.Cancel)
                {
                    name = null;
                    break;
                }
            } while (true);
            openFile.Dispose();

            return name;
        }

        /// <summary>
        /// Keeps changing the suffix until no file has that name. For example, with "a.png" and
        /// "a1.png" present, "a.png" gives "a2.png".
        /// </summary>
        public static string AddFileNameSufix(string filePath)
        {
            string directory = Path.GetDirectoryName(filePath);
            string fileName = Path.GetFileNameWithoutExtension(filePath);
            string extension = Path.GetExtension(filePath);

            while (File.Exists(filePath))
            {
                fileName = SufixIncrement(fileName);
                filePath = Path.Combine(directory, fileName) + extension;
            }
            return filePath;
        }

        public static string SufixIncrement(string txt)
        {
            int i;

            // Walks back over trailing digits; i ends on the last non-digit, or -1 when every
            // character is a digit.
            for (i = txt.Length - 1; i >= 0; i--)
            {
                if (!char.IsNumber(txt, i))
                    break;
            }

            i++;
            long l;
            if (i < txt.Length)
            {
                l = Int64.Parse(txt.Substring(i));
            }
            else
            {
                l = 0;
            }
            // Adds one and pads with zeros to the old digit count. For example, "img009" gives
            // "img010", "photo" gives "photo1", and "99" gives "100".
            string s2 = (++l).ToString();
            while (s2.Length < txt.Length - i)
            {
                s2 = '0' + s2;
            }
            return txt.Substring(0, i) + s2;
        }
    }
}
