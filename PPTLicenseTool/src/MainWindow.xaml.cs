using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace PPTLicenseTool
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        // Turns the loading mark while the licence server is asked; MyMessageBox stops it.
        public Storyboard loadStory;

        // Each button works once until its message box gives it back.
        public Boolean canActivate = true;
        public Boolean canCancel = true;

        public MainWindow()
        {
            InitializeComponent();

            // Targeted by object, not by name, so MyMessageBox's loadStory.Stop() reaches it.
            DoubleAnimation turn = new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1)));
            turn.RepeatBehavior = RepeatBehavior.Forever;
            Storyboard.SetTarget(turn, loading);
            Storyboard.SetTargetProperty(turn, new PropertyPath("(UIElement.RenderTransform).(RotateTransform.Angle)"));
            loadStory = new Storyboard();
            loadStory.Children.Add(turn);

            // No system title bar: dragged by holding the left button anywhere on it.
            this.MouseMove += new MouseEventHandler(Window_MouseMove);
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        private void MinimizeWindow(object sender, MouseButtonEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void CloseWindow(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void ActivateWindow(object sender, MouseButtonEventArgs e)
        {
            if (!canActivate)
                return;
            canActivate = false;
            actTx.Text = "Activating...";
            loading.Visibility = Visibility.Visible;
            loadStory.Begin();

            // The server is asked off the window's thread, so the storyboard turns meanwhile.
            Task.Run(() =>
            {
                String message;
                Licence.LicenceServer.Activate(Environment.MachineName, out message);
                Dispatcher.BeginInvoke(new Action(() => new MyMessageBox(message, this, true).Show()));
            });
        }

        private void CancelWindow(object sender, MouseButtonEventArgs e)
        {
            if (!canCancel)
                return;
            canCancel = false;
            canActivate = false;
            cancelBar.Opacity = 0.5;
            new MyMessageBox("Activation cancelled. Press OK to start Magic 3D PPT.", this, false).Show();
        }

        public void ActivateChangeToOriginal()
        {
            actTx.Text = "Activate";
            loading.Visibility = Visibility.Hidden;
        }

        public void CancelChangeToOriginal()
        {
            cancelBar.Opacity = 1;
        }
    }
}
