using System;
using System.IO;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Microsoft.AspNetCore.Builder;
using SafetyProduct.AndroidHost;
using SafetyProduct.Server;
using SafetyProduct.ViewModels;
using Program = SafetyProduct.AndroidHost.Program;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SafetyProduct.Tests
{
    // Starts the backend replacement on a free loopback port and the app as Android's launcher does.
    public sealed class AppHarness : IDisposable
    {
        readonly WebApplication _server;
        readonly StringWriter _output = new StringWriter();
        readonly TextWriter _console = Console.Out;

        public AppHarness(string user = "admin@acme.test", Action<State> seed = null)
        {
            Environment.SetEnvironmentVariable("SAFETYPRODUCT_DATA", Path.Combine(Path.GetTempPath(), "sp-tests", Guid.NewGuid().ToString("N")));
            Environment.SetEnvironmentVariable("SAFETYPRODUCT_USER", user);
            string address;
            (_server, address) = BackendServer.Start();
            seed?.Invoke(State);
            App.AppConfig.WebServiceBaseUrl = address + "/{0}";
            UserDialogs.Answers.Clear();
            Console.SetOut(_output);
            Program.Launch();
        }

        public State State => BackendServer.State;

        public Page Shown => Program.ShownPage;

        public string Output => _output.ToString();

        public T ViewModel<T>() where T : class => Shown?.BindingContext as T;

        public async Task<SelectReportPageViewModel> SignInAsync()
        {
            ViewModel<LogInPageViewModel>().LogInCommand.Execute(null);
            return await WaitForAsync<SelectReportPageViewModel>();
        }

        public void Answer(params string[] answers) { foreach (var a in answers) UserDialogs.Answers.Enqueue(a); }

        public static async Task<bool> WaitAsync(Func<bool> condition, int milliseconds = 15000)
        {
            for (var waited = 0; waited < milliseconds && !condition(); waited += 50) await Task.Delay(50);
            return condition();
        }

        public async Task<TViewModel> WaitForAsync<TViewModel>() where TViewModel : class
        {
            Assert.True(await WaitAsync(() => ViewModel<TViewModel>() != null), $"{typeof(TViewModel).Name} not shown; shown: {Program.Describe(Shown)}\n{Output}");
            return ViewModel<TViewModel>();
        }

        public void Dispose()
        {
            Console.SetOut(_console);
            _server.StopAsync().Wait();
        }
    }
}
