// Stand-in for the app's REST backend (see README.md). Endpoints are added as the jobs need them.
using Microsoft.AspNetCore.Builder;

var app = WebApplication.CreateBuilder(args).Build();
app.Run();
