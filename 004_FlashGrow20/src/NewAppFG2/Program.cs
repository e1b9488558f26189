using System;
using FlashGrow20.Data;

namespace NewAppFG2
{
    static class Program
    {
        /// <summary>
        /// Opens the program's three stores in its data folder, creating, seeding and upgrading
        /// them on first use.
        /// </summary>
        public static ProcessContext OpenStores()
        {
            StoreFactorySQLite factory = new StoreFactorySQLite();
            return new ProcessContext
            {
                SettingsData = factory.createSettingsData("Settings"),
                viewsData = factory.createViewsData("Views"),
                ImagesData = factory.createImagesData("Images"),
            };
        }

        [STAThread]
        static void Main()
        {
            ProcessContext context = OpenStores();
            Console.WriteLine("Data folder: " + AppDataPathProvider.Instance.GetVersionDataFolderPath());
        }
    }
}
