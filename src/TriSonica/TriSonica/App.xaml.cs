namespace Trisonica
{
    public partial class App : System.Windows.Application
    {
    }
}
