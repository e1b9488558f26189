using System; 

namespace FlashGrow20.Data
{
    /// <summary>
    /// Abstract factory for the per-file stores; each create method builds a data object and
    /// attaches the storage it reads and writes through.
    /// </summary>
    public abstract class StoreAbstractFactory
    {
        public abstract SettingsData createSettingsData(string name);
        public abstract ViewsData createViewsData(string name);
        public abstract ImagesData createImagesData(string name);
        public abstract Export createExport(string filePath, string password);
    }

    public class StoreFactorySQLite : StoreAbstractFactory
    {
        /// <summary>
        /// Create the interface to save and read information regarding settings.
        /// </summary>
        /// <param name="name">write the path of the file to save and read.</param>
        public override SettingsData createSettingsData(string name)
        {
            // Tables are created only when the file holds no data, then updateVersion runs on
            // every call, so a fresh file also walks the upgrade chain up to the target version.
            SettingsData settingsData = new SettingsData(name);
            SQLiteStorage_Settings storageSettings = new SQLiteStorage_Settings(name) { encriptar = false };
            // Debian's SQLite has no encryption codec: the file is kept unencrypted, under its plain name.
            storageSettings.filePath = storageSettings.getPathFromFilename(name);
            if (!storageSettings.bdContieneDatos())
            {
                storageSettings.createDataTables();
            }
            //This can be changed when need it.
            storageSettings.updateVersion("28");
            settingsData.storage = storageSettings;
            
            return settingsData;
        }
        public override ViewsData createViewsData(string name)
        {
            ViewsData viewsData = new ViewsData(name);
            SQLiteStorage_Views storageViews = new SQLiteStorage_Views(name) { encriptar = false };
            storageViews.filePath = storageViews.getPathFromFilename(name);
            if (!storageViews.bdContieneDatos())
            {
                storageViews.createDataTables();                
            }
            //This can be changed when need it.
            storageViews.updateVersion("3");
            viewsData.storage = storageViews;

            return viewsData;
        }
        public override ImagesData createImagesData(string name)
        {
            ImagesData imagesData = new ImagesData(name);
            SQLiteStorage_Images storageImages = new SQLiteStorage_Images(name) { encriptar = false };
            storageImages.filePath = storageImages.getPathFromFilename(name);
            if (!storageImages.bdContieneDatos())           
            {
                storageImages.createDataTables();
            }
            // Images storage gets no version upgrade here, only table creation on an empty file.
            imagesData.storage = storageImages;
            return imagesData;
        }
        public override Export createExport(string filePath, string password)
        {
            throw new NotImplementedException("XQ");
        }
    }
}
