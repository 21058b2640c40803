namespace HomelandKidsPC;

internal static class Program
{
    [STAThread]
    static void Main()
    {
        Application.EnableVisualStyles();
    }
}
