/*
 * Reads the launch arguments into static fields that MainWindow's constructor consults: the first
 * is a file path, and the second selects upload, show or remove mode.
 */
namespace UploadPPTFile
{
    using System.Windows;

    public partial class App : Application
    {
        public const int UPLOAD_FILE = 0;
        public const int SHOW_FILE = 1;
        public const int REMOVE_FILE = 2;
        public static string sendFilePath = "";
        public static int opeMode = REMOVE_FILE;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // With fewer than two arguments, or an unrecognised verb, opeMode keeps its
            // REMOVE_FILE initial value.
            if (e.Args.Length > 1)
            {
                sendFilePath = e.Args[0];
                if (e.Args[1] == "upload")
                    opeMode = UPLOAD_FILE;
                else if (e.Args[1] == "show")
                    opeMode = SHOW_FILE;
                else if (e.Args[1] == "remove")
                    opeMode = REMOVE_FILE;
            }
        }    
    }
}
