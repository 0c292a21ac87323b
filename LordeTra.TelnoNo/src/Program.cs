/*
 * Runs one conversion job chosen by args[0]: FILE converts a single document and then deletes it,
 * and PIC_GROUP uploads a numbered set of images. Titles arrive as Base64-encoded UTF-8. Any
 * exception is appended to ERROR.LOG in the working directory, and the process still exits
 * normally.
 */
using System;
using System.Text;
using System.IO;

namespace LordeTra.TelnoNo
{
    class TelnoNoProgram
    {
        /// <summary>
        /// WPF rendering objects are created on this thread, and they need a single-threaded
        /// apartment.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            FileToPNG tool = new FileToPNG();
            try
            {
                // Missing arguments throw IndexOutOfRangeException and end in the log like any
                // other failure; an unknown mode does nothing.
                if (args[0] == "FILE")
                {
                    string sessionGUID = args[1];
                    string fileName = args[2];
                    string fileTitle = Encoding.UTF8.GetString(Convert.FromBase64String(args[3]));
                    string userName = args[4];
                    Console.WriteLine("FILE {0} {1} {2} {3}", sessionGUID, fileName, fileTitle, userName);

                    tool.ConvFile(sessionGUID, fileName, fileTitle, userName);
                    // The input file is deleted only after a successful conversion; on failure the
                    // catch below leaves it in place.
                    File.Delete(fileName);
                }
                else if (args[0] == "PIC_GROUP")
                {
                    string sessionGUID = args[1];
                    int imgCnt = Convert.ToInt32(args[2]);
                    string fileTitle = Encoding.UTF8.GetString(Convert.FromBase64String( args[3]));
                    string dir = args[4];
                    string userName = args[5];
                    Console.WriteLine("PIC GROUP {0} {1} {2} {3} {4}", sessionGUID, imgCnt, fileTitle, dir, userName);
                    tool.ConvPicGroup(sessionGUID, imgCnt, fileTitle, dir, userName);
                }
            }
            catch (Exception e)
            {
                File.AppendAllText("ERROR.LOG", DateTime.Now.ToString()+"\n");
                File.AppendAllText("ERROR.LOG", e.ToString() + "\n");
                File.AppendAllText("ERROR.LOG", "----------------------------------------------------------\n");
            }
        }
    }
}
