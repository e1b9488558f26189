using System;
using System.IO;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Security;
using System.Runtime.InteropServices;

namespace FlashGrow20.Data
{
    /// <summary>
    /// Singleton that builds data folder paths under CommonApplicationData, then company, then
    /// product. Each getter creates its folder on first use and grants access to it.
    /// </summary>
    public sealed class AppDataPathProvider : IAppDataPathProvider
    {
        /// <summary>
        /// Lazy&lt;T&gt; with the default mode runs this factory only once, even when several
        /// threads read Instance at the same time.
        /// </summary>
        private static readonly Lazy<AppDataPathProvider> instance = new Lazy<AppDataPathProvider>( () => 
        { 
            AppDataPathProvider adpp = new AppDataPathProvider(); 
            return adpp; 
        } );
        public static AppDataPathProvider Instance { get { return instance.Value; } }

        private string companyName = null;
        private string CompanyName
        {
            get
            {
                // The assembly needs an AssemblyCompanyAttribute. Without one this stays null and
                // the reflection lookup runs again on every read.
                if (this.companyName == null)
                {
                    object[] customAttributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
                    if (customAttributes.Length != 0)
                    {
                        companyName = ((AssemblyCompanyAttribute)customAttributes[0]).Company;
                    }
                }
                return this.companyName;
            }
        }

        private string productName = null;
        private string ProductName
        {
            get
            {
                if (productName == null)
                {
                    object[] customAttributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
                    if (customAttributes.Length != 0)
                    {
                        productName = ((AssemblyTitleAttribute)customAttributes[0]).Title;
                    }
                }
                return productName;
            }
        }

        private string productVersion = null;
        private string ProductVersion
        {
            get
            {
                if(productVersion == null)
                {
                    Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
                    productVersion = asm.GetName().Version.ToString();
                }
                return productVersion;
            }
        }
        
        #region string constants
        private string imagesDataFolderName = "Images";
        private string archiveDataFolderName = "@";
        #endregion

        #region storage folder names
        private AppDataPathProvider() { }
        /// <summary>
        /// Returns the Images folder name
        /// </summary>
        private string GetImagesDataFolderName()
        {
            return this.imagesDataFolderName;
        }
        private string GetArchiveDataFolderName(DateTime date)
        {
            // "@" followed by the date as year-month-day with dashes.
            return string.Format("{0}{1}", archiveDataFolderName, date.ToString("yyyy-MM-dd"));
        }
        #endregion

        #region storage folder paths
        private string commonDataFolderPath = null;
        /// <summary>
        /// Returns the folder path where data for all users is stored. Normally 
        /// this would be [User Base Directory]:\ProgramData. The CommonApplicationData is 
        /// a special Environment.Folder Enumeration that is valid for all users on Windows
        /// Vista and later environments and has been configured to be retrieved as such here.
        /// </summary>
        /// <returns>common data folder path</returns>
        private string GetCommonDataFolderPath()
        {
            if (commonDataFolderPath == null)
            {
                commonDataFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            }
            return commonDataFolderPath;
        }

        private string companyDataFolderPath = null;
        /// <summary>
        /// Retrieves the Company data folder path as specified in the assemblyinfo and creates it
        /// if it does not exist.
        /// </summary>
        private string GetCompanyDataFolderPath()
        {
            if (companyDataFolderPath == null)
            {
                // Path.Combine throws ArgumentNullException for a null part, so a missing company
                // attribute fails here.
                companyDataFolderPath = Path.Combine(GetCommonDataFolderPath(), CompanyName);
            }
            // Existence is checked on every call, even with a cached path, so a folder deleted
            // after first use is created again. Access is granted only when this call creates the
            // folder.
            if (!Directory.Exists(companyDataFolderPath))
            {
                Directory.CreateDirectory(companyDataFolderPath);
                GrantAccess(companyDataFolderPath);
            }
            return companyDataFolderPath;
        }

