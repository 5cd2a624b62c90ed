/*
 * Builds the per-user data folder inside the Personal special folder, named after the licensed
 * product name, and derives subfolder and file paths from it. Fixed file names and extensions are
 * kept as readonly fields. All path getters only build strings. PrepareFolders must run before
 * anything is written into those folders.
 */
using System;
using System.IO;
using EvraRen.LicenseManager;
using EvraRen.Utilities;

namespace EvraRen.Domain.DataTypes
{
    public class AppFilePaths
    {
        private readonly string LogFileName = "log";
        private readonly string FlcLogFileName = "log.flc";
        private readonly string LogFileExtension = "txt";
        
        public readonly string PresetsFileExtension = "mtmp";        
        public readonly string ExpressionsFileExtension = "mxp";
        public readonly string GraphPresetFileExtension = "mgp";
        public readonly string ValueFilterFileExtension = "mvf";
        public readonly string LicenseRequestFileExtension = "mlr";

        public readonly string LicenseRequestFileName = "license_request";     
        public readonly string Testers32bProcessExeName = "Domain.Testers32bProcess.exe";
        private readonly string PdfManualFileName = "Reference Handbook.pdf";
        public readonly string AppIconFileName = "Logo.ico";        
        public readonly string ExampleImageDataFolderName = "image_data";        
        private readonly string AppDocumentsFolder = "Documents";

        public readonly string[] SupportedCameraCalibrationExtensionsWithDot = { ".xml", ".v3d" };

        public AppFilePaths(ILicenseMapper licenseMapper)
        {            
            // The product name goes through ReplaceInvalidCharacters before it becomes a folder
            // name.
            var licenseName = licenseMapper.ProductName.ReplaceInvalidCharacters();

            BaseDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), licenseName);            
        }

        private string BaseDataFolder { get; set; }
        /// <summary>
        /// Each folder getter recomputes its path on every access and does no I/O.
        /// </summary>
        private string LogFolder { get { return Path.Combine(BaseDataFolder, "log"); } }
        public string PresetsFolder { get { return Path.Combine(BaseDataFolder, "presets"); } }
        public string ExpressionsFolder { get { return Path.Combine(BaseDataFolder, "expressions"); } }
        public string ExamplesDefaultFolder { get { return Path.Combine(BaseDataFolder, "examples"); } }
        public string GraphCustomPresetsFolder { get { return Path.Combine(BaseDataFolder, "graphs"); } }
        public string ValueFiltersFolder { get { return Path.Combine(BaseDataFolder, "filters"); } }
        /// <summary>
        /// Default graph presets are read from the application base directory, not the user data
        /// folder, and PrepareFolders does not create this folder.
        /// </summary>
        public string GraphDefaultPresetsFolder { get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DefaultGraphs"); } }        

        /// <summary>
        /// The result is the base folder plus log\log.txt; FlcLogFile gives log\log.flc.txt in the
        /// same way.
        /// </summary>
        public string LogFile { get { return Path.Combine(LogFolder, LogFileName + "." + LogFileExtension); } }
        public string FlcLogFile { get { return Path.Combine(LogFolder, FlcLogFileName + "." + LogFileExtension); } }        
        public string ExampleImagesArchiveName { get { return ExampleImageDataFolderName + ".zip"; } }
        /// <summary>
        /// The result is relative, Documents\Reference Handbook.pdf, so it resolves against the
        /// current working directory when used.
        /// </summary>
        public string PdfManualFilePath { get { return Path.Combine(AppDocumentsFolder, PdfManualFileName); } }


        public void PrepareFolders()
        {
            // The base folder is created first so that every subfolder below has an existing
            // parent.
            FileManager.CreateFolderIfNotExists(BaseDataFolder);

            FileManager.CreateFolderIfNotExists(LogFolder);
            FileManager.CreateFolderIfNotExists(ExpressionsFolder);
            FileManager.CreateFolderIfNotExists(ExamplesDefaultFolder);            
            FileManager.CreateFolderIfNotExists(PresetsFolder);
            FileManager.CreateFolderIfNotExists(GraphCustomPresetsFolder);
            FileManager.CreateFolderIfNotExists(ValueFiltersFolder);
        }      

        public static string GetSystemSelectionWizardHtmlFilePath(string executablePath)
        {
            var path = Path.Combine(Path.GetDirectoryName(executablePath), @"SystemParametersCalculator\SystemSelectionWizard.html");
            return @"file:///" + path;
        }

        public string GetSystemSelectionGuideExecutableFilePath(string executablePath)
        {
            // Resolves the executable beside the given executable path; only the string is built,
            // and existence is not checked.
            var path = Path.Combine(Path.GetDirectoryName(executablePath), @"EvraRen.SSG.exe");
            return path;
        }
    }
}
