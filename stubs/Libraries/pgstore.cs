// Stand-in for the pgstore backup library (no registry serves it): the members BackupController calls,
// doing the work with PostgreSQL's own pg_dump and pg_restore.
using System.Diagnostics;

namespace pgstore
{
    public class Config
    {
        public string Database { get; }
        public string Host { get; } = Environment.GetEnvironmentVariable("PGHOST") ?? "localhost";
        public string Port { get; } = Environment.GetEnvironmentVariable("PGPORT") ?? "5432";
        public string User { get; } = Environment.GetEnvironmentVariable("PGUSER") ?? "postgres";

        public Config(string database) => Database = database;
    }

    public static class Control
    {
        public static Config CurrentConfig { get; set; }

        // Writes {folder}/{name}.backup in pg_dump's custom format.
        public static void Backup(string folder, string name, bool compress)
        {
            Directory.CreateDirectory(folder);
            Run("pg_dump", $"-F c {(compress ? "" : "-Z 0 ")}-f \"{Path.Combine(folder, name + ".backup")}\"");
        }

        // Puts the dump back into the current database, replacing the objects it holds.
        public static void Restaure(string file, bool createDatabase) =>
            Run("pg_restore", $"{(createDatabase ? "-C " : "")}--clean --if-exists --no-owner \"{file}\"");

        static void Run(string tool, string args)
        {
            var c = CurrentConfig;
            var bin = Path.Combine("/usr/lib/postgresql/15/bin", tool);
            var psi = new ProcessStartInfo(File.Exists(bin) ? bin : tool,
                $"-h {c.Host} -p {c.Port} -U {c.User} -d \"{c.Database}\" {args}") { RedirectStandardError = true };
            using var p = Process.Start(psi);
            var err = p.StandardError.ReadToEnd();
            p.WaitForExit();
            if (p.ExitCode != 0) throw new InvalidOperationException($"{tool} failed: {err}");
        }
    }
}
