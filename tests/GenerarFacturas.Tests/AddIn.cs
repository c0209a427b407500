using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace GenerarFacturas.Tests
{
    /// <summary>
    /// A fresh company file, and the built add-on started on it as the client starts it: the file's
    /// path as its argument, client commands on standard input, in the es-PE culture unless Lang says
    /// otherwise.
    /// </summary>
    sealed class AddIn
    {
        public static readonly string Root = FindRoot(AppDomain.CurrentDomain.BaseDirectory);
        public readonly string Db = Path.Combine(Path.GetTempPath(), "gf-" + Guid.NewGuid().ToString("N") + ".db");
        public int ExitCode;
        public string Lang = "es_PE.UTF-8";

        public AddIn(string schema = null)
        {
            Sql(schema ?? File.ReadAllText(Path.Combine(Root, "stubs", "company.sql")) + File.ReadAllText(Path.Combine(Root, "src", "Recaudacion.sql")));
        }

        public string Run(params string[] commands)
        {
            string exe = Path.Combine(Root, "src", "bin", "Debug", "net48", "GenerarFacturas.exe");
            return Exec("mono", "\"" + exe + "\" \"" + Db + "\"", string.Join("\n", commands) + "\n", out ExitCode);
        }

        /// <summary>One column of each matrix that `show` printed: its values joined by commas.</summary>
        public static string[] Column(string output, string column) =>
            output.Split(new[] { "[rows]" }, StringSplitOptions.None).Skip(1)
                .Select(block => string.Join(",", Regex.Matches(block, column + @"=(\S*)").Cast<Match>().Select(m => m.Groups[1].Value))).ToArray();

        /// <summary>Runs SQL on the company file with the sqlite3 shell; rows come back as lines of a|b|c.</summary>
        public string Sql(string sql)
        {
            string output = Exec("sqlite3", "\"" + Db + "\"", sql, out int code);
            if (code != 0) throw new Exception("sqlite3 failed: " + sql);
            return output.Trim();
        }

        string Exec(string program, string arguments, string input, out int exitCode)
        {
            var info = new ProcessStartInfo(program, arguments)
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8
            };
            info.EnvironmentVariables["LANG"] = Lang;
            using (Process process = Process.Start(info))
            {
                using (var stdin = new StreamWriter(process.StandardInput.BaseStream, new UTF8Encoding(false))) stdin.Write(input);
                string output = process.StandardOutput.ReadToEnd();
                if (!process.WaitForExit(120000)) process.Kill();
                exitCode = process.ExitCode;
                return output;
            }
        }

        static string FindRoot(string dir) =>
            File.Exists(Path.Combine(dir, "stubs", "company.sql")) ? dir : FindRoot(Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar)));
    }
}
