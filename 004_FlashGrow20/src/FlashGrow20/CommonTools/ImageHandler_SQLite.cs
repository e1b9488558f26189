/*
 * Stores and fetches images as encoded blobs in a CapturedImages SQLite table, and archives a
 * chosen set of them to a dated folder. SaveImage builds a name with a prefix and a suffix,
 * changes it until no row uses it, encodes the bitmap as PNG or JPEG by type, and inserts it.
 * ReadImage loads the first row with a given name back into a Bitmap. ArchiveAndPurge copies the
 * database file to the archive folder, deletes the listed images from the live store, then trims
 * the copy so it holds only those images. The Storage property must be set before SaveImage or
 * ReadImage is called, and errors are shown in a message box instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using FlashGrow20.Data;
using NewAppFG2;
using Image = System.Drawing.Image;

namespace FlashGrow20.CommonTools
{
    class ImageHandler_SQLite : IImageHandler
    {
        private SQLiteStorage _storage;

        public SQLiteStorage Storage
        {
            get { return _storage; }
            set { _storage = value; }
        }

        /// <summary>
        /// Returns the name the row was actually stored under, which can differ from the name
        /// passed in; the type enum is written to the Type column as an integer.
        /// </summary>
        public string SaveImage(string imageName, System.Drawing.Bitmap image, imageType type)
        {
            string ins = "Insert Into CapturedImages (Name,Type,BMP) VALUES(@name,@type,@bmp)";
            string typeEtiq;
            string txt = string.Empty;
            ImageFormat imgFormat = ImageFormat.Bmp;
            typeEtiq = type == imageType.captured ? "C" : "P";
            // The switch picks the name prefix, the one-letter tag and the encoding: captured
            // images stay lossless as PNG, both processed kinds become JPEG, and any other value
            // falls back to PNG with tag X.
            switch (type)
            {
                case imageType.captured:
                    typeEtiq = "C";
                    txt = "Captured.";
                    imgFormat = ImageFormat.Png;
                    break;
                case imageType.processed:
                    typeEtiq = "P";
                    txt = "Processed.";
                    imgFormat = ImageFormat.Jpeg;
                    break;
                case imageType.automaticProcess:
                    typeEtiq = "A";
                    txt = "AutoProcessed.";
                    imgFormat = ImageFormat.Jpeg;
                    break;
                default:
                    typeEtiq = "X";
                    txt = "Unknown.";
                    imgFormat = ImageFormat.Png;
                    break;
            }
            // Example: type captured and name leaf1 give Captured.leaf1C_0.
            imageName = txt + imageName +typeEtiq+ "_0";
            Dictionary<string, string> parm = new Dictionary<string, string>();
            parm.Add("@imageName", imageName);
            string nam = Storage.getString("Select Name from CapturedImages where Name=@imageName;", parm);
            // Each pass asks SufixIncrement for a new name and queries again, so the loop ends
            // only when no existing row has exactly that Name.
            while (!string.IsNullOrWhiteSpace(nam))
            {
                imageName = FileTools.SufixIncrement(imageName);
                parm.Clear();
                parm.Add("@imageName", imageName);
                nam = Storage.getString("Select Name from CapturedImages where Name=@imageName;", parm);
            }
            try
            {
                using (SQLiteCommand cmd = Storage.getCommand())
                {
                    cmd.CommandText = ins;
                    MemoryStream ms = new MemoryStream();
                    byte[] bmpBytes;
                    if (imgFormat == ImageFormat.Jpeg)
                    {
                        ImageCodecInfo jgpEncoder = GetEncoder(imgFormat);
                        System.Drawing.Imaging.Encoder myEncoder = System.Drawing.Imaging.Encoder.Quality;
                        EncoderParameters myEncoderParameters =
                            new EncoderParameters(1);
                        EncoderParameter myEncoderParameter =
                            new EncoderParameter(myEncoder, 98L);
                        myEncoderParameters.Param[0] = myEncoderParameter;
                        image.Save(ms, jgpEncoder, myEncoderParameters);
                    }
                    else
                    {
                        image.Save(ms, imgFormat);
                    }
                    bmpBytes = new byte[ms.Length];
                    // Save leaves the stream position at the end, so it is reset to zero before
                    // the encoded bytes are copied out.
                    ms.Position = 0;
                    ms.Read(bmpBytes, 0, Convert.ToInt32(ms.Length));
                    cmd.Parameters.Add("@name", DbType.String).Value = imageName;
                    cmd.Parameters.Add("@type", DbType.Int32).Value = type; ;
                    // The blob parameter gets an explicit Binary type and a size equal to the
                    // encoded length, so the whole byte array is bound to BMP.
                    SQLiteParameter par = new SQLiteParameter("@bmp", DbType.Binary, bmpBytes.Length, ParameterDirection.Input, false, (byte)0, (byte)0, null, DataRowVersion.Current, bmpBytes);
                    cmd.Parameters.Add(par);
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message + "\n" + e.StackTrace);
            }

            // The name is returned even when the insert threw and the error was only displayed.
            return imageName;
        }

        private ImageCodecInfo GetEncoder(ImageFormat format)
        {

            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();

            foreach (ImageCodecInfo codec in codecs)
            {
                if (codec.FormatID == format.Guid)
                {
                    return codec;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null when the result table is null, no row matches, or loading fails.
        /// </summary>
        public System.Drawing.Bitmap ReadImage(string imageIdentifier)
        {
            Dictionary<string, string> parm = new Dictionary<string, string>();
            string sql = "Select * from CapturedImages where Name=@imageIdentifier;";
            parm.Add("@imageIdentifier", imageIdentifier);
            try
            {
                DataTable dt = Storage.getDataTable(sql, parm);
                if (dt != null && dt.Rows.Count>0)
                {
                    DataRow dr = dt.Rows[0];
                    byte[] img = (byte[])dr["BMP"];
                    // Only the first matching row is used, and the decoded image is copied into a
                    // new Bitmap before it is returned.
                    return new System.Drawing.Bitmap(Image.FromStream(new MemoryStream(img)));
                }
            }
            catch (Exception e)
            {

                MessageBox.Show(e.Message + "\n" + e.StackTrace);
            }
            return null;
        }

        /// <summary>
        /// When every step succeeds, the named images remain only in the archive copy, and that
        /// copy holds nothing else; storage must be a SQLiteStorage, or the cast throws before the
        /// try block.
        /// </summary>
        public void ArchiveAndPurge(IStorage storage, string[] archiveImageFileNames, DateTime archiveDate)
        {
            StringBuilder delImages = new StringBuilder();

            string storagePath = ((SQLiteStorage) storage).filePath;
            string archiveFolderPath = AppDataPathProvider.Instance.GetArchiveDataFolderPath(archiveDate);
            if (!Directory.Exists(archiveFolderPath))
            {
                Directory.CreateDirectory(archiveFolderPath);
            }
            string archiveStorageFileName = Path.GetFileName(storagePath);

            // Purge the archived images from storage
            SQLiteConnection con = ((SQLiteStorage) storage).getSharedLock();
            try
            {
                // The file is copied while the shared lock is held, and the lock is released
                // straight after; File.Copy does not overwrite, so an archive file already in the
                // folder throws and reaches the catch, which shows the already-exists message.
                File.Copy(storagePath, Path.Combine(archiveFolderPath, archiveStorageFileName));
                ((SQLiteStorage)storage).releaseSharedLock(con);
                for (int idx = 0; idx < archiveImageFileNames.Length; idx++)
                {
                    // One DELETE per name goes into a single batch, each bound to its own
                    // parameter @name0, @name1 and so on, so the names never enter the SQL text.
                    delImages.Append("Delete from CapturedImages where Name=@name" + idx + ";\n");
                }
                using (SQLiteCommand cmd = ((SQLiteStorage) storage).getCommand())
                {
                    cmd.CommandText = delImages.ToString();
                    for (int idx = 0; idx < archiveImageFileNames.Length; idx++)
                    {
                        cmd.Parameters.AddWithValue("@name" + idx, archiveImageFileNames[idx]);
                    }
                    cmd.ExecuteNonQuery();
                }

                // Purge from archived storage all images not properly archived
                delImages.Clear();
                // Example: three names give NOT IN (@name0,@name1,@name2), bound to the same
                // values as in the first batch.
                delImages.Append("Delete from CapturedImages where Name not in (" +
                                 String.Join(",", archiveImageFileNames.Select((name, idx) => "@name" + idx)) + ");");

                // The copy is opened by pointing a new SQLiteStorage_Images at the copied file's
                // path.
                SQLiteStorage_Images archivedStorage = new SQLiteStorage_Images(archiveStorageFileName);
                archivedStorage.filePath = Path.Combine(archiveFolderPath, archiveStorageFileName);
                using (SQLiteCommand cmd = archivedStorage.getCommand())
                {
                    cmd.CommandText = delImages.ToString();
                    for (int idx = 0; idx < archiveImageFileNames.Length; idx++)
                    {
                        cmd.Parameters.AddWithValue("@name" + idx, archiveImageFileNames[idx]);
                    }
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                ((SQLiteStorage)storage).releaseSharedLock(con);
                MessageBox.Show(NewAppFG2.Properties.Resources.PurgueAlreadyExists + " ..." + "\n" + e.Message);
            }

        }
    }
}
