// Stand-in for Android's launcher: it will create the [Activity(MainLauncher = true)] activity,
// call OnCreate and print the page shown. The activity does not exist yet.
using System;

namespace SafetyProduct.AndroidHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.WriteLine("SafetyProduct: the app's start (MainActivity) is not built yet.");
            return 1;
        }
    }
}
