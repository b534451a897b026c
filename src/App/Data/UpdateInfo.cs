/*
 * Where an update package is downloaded from, and the folder and file it's saved to.
 */
namespace com.zenrerio.app.Data
{
    public class UpdateInfo
    {
        public string DownloadAddress { get; set; }
        public string AppUpdateFilePath { get; set; }
        public string AppUpdateFileName { get; set; }
    }
}
