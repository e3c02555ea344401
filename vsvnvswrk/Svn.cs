/*
 * Runs svn and svnadmin as child processes: it quotes the arguments, starts the process with a
 * UTF-8 C locale, collects stdout as bytes and parses stderr into a list of coded errors. RunBytes
 * adds shared options to every svn call: non-interactive mode, the config dir, accepted
 * certificate failures and login. On a trust or login error it asks the client over Ipc and runs
 * svn again. The static fields are shared by every call, and Reset clears the collected options
 * between requests. Cancellation is checked before the start and then polled every 50 ms while the
 * process runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;

namespace PriveLix.Worker
{
    /// <summary>
    /// Runs svn and svnadmin for one request: non-interactive, with the request's config dir and
    /// cancel handle. svn's stderr lines "svn: E######: msg" (and warnings) make the error chain,
    /// outermost first; a login or certificate failure asks the client (codes 7 and 8) and runs
    /// svn again with the answer.
    /// </summary>
    static class Svn
    {
        /// <summary>
        /// Code of the SvnFailure thrown when the cancel handle is already set before a process
        /// starts.
        /// </summary>
        public const int Cancelled = 200015;

        /// <summary>The request's config dir (null = ~/.subversion), cancel handle (0 = none) and credentials given so far.</summary>
        public static string ConfigDir;
        public static long CancelHandle;
        /// <summary>
        /// Options built from client answers: trust gains one --trust-server-cert-failures entry
        /// per accepted prompt, while login is replaced on each accepted login.
        /// </summary>
        static readonly List<string> login = new List<string>(), trust = new List<string>();
        /// <summary>
        /// Reset leaves this as it is, but RunBytes only writes it to svn's stdin while login is
        /// non-empty.
        /// </summary>
        static string password;

        public static void Reset(string configDir = null, long cancelHandle = 0)
        {
            ConfigDir = configDir;
            CancelHandle = cancelHandle;
            login.Clear();
            trust.Clear();
        }

        /// <summary>The warnings ("svn: warning: W######") of the last svn run.</summary>
        public static List<SvnError> Warnings;

        public class Result
        {
            public int ExitCode;
            public byte[] Bytes;
            public string Out => Encoding.UTF8.GetString(Bytes);
            public List<SvnError> Errors = new List<SvnError>();
        }

        /// <summary>Runs svn and returns its stdout; onLine (if given) sees each stdout line as it comes.</summary>
        public static string Run(Action<string> onLine, params string[] args) => Encoding.UTF8.GetString(RunBytes(onLine, args));

        public static string Run(params string[] args) => Run(null, args);

        public static XElement Xml(params string[] args) => XElement.Parse(Run(args));

        public static byte[] RunBytes(Action<string> onLine, params string[] args)
        {
            // Trust and login prompts share this count, so there are at most three prompts and
            // four svn runs; the failure after the fourth run is thrown.
            for (int prompts = 0; ; prompts++)
            {
                var common = new List<string> { "--non-interactive" };
                if (ConfigDir != null)
                    common.AddRange(new[] { "--config-dir", ConfigDir });
                // Options go in this order: common, trust, login, then the caller's args. The
                // password goes to stdin to match --password-from-stdin.
                var res = Exec("svn", common.Concat(trust).Concat(login).Concat(args), onLine, login.Count > 0 ? password : null);
                // Set on failure too, so it holds every parsed error of the last run, not only
                // warnings.
                Warnings = res.Errors;
                if (res.ExitCode == 0)
                    return res.Bytes;
                var failure = new SvnFailure(res.Errors);
                // Trust is tried before login, so a certificate error is settled first; a retry
                // that then fails with 170001 or 215004 reaches the login prompt.
                if (prompts < 3 && failure.Has(230001) && AskTrust(failure, args))
                    continue;
                if (prompts < 3 && failure.Has(170001, 215004) && AskLogin(failure, args))
                    continue;
                throw failure;
            }
        }

        public static void Admin(params string[] args)
        {
            var res = Exec("svnadmin", args, null);
            if (res.ExitCode != 0)
                throw new SvnFailure(res.Errors);
        }

        public static Result Exec(string exe, IEnumerable<string> args, Action<string> onLine, string input = null)
        {
            if (CancelHandle != 0 && Cancel.IsSet(CancelHandle))
                throw new SvnFailure(Cancelled, "Operation cancelled");
            // Each argument is wrapped in single quotes and each embedded ' becomes '\'', so it's
            // becomes 'it'\''s'.
            var psi = new ProcessStartInfo(exe, string.Join(" ", args.Select(a => "'" + a.Replace("'", "'\\''") + "'")))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardErrorEncoding = Encoding.UTF8,
            };
            // The C locale keeps svn's messages untranslated and in UTF-8, which the stderr
            // pattern below and the UTF-8 stderr reader rely on.
            psi.EnvironmentVariables["LC_ALL"] = "C.UTF-8";
            Program.Log(exe + " " + psi.Arguments);
            var res = new Result();
            using (var proc = Process.Start(psi))
            {
                if (input != null)
                    proc.StandardInput.Write(input);
                // Closed even when there is no input, so svn sees end of input instead of waiting
                // on stdin.
                proc.StandardInput.Close();
                // Stderr is drained asynchronously while stdout is read here, so neither pipe can
                // fill up and stall the process.
                var stderr = proc.StandardError.ReadToEndAsync();
                int signalled = 0;
                // Created only when a cancel handle is set; signalled makes sure kill -INT is sent
                // once, even if the timer fires again before svn exits.
                using (var watch = CancelHandle == 0 ? null : new Timer(_ =>
                {
                    if (Cancel.IsSet(CancelHandle) && Interlocked.Exchange(ref signalled, 1) == 0)
                        Process.Start("kill", "-INT " + proc.Id)?.WaitForExit();
                }, null, 50, 50))
                {
                    var output = new MemoryStream();
                    // The raw copy keeps the bytes unchanged; the line-by-line path turns every
                    // line ending into \n and adds a \n after a last line that had none.
                    if (onLine == null)
                        proc.StandardOutput.BaseStream.CopyTo(output);
                    else
                        for (string line; (line = proc.StandardOutput.ReadLine()) != null;)
                        {
                            var bytes = Encoding.UTF8.GetBytes(line + "\n");
                            output.Write(bytes, 0, bytes.Length);
                            onLine(line);
                        }
                    proc.WaitForExit();
                    res.Bytes = output.ToArray();
                }
                res.ExitCode = proc.ExitCode;
                // For example, svn: E170001: Authentication failed gives code 170001 and that
                // message. A non-blank line that doesn't match is appended to the previous error,
                // and such lines before the first match are dropped.
                foreach (var line in stderr.Result.Split('\n'))
                {
                    var m = Regex.Match(line, @"^\w+: (?:warning: )?[EW](\d+): (.*)$");
                    if (m.Success)
                        res.Errors.Add(new SvnError(int.Parse(m.Groups[1].Value), m.Groups[2].Value));
                    else if (line.Trim().Length > 0 && res.Errors.Count > 0)
                        res.Errors[res.Errors.Count - 1] = new SvnError(res.Errors.Last().Code, res.Errors.Last().Message + "\n" + line);
                }
                if (res.ExitCode != 0)
                    Program.Log("exit " + res.ExitCode + ": " + stderr.Result.Trim());
                // A failed run always gets at least one error; here the generic code 200000
                // carries the whole stderr text.
                if (res.ExitCode != 0 && res.Errors.Count == 0)
                    res.Errors.Add(new SvnError(200000, exe + " failed: " + stderr.Result.Trim()));
            }
            return res;
        }

        /// <summary>The URL svn names in its error (or the first URL argument).</summary>
        static string FailedUrl(SvnFailure failure, string[] args)
        {
            // The first quoted URL in the chain wins; the fallback can be null if no argument
            // contains ://.
            foreach (var e in failure.Chain)
            {
                var m = Regex.Match(e.Message, @"'(\w+://[^']*)'");
                if (m.Success)
                    return m.Groups[1].Value;
            }
            return args.FirstOrDefault(a => a.Contains("://"));
        }

        /// <summary>Login prompt (7): realm, suggested user, may-save; the answer 9 brings user, password, may-save.</summary>
        static bool AskLogin(SvnFailure failure, string[] args)
        {
            // The failed URL is sent as the realm, with no suggested user. Any reply other than
            // AuthAccepted makes RunBytes throw the failure.
            Ipc.Put(Ipc.AuthPrompt);
            Ipc.Put(FailedUrl(failure, args));
            Ipc.Put((string)null);
            Ipc.Put(true);
            Ipc.Flush();
            if (Ipc.Int() != Ipc.AuthAccepted)
                return false;
            string user = Ipc.Str();
            password = Ipc.Str();
            bool maySave = Ipc.Bool();
            login.Clear();
            login.AddRange(new[] { "--username", user, "--password-from-stdin" });
            if (!maySave)
                login.Add("--no-auth-cache");
            return true;
        }

        /// <summary>
        /// Entry i names bit 1&lt;&lt;i of the mask built in AskTrust: 1 not-yet-valid, 2 expired,
        /// 4 cn-mismatch, 8 unknown-ca.
        /// </summary>
        static readonly string[] failureNames = { "not-yet-valid", "expired", "cn-mismatch", "unknown-ca" };

        /// <summary>
        /// SSL server trust prompt (8): realm, hostname, fingerprint, valid from, valid until, issuer,
        /// certificate (base64), failures, may-save. The answer 9 brings may-save and the accepted failures.
        /// </summary>
        static bool AskTrust(SvnFailure failure, string[] args)
        {
            var uri = new Uri(FailedUrl(failure, args));
            X509Certificate2 cert = null;
            // Opens its own TLS connection only to read the server certificate; the callback
            // returns true for any certificate, so the handshake completes and cert is captured.
            using (var tcp = new TcpClient(uri.Host, uri.Port))
            using (var ssl = new SslStream(tcp.GetStream(), false, (s, c, ch, e) => { cert = new X509Certificate2(c); return true; }))
                ssl.AuthenticateAsClient(uri.Host);
            // Flags come from message text. For example, a chain mentioning expired and not
            // trusted gives 2|8 = 10; with no match, 0x40000000 is sent and maps back to other.
            string text = string.Join(" ", failure.Chain.Select(e => e.Message));
            uint failures = 0;
            if (text.Contains("not yet valid")) failures |= 1;
            if (text.Contains("expired")) failures |= 2;
            if (text.Contains("different hostname")) failures |= 4;
            if (text.Contains("not trusted")) failures |= 8;
            if (failures == 0) failures = 0x40000000;
            Ipc.Put(Ipc.SslTrustPrompt);
            Ipc.Put(uri.Scheme + "://" + uri.Host + ":" + uri.Port);
            Ipc.Put(cert.GetNameInfo(X509NameType.SimpleName, false));
            // Puts a colon between hex pairs, so AB12CD becomes AB:12:CD.
            Ipc.Put(Regex.Replace(cert.Thumbprint, "(..)(?!$)", "$1:"));
            Ipc.Put(cert.NotBefore.ToUniversalTime().ToString("R"));
            Ipc.Put(cert.NotAfter.ToUniversalTime().ToString("R"));
            Ipc.Put(cert.Issuer);
            Ipc.Put(Convert.ToBase64String(cert.RawData));
            Ipc.Put((int)failures);
            Ipc.Put(true);
            Ipc.Flush();
            if (Ipc.Int() != Ipc.AuthAccepted)
                return false;
            // The may-save answer is read to keep the reply in step but isn't used.
            Ipc.Bool();
            uint accepted = (uint)Ipc.Int();
            // An accepted mask of 10 gives expired,unknown-ca.
            var names = Enumerable.Range(0, 4).Where(i => (accepted & (1u << i)) != 0).Select(i => failureNames[i]).ToList();
            if ((accepted & 0x40000000) != 0)
                names.Add("other");
            if (names.Count == 0)
                return false;
            trust.Add("--trust-server-cert-failures=" + string.Join(",", names));
            return true;
        }
    }
}
