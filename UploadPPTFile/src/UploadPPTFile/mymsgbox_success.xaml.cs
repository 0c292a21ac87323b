/*
 * Success message window with no text of its own: it moves when dragged with the left mouse button
 * and closes or minimizes through its mouse-button handlers.
 */
using System.Windows;
using System.Windows.Input;

namespace UploadPPTFile
{
    /// <summary>
    /// MyMsgBox_Success.xaml 的交互逻辑
    /// </summary>
    public partial class MyMsgBox_Success : Window
    {
        public MyMsgBox_Success()
        {
            InitializeComponent();
            this.MouseMove += new MouseEventHandler(Window_MouseMove);
        }

        void Window_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove throws InvalidOperationException unless the left button is pressed.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void CloseWindow(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void MinimizeWindow(object sender, MouseButtonEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }
    }
}
