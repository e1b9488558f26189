using System;

namespace FlashGrow20.Data
{
    /// <summary>
    /// Folders where the program keeps its version data, its images and its archives.
    /// </summary>
    public interface IAppDataPathProvider
    {
        string GetVersionDataFolderPath();
        string GetImagesDataFolderPath();
        string GetImagesDataFolderPath(DateTime date);
        string GetArchiveDataFolderPath(DateTime date);
        void DeleteVersionDataFolder();
    }
}
