// SQL Server stand-in: a small TDS server over SQLite that serves only what PrincipalLibrary and database/ send; it is not a SQL Server.
// Usage: dotnet run --project stubs/SqlServer -- --port 14330 database/*.sql
using SqlServerStandIn;

int port = 14330;
var scripts = new List<string>();
for (int i = 0; i < args.Length; i++)
{
    if (args[i] == "--port") port = int.Parse(args[++i]);
    else scripts.Add(args[i]);
}
var engine = new Engine();
foreach (var file in scripts) engine.RunScript(File.ReadAllText(file));
var server = new TdsServer(engine, port);
Console.WriteLine($"listening on 127.0.0.1:{server.Port}");
server.Serve();
