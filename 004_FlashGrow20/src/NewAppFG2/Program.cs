using System.IO;
using System;
using System.Windows.Forms;
using FlashGrow20;
using FlashGrow20.Data;
using Licensing;
using NewAppFG2.Data;

namespace NewAppFG2
{
    static class Program
    {
        /// <summary>
        /// Creates the data folders and the three stores (seeded and upgraded on first use), the
        /// environment on the settings store, and the program's context with its jobs.
        /// </summary>
        public static ProcessContext Start()
        {
            AppDataPathProvider.Instance.GetImagesDataFolderPath();
            StoreFactorySQLite factory = new StoreFactorySQLite();
            ProcessContext context = new ProcessContext
            {
                SettingsData = factory.createSettingsData("Settings"),
                viewsData = factory.createViewsData("Views"),
                ImagesData = factory.createImagesData("Images"),
            };
            IStorage settings = context.SettingsData.storage;
            ((SQLiteStorage_Settings)settings).ImagesStorage = (SQLiteStorage)context.ImagesData.storage;
            context.ImageCaptureContext = new ImageCaptureContext(settings) { imagesData = context.ImagesData, ProcessContext = context };
            context.ImageCaptureContext.ExtTrigger += context.RaiseExtTrigger;
            context.MethodContext = new MethodContext { Storage = settings };
            ImportMethods(context);
            context.MethodContext.SetCurrentMethodByName(context.MethodContext.DefaultMethodName);
            context.WorksheetContext = new WorksheetContext(settings);
            context.Permission = new Permission(settings, context);
            context.LoadValueLimits();
            context.setLanguage();
            context.ImageManager = new ImageManager();
            context.PlateOperation = new PlateOperation(context, context.ImageManager);
            context.ImageCaptureContext.PlateOperation = context.PlateOperation;
            // The environment's "From File" device captures from a file; so does a machine with no
            // camera connected, where no other capture can work.
            context.CaptureFromFile = context.ImageCaptureContext.ImagingDevice.Name == "From File"
                || context.ImageCaptureContext.IcManager.Control.Devices.Length == 0;
            return context;
        }

        /// <summary>
        /// Imports the methods of the files in the Methods folder beside the program that are not
        /// active in the settings store: the VERIFICATION_* methods, which the settings upgrades
        /// discard.
        /// </summary>
        static void ImportMethods(ProcessContext context)
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Methods");
            if (!Directory.Exists(folder))
                return;
            foreach (string file in Directory.GetFiles(folder, "*.xml"))
                foreach (Method method in MethodImport.getMethods(file))
                    using (var filler = new MethodFiller_string_XMLNode())
                        filler.saveMethod(method, context, true);
        }

        /// <summary>
        /// Shows the licence prompt. OK tries the key typed in; Cancel ("Use mode Lite") or a
        /// refused key leaves the program in lite mode.
        /// </summary>
        static bool CheckLicence()
        {
            using (ActivationKeyForm form = new ActivationKeyForm())
            {
                string signature = LicenceCheck.SystemSignature();
                form.SystemSignatureText = signature;
                if (form.ShowDialog() != DialogResult.OK)
                    return false;
                if (LicenceCheck.IsValidKey(signature, form.ActivationKeyText))
                    return true;
                MessageBox.Show(Properties.Resources.ModeLiteActive, form.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            ProcessContext context = Start();
            context.ValidKey = CheckLicence();
            using (LoginDialog login = new LoginDialog(context))
                if (login.ShowDialog() != DialogResult.OK)
                    return;
            Application.Run(new MainForm(context));
            context.LogOut();
            context.ImageCaptureContext.Dispose();
        }
    }
}
