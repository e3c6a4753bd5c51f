namespace Trisonica
{
    public partial class App : System.Windows.Application
    {
        // The window builds itself in code (MainWindow.InitializeComponent), so there is no MainWindow.xaml to start from
        private void App_Startup(object sender, System.Windows.StartupEventArgs e)
        {
            // Show is required, because a window created in code starts out hidden.
            new MainWindow().Show();
        }
    }
}
