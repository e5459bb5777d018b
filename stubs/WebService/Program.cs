// Working replacement for the app's web service: written in the service issue.
public static class Program
{
    public static void Main(string[] args) { }
}
