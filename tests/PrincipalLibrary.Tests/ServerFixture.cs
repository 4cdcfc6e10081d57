using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace PrincipalLibrary.Tests
{
    /// <summary>Starts the SQL Server stand-in with database/*.sql on the port that App.config names, and stops it.</summary>
    public sealed class ServerFixture : IDisposable
    {
        private readonly Process _server;

        public ServerFixture()
        {
            var root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "PrincipalLibrary.sln")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            // The data source has the form "host,port", and the part after the comma is the port.
            var port = new SqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings["Principal"].ConnectionString).DataSource.Split(',')[1];
            var server = Directory.GetFiles(Path.Combine(root, "stubs", "SqlServer", "bin"), "SqlServer.dll", SearchOption.AllDirectories)
                .OrderByDescending(File.GetLastWriteTimeUtc).First();
            // Ordinal sorting keeps the script order fixed whatever the current culture.
            var scripts = Directory.GetFiles(Path.Combine(root, "database"), "*.sql").OrderBy(f => f, StringComparer.Ordinal);
            var info = new ProcessStartInfo("dotnet", $"\"{server}\" --port {port} " + string.Join(" ", scripts.Select(s => $"\"{s}\"")))
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            };
            _server = Process.Start(info);
            // Standard error is read in the background so the process cannot stall on a full pipe,
            // and its text goes into the failure message.
            var error = _server.StandardError.ReadToEndAsync();
            string line;
            // Output is read until a line says "listening". A null line means the process closed
            // its output before that line appeared.
            while ((line = _server.StandardOutput.ReadLine()) != null && !line.Contains("listening")) { }
            if (line == null)
                throw new InvalidOperationException("SQL Server stand-in did not start: " + error.Result);
            // The rest of the output keeps being drained so the server does not block writing to
            // it.
            _server.StandardOutput.ReadToEndAsync();
        }

        public void Dispose()
        {
            // Kill is called only if the process is still running.
            if (!_server.HasExited) _server.Kill();
            _server.Dispose();
        }
    }

    /// <summary>
    /// Binds the "Database" collection name to one shared ServerFixture for all classes that use
    /// it.
    /// </summary>
    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<ServerFixture> { }
}
