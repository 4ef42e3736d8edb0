using System.IO;
using System.Runtime.ConstrainedExecution;

namespace HardwareAccess.Domain
{
    /**
     * Class with all the paths needed by the Totem Hardware Access
     */
    public class ApplicationPaths
    {
        /**
         * Constructor that sets the paths relative to the given work directory
         */
        public ApplicationPaths(string workDirectory)
        {
            // All other paths are derived once here; changing WorkDirectory later does not move
            // them.
            WorkDirectory = workDirectory;
            // With work directory C:\Kiosk this gives C:\Kiosk\Scans.
            DocumentScanDir = Path.Combine(WorkDirectory, "Scans");
            IdentityCardScanDir = Path.Combine(WorkDirectory, "CI");
            SignaturesDir = Path.Combine(WorkDirectory, "Signatures");
            TerminalFilePath = Path.Combine(WorkDirectory, "totem.txt");
            OcrTrainingData = Path.Combine(WorkDirectory, "tessdata");
        }

        /// <summary>
        /// Defaults to the folder of the running executable, not the current working directory.
        /// </summary>
        public ApplicationPaths() : this(GetCurrentProcessPath())
        {
        }

        private static string GetCurrentProcessPath()
        {
            // MainModule can throw when the process module cannot be read.
            return Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
        }

        public string WorkDirectory { get; set; }

        /**
         * Scans for documents directory
         */
        public string DocumentScanDir { get; set; }

        /**
         * Scans for Identity Cards directory
         */
        public string IdentityCardScanDir { get; set; }

        /**
         * Signatures of customers directory
         */
        public string SignaturesDir { get; set; }

        /**
         * totem.txt terminal file
         */
        public string TerminalFilePath { get; set; }

        /**
         * tesseract train data directory
         */
        public string OcrTrainingData { get; set; }
    }
}
