/*
 * Error message window: shows the text passed to its constructor, moves when dragged with the left
 * mouse button, and closes or minimizes through its mouse-button handlers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace UploadPPTFile
{
    /// <summary>
    /// MyMsgBox_Fail.xaml 的交互逻辑
    /// </summary>
    public partial class MyMsgBox_Fail : Window
    {
        public MyMsgBox_Fail(string msg)
        {
            InitializeComponent();
            this.MouseMove += new MouseEventHandler(Window_MouseMove);
            // tbErroMsg exists only after InitializeComponent has built the window.
            tbErroMsg.Text = msg;
        }

        void Window_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove throws InvalidOperationException unless the left button is down, so the
            // move event checks it first.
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