        private string productDataFolderPath = null;
        /// <summary>
        /// Retrieves the AppData folder specified in the assemblyinfo file. 
        /// Ensures that the folder exists by recursively creating all folders in its path.
        /// All users will be allowed to sufficient permissions to read, write and modify the product data.
        /// </summary>
        /// <returns>The Product App Data Folder full path</returns>
        private string GetProductDataFolderPath()
        {
            if (productDataFolderPath == null)
            {
                // The registered mark is stripped from the folder name, so "Name®" becomes "Name".
                // A missing title attribute leaves ProductName null and throws here.
                productDataFolderPath = Path.Combine(GetCompanyDataFolderPath(), ProductName.Replace("®", ""));
            }
            if (!Directory.Exists(productDataFolderPath))
            {
                var everyoneSid = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid,null);

                Directory.CreateDirectory(productDataFolderPath);
                GrantAccess(productDataFolderPath);
            }
            return productDataFolderPath;
        }

        /// <summary>
        /// Grants all users, the Everyone users, full permissions to the directory.
        /// </summary>
        /// <param name="fullPath"></param>
        private bool GrantAccess( string fullPath )
        {
            DirectoryInfo dInfo = new DirectoryInfo(fullPath);
            DirectorySecurity dSecurity;
            // Mono has no access rules (it throws PlatformNotSupportedException): the folder keeps the
            // permissions it was created with.
            try { dSecurity = dInfo.GetAccessControl(); } catch (PlatformNotSupportedException) { return false; }
            // NoPropagateInherit passes the rule only to direct children, not deeper. That is why
            // every folder level calls GrantAccess itself.
            dSecurity.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.NoPropagateInherit, AccessControlType.Allow));
            dInfo.SetAccessControl(dSecurity);
            return true;
        }

        /// <summary>
        /// Gets the data folder of the Product.
        /// </summary>
        public string GetVersionDataFolderPath()
        {
            if (versionDataFolderPath == null)
            {
                versionDataFolderPath = GetProductDataFolderPath();
            }
            if (!Directory.Exists(versionDataFolderPath))
            {
                Directory.CreateDirectory(versionDataFolderPath);
                GrantAccess(versionDataFolderPath);
            }
            return versionDataFolderPath;
        }
        private string versionDataFolderPath = null;

        /// <summary>
        /// Gets the folder containing product system image files.
        /// Creates the folder if it does not already exist.
        /// </summary>
        public string GetImagesDataFolderPath()
        {
            if (imagesDataFolderPath == null)
            {
                imagesDataFolderPath = Path.Combine(GetVersionDataFolderPath(), GetImagesDataFolderName());
            }
            if (!Directory.Exists(imagesDataFolderPath))
            {
                Directory.CreateDirectory(imagesDataFolderPath);
                GrantAccess(imagesDataFolderPath);
            }
            return imagesDataFolderPath;
        }
        private string imagesDataFolderPath = null;

        /// <summary>
        /// Returns the archive directory for all images saved in the system. Creates 
        /// the directory if it does not already exist.
        /// </summary>
        public string GetArchiveDataFolderPath(DateTime date)
        {
            string archivePath = Path.Combine(GetVersionDataFolderPath(), this.GetArchiveDataFolderName(date));
            // The UtcNow tick count is appended, so calls with the same date normally get
            // different folders. Two calls in the same tick share one folder, and the Exists check
            // reuses it.
            archivePath = archivePath + "_" + DateTime.UtcNow.Ticks.ToString();
            if (!Directory.Exists(archivePath))
            {
                Directory.CreateDirectory(archivePath);
            }
            // Access is granted on every call, not only when the folder is created.
            this.GrantAccess(archivePath);
            return archivePath;
        }

        /// <summary>
        /// Returns the images folder for all images saved in the system. Creates 
        /// the directory if it does not already exist.
        /// </summary>
        public string GetImagesDataFolderPath( DateTime date )
        {
            // Each call creates a new archive folder as well. A caller that needs the same images
            // folder twice must keep the returned path.
            string imagesPath = Path.Combine(GetArchiveDataFolderPath(date), GetImagesDataFolderName());
            if (!Directory.Exists(imagesPath))
            {
                Directory.CreateDirectory(imagesPath);
            }
            this.GrantAccess(imagesPath);
            return imagesPath;
        }

        #endregion

        #region Data Folder Helper Methods

        private void ProtectDirectoryFromRuleInheritance(DirectoryInfo directoryInfo)
        {
            DirectorySecurity security = directoryInfo.GetAccessControl();
            // The first true blocks inheritance from the parent. The second copies the rules
            // inherited so far as explicit rules, so they are not lost.
            security.SetAccessRuleProtection(true, true);
            directoryInfo.SetAccessControl(security);
        }

        private void RemoveDirectoryInheritedRules(System.IO.DirectoryInfo directoryInfo, System.Security.Principal.SecurityIdentifier sid)
        {
            DirectorySecurity security = directoryInfo.GetAccessControl();
            // PurgeAccessRules removes only explicit rules for the sid. Inherited rules can be
            // removed only after ProtectDirectoryFromRuleInheritance has turned them into explicit
            // ones.
            security.PurgeAccessRules(sid);
            directoryInfo.SetAccessControl(security);
        }

        private void AllowDirectoryWriteAccess(System.IO.DirectoryInfo directoryInfo, System.Security.Principal.SecurityIdentifier sid)
        {

            DirectorySecurity directorySecurity = directoryInfo.GetAccessControl();

                FileSystemAccessRule writeAccess =
                 new FileSystemAccessRule(sid,
                          FileSystemRights.Write,
                          InheritanceFlags.ContainerInherit |
                          InheritanceFlags.ObjectInherit,
                          PropagationFlags.None,
                          AccessControlType.Allow);
            directorySecurity.AddAccessRule(writeAccess);
            directoryInfo.SetAccessControl(directorySecurity);
        }

        private void AllowDirectoryFullControl(System.IO.DirectoryInfo directoryInfo, System.Security.Principal.SecurityIdentifier sid)
        {
            DirectorySecurity directorySecurity = directoryInfo.GetAccessControl();

            FileSystemAccessRule writeAccess =
             new FileSystemAccessRule(sid,
                      FileSystemRights.FullControl,
                      InheritanceFlags.ContainerInherit |
                      InheritanceFlags.ObjectInherit,
                      PropagationFlags.None,
                      AccessControlType.Allow);
            directorySecurity.AddAccessRule(writeAccess);
            directoryInfo.SetAccessControl(directorySecurity);
        }

        private void SetDirectoryOwner(DirectoryInfo directoryInfo, string name)
        {
            DirectorySecurity access = directoryInfo.GetAccessControl();
        }

        private void CreateDataFolder(string dataFolderPath, SecurityIdentifier sidToRemove, SecurityIdentifier sidToAdd, string ownerName)
        { 
            DirectoryInfo newDataFolderInfo = Directory.CreateDirectory(dataFolderPath);
            GrantAccess(dataFolderPath);
            // Order matters: protect first, so that removing sidToRemove also reaches the rules
            // that were inherited. Full control is added after the purge, so the purge cannot drop
            // it.
            if (sidToRemove != null || sidToAdd != null || ownerName != null)
            {
                ProtectDirectoryFromRuleInheritance(newDataFolderInfo);
                if (sidToRemove != null)
                {
                    RemoveDirectoryInheritedRules(newDataFolderInfo, sidToRemove);
                }
                if (sidToAdd != null)
                {
                    AllowDirectoryFullControl(newDataFolderInfo, sidToAdd);
                }
                if (ownerName != null)
                {
                    SetDirectoryOwner(newDataFolderInfo, ownerName);
                }
            }
        }
        #endregion

        #region
        public void DeleteVersionDataFolder()
        {
            // GetVersionDataFolderPath creates the folder when it is missing, so this check always
            // finds it.
            if (Directory.Exists(GetVersionDataFolderPath()))
            {
                // Without the recursive flag, Directory.Delete throws IOException unless the
                // folder is empty. This is the product folder itself.
                Directory.Delete(GetVersionDataFolderPath());
            }
        }
        #endregion
    }
}
