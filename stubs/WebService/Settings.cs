// Stand-in for the project's web service: its settings, taken from the command line.
using System;
using System.IO;

namespace WebService
{
    public class Settings
    {
        public const string Usage = "usage: mono WebService.exe [--address 127.0.0.1] [--port 21666] " +
            "[--data-prefix PREFIX] [--upload-dir DIR] [--converter \"COMMAND\"]";

        public string Address = "127.0.0.1";
        public int Port = 21666;
        // Page files are written as DataPrefix + hash + ".rgb"; the default is the name the viewer
        // reads them by (CommonVariables.UpdateTexture), joined as a string.
        public string DataPrefix = "C:\\Crystal_Presentation_3D\\DATA\\";
        public string UploadDir = "upload";
        // The program and its first arguments, e.g. "mono /path/LordeTraTelnoNo.exe"; null: no conversion.
        public string Converter;

        public static Settings Parse(string[] args)
        {
            Settings settings = new Settings();
            for (int i = 0; i < args.Length; i += 2)
            {
                if (i + 1 >= args.Length)
                    throw new ArgumentException("no value for " + args[i]);
                string value = args[i + 1];
                switch (args[i])
                {
                    case "--address": settings.Address = value; break;
                    case "--port": settings.Port = Convert.ToInt32(value); break;
                    case "--data-prefix": settings.DataPrefix = value; break;
                    case "--upload-dir": settings.UploadDir = value; break;
                    case "--converter": settings.Converter = value; break;
                    default: throw new ArgumentException("unknown setting " + args[i]);
                }
            }
            settings.UploadDir = Path.GetFullPath(settings.UploadDir);
            return settings;
        }
    }
}
