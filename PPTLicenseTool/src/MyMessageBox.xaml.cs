/*
 * A draggable message dialog that shows a text and, on either of its two close paths, hands
 * control back to the main window that opened it. The mode flag passed in picks the path: in
 * activation mode the parent's loading animation is stopped at once, and on closing only
 * canActivate is reset before ActivateChangeToOriginal runs; otherwise both canCancel and
 * canActivate are reset and CancelChangeToOriginal runs. Confirming may first launch a companion
 * executable from the program's own folder while a shared PQUtility flag is set, clearing that
 * flag once the launch succeeds.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Diagnostics;
using System.Windows.Threading;


namespace PPTLicenseTool
{
    /// <summary>
    /// Interaction logic for MyMessageBox.xaml
    /// </summary>
    public partial class MyMessageBox : Window
    {
        /// <summary>
        /// Folder of the running executable, used to find the program that Start3DPPT launches.
        /// </summary>
        private String executableDir;
        private MainWindow parent;
        private Boolean isActivate;

        public MyMessageBox(String message,MainWindow mParent,Boolean mIsActivate)
        {
            InitializeComponent();

            this.parent = mParent;
            this.isActivate = mIsActivate;

            // Everything before the last backslash is kept, so "C:\Tools\app.exe" gives
            // "C:\Tools"; a path with no backslash gives an empty folder.
            string executablePath = Process.GetCurrentProcess().MainModule.FileName;
            int slashLoc = executablePath.LastIndexOf('\\');
            if (slashLoc == -1)
                executableDir = "";
            else
                executableDir = executablePath.Substring(0, slashLoc);

            this.MouseMove += new MouseEventHandler(Window_MouseMove);

            this.errorInfo.Text = message;

            if (mIsActivate)
            {
                // Invoke runs synchronously on the parent's UI thread, so the animation is stopped
                // before the constructor returns.
                parent.Dispatcher.Invoke(new Action(() =>
                {
                    //动画
                    parent.loadStory.Stop();
                }));
            }
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            // make the window draggable
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        private void MinimizeWindow(object sender, MouseButtonEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void CloseWindow(object sender, MouseButtonEventArgs e)
        {
            // Close does not end this handler, so the parent is still restored after the dialog is
            // gone.
            this.Close();

            // Exactly one branch runs. Activation re-enables only canActivate, while cancel
            // re-enables both canCancel and canActivate before restoring the main window.
            if (isActivate)
            {
                parent.canActivate = true;
                parent.Dispatcher.Invoke(new Action(() =>
                       {
                           parent.ActivateChangeToOriginal();
                       }));
            }
            if (!isActivate)
            {
                parent.canCancel = true;
                parent.canActivate = true;
                parent.Dispatcher.Invoke(new Action(() =>
                       {
                           parent.CancelChangeToOriginal();
                       }));
            }
        }

        private void ConfirmWindow(object sender, MouseButtonEventArgs e)
        {
            // Checked before closing, so the launch happens while the dialog is still open.
            if (PQUtility.isStartCrystalPPT3D)
                Start3DPPT(executableDir + "\\Magic 3D PPT.exe");

            this.Close();
            if (isActivate)
            {
                parent.canActivate = true;
                parent.Dispatcher.Invoke(new Action(() =>
                {
                    parent.ActivateChangeToOriginal();
                }));
            }
            if (!isActivate)
            {
                parent.canCancel = true;
                parent.canActivate = true;
                parent.Dispatcher.Invoke(new Action(() =>
                {
                    parent.CancelChangeToOriginal();
                }));
            }
        }

        //启动PPT工具箱
        private void Start3DPPT(string fileName)
        {
            try
            {
                ProcessStartInfo proc = new ProcessStartInfo();
                proc.FileName = fileName;
                proc.Arguments = "-single-instance -popupwindow";
                Process.Start(proc);
                // Cleared only after Process.Start returns, so a failed launch leaves the flag set
                // and the next confirm tries again.
                PQUtility.isStartCrystalPPT3D = false;
            }
            catch (Exception ex)
            {
                // Failures are only written to the console; the dialog still closes and restores
                // the parent.
                Console.WriteLine(ex.Message);
            }
        }
    }
}
