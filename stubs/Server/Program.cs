// Stand-in for the app's REST backend: `dotnet run --project stubs/Server --urls http://127.0.0.1:5080`.
namespace SafetyProduct.Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var app = BackendServer.Build(args);
            app.Lifetime.ApplicationStarted.Register(() => System.Console.WriteLine("[server] listening on " + string.Join(", ", app.Urls)));
            app.Run();
        }
    }
}
