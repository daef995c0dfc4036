/*
 * Opens one SQLite connection to MainData.db in the app data folder and creates the tables the
 * repositories use. The constructor starts table creation on a background task. The Connection
 * getter waits for that task while it is still running, so a caller does not get the connection
 * mid-creation.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using SQLite;
using SafetyProduct.Models.DbModels;
using SafetyProduct.Models.DbModels.CertificationManagement;
using SafetyProduct.Models.DbModels.General;
using Xamarin.Essentials;

namespace SafetyProduct.Data.Repositories.ConnectionLocators
{
    public class MainRepositoryConnectionLocator : IDbConnectionLocator
    {        
        private readonly SQLiteAsyncConnection _connection;
        
        private readonly string _databasePath = Path.Combine(FileSystem.AppDataDirectory, "MainData.db");
        
        //singleton
        public static MainRepositoryConnectionLocator Instance { get; } = new MainRepositoryConnectionLocator();

        private MainRepositoryConnectionLocator()
        {
            // The flags open the file for reading and writing and create it when it does not
            // exist.
            _connection = new SQLiteAsyncConnection(new SQLiteConnectionString(_databasePath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create, true, null));

            // Started without awaiting, so the constructor returns at once.
            InitializationTask = Task.Run(async () =>
            {
                await CreateTables();
            });
        }

        public async Task CreateTables()
        {
            // Tables are created one after another, in this order.
            var result = new[]
            {
                await _connection.CreateTableAsync<NameApiModelDb>(),
                await _connection.CreateTableAsync<PhotoDataDb>(),
                await _connection.CreateTableAsync<CertificateModelDb>(),
                await _connection.CreateTableAsync<CertifiedEmployeeModelDb>(),
                await _connection.CreateTableAsync<AssignCertificationModelDb>(),
                await _connection.CreateTableAsync<FacilityModelDb>()
            };
        }
        
        public SQLiteAsyncConnection Connection
        {
            get
            {
                // IsCompleted is also true for a faulted or cancelled task, so after creation has
                // ended that way the getter returns the connection without waiting.
                if (!InitializationTask.IsCompleted)
                {
                    InitializationTask.Wait();
                }

                return _connection;
            }
        }

        public Task InitializationTask { get; private set; }
    }
}
