using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Microsoft.AspNetCore.Builder;
using SafetyProduct.AndroidHost;
using SafetyProduct.Data.Offline_Queue;
using SafetyProduct.Data.Repositories.ConnectionLocators;
using SafetyProduct.Legacy.Data.Audit;
using SQLite;
using SafetyProduct.Server;
using SafetyProduct.ViewModels;
using Program = SafetyProduct.AndroidHost.Program;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SafetyProduct.Tests
{
    // Starts the backend replacement on a free loopback port and the app as Android's launcher does, on a new phone:
    // the app's two stores, opened once per test process, are emptied. The offline queue is one per process too, and its
    // runs share one IsRunning flag: the queue run of each start ends before the next start and before the test ends.
    public sealed class AppHarness : IDisposable
    {
        /// <summary>
        /// Stopped in Dispose only after the queue run of the last start has ended.
        /// </summary>
        readonly WebApplication _server;
        readonly StringWriter _output = new StringWriter();
        readonly TextWriter _synchronizedOutput; // what the app writes from any thread; read under its lock
        readonly TextWriter _console = Console.Out;

        /// <summary>
        /// Each test gets one harness. The seed edits the backend's state before the app sends its
        /// first request.
        /// </summary>
        public AppHarness(string user = "admin@acme.test", Action<State> seed = null)
        {
            WaitForQueueRun();
            // A new data directory each time, so no file from an earlier test is visible to this
            // one.
            Environment.SetEnvironmentVariable("SAFETYPRODUCT_DATA", Path.Combine(Path.GetTempPath(), "sp-tests", Guid.NewGuid().ToString("N")));
            Environment.SetEnvironmentVariable("SAFETYPRODUCT_USER", user);
            // The stores stay open for the whole process, so they are emptied rather than
            // replaced. This reads the private "_db" field and fails at once if that field is
            // renamed.
            var legacy = (SQLiteConnection)typeof(DataAccess).GetField("_db", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(DataAccess.Instance);
            // Deletes the rows of every table in both stores but keeps the schema. Table names are
            // quoted.
            foreach (var db in new[] { legacy, MainRepositoryConnectionLocator.Instance.Connection.GetConnection() })
                foreach (var table in db.QueryScalars<string>("SELECT name FROM sqlite_master WHERE type = 'table'")) db.Execute($"DELETE FROM \"{table}\"");
            string address;
            (_server, address) = BackendServer.Start();
            // The seed runs after the server has its state and before launch, so the app's first
            // requests already see it.
            seed?.Invoke(State);
            // The app fills "{0}" with the service path, for example address + "/tasks".
            App.AppConfig.WebServiceBaseUrl = address + "/{0}";
            // Queued dialog answers are static, so answers left over from the last test are
            // dropped.
            UserDialogs.Answers.Clear();
            // The app writes from several threads, so every write goes through the synchronized
            // wrapper.
            Console.SetOut(_synchronizedOutput = TextWriter.Synchronized(_output));
            Program.Launch();
        }

        public State State => BackendServer.State;

        public Page Shown => Program.ShownPage;

        /// <summary>
        /// The synchronized wrapper locks on itself, so taking that lock here keeps writes out
        /// while the text is read.
        /// </summary>
        public string Output { get { lock (_synchronizedOutput) return _output.ToString(); } }

        /// <summary>
        /// Null while no page is shown or while the shown page is bound to another type.
        /// </summary>
        public T ViewModel<T>() where T : class => Shown?.BindingContext as T;

        public async Task<SelectReportPageViewModel> SignInAsync()
        {
            ViewModel<LogInPageViewModel>().LogInCommand.Execute(null);
            return await WaitForAsync<SelectReportPageViewModel>();
        }

        /// <summary>
        /// Before the first App exists, the queue counts as not running.
        /// </summary>
        static bool QueueRunning => Application.Current is App && OfflineQueue.SharedInstance.IsRunning;

        static void WaitForQueueRun()
        {
            // Blocks for at most 15 s, checking every 50 ms, and then goes on without failing.
            for (var waited = 0; waited < 15000 && QueueRunning; waited += 50) Thread.Sleep(50);
        }

        // The app started again, as Android does once the last start's queue run is over.
        public async Task RelaunchAsync()
        {
            // A start made while the last run is still going would share its IsRunning flag.
            await WaitAsync(() => !QueueRunning);
            Program.Launch();
        }

        /// <summary>
        /// Answers are queued in order, and each dialog takes the next one.
        /// </summary>
        public void Answer(params string[] answers) { foreach (var a in answers) UserDialogs.Answers.Enqueue(a); }

        public static async Task<bool> WaitAsync(Func<bool> condition, int milliseconds = 15000)
        {
            // Checks at most about 300 times. The condition is checked once more on return, so a
            // late success still counts.
            for (var waited = 0; waited < milliseconds && !condition(); waited += 50) await Task.Delay(50);
            return condition();
        }

        public async Task<TViewModel> WaitForAsync<TViewModel>() where TViewModel : class
        {
            // If the wait fails, the message names the page actually shown and everything the app
            // wrote.
            Assert.True(await WaitAsync(() => ViewModel<TViewModel>() != null), $"{typeof(TViewModel).Name} not shown; shown: {Program.Describe(Shown)}\n{Output}");
            return ViewModel<TViewModel>();
        }

        public void Dispose()
        {
            // The queue run ends first, while the captured output and the server are still in
            // place.
            WaitForQueueRun();
            Console.SetOut(_console);
            _server.StopAsync().Wait();
        }
    }
}
