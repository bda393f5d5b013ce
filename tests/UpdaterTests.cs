/*
 * End-to-end tests of the CyviRo updater form, each backed by a throwaway HTTP server on the
 * loopback interface. The first test compiles a small executable that records its arguments and
 * serves it. It then runs the updater under mono with the download URL and checks that the file is
 * saved beside the program and launched with /auto and the program folder. The theory drives Form1
 * in-process through Program.args. It checks that an error word, a 404 or a truncated download all
 * leave the form showing the manual-update guidance.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using CyviRo;
using Microsoft.CSharp;
using Xunit;

namespace Tests
{
    public class UpdaterTests
    {
        /// <summary>
        /// CodeBase gives the assembly location of Form1 as a file URI, and LocalPath turns it into
        /// the path passed to mono.
        /// </summary>
        private static readonly string ProgramPath = new Uri(typeof(Form1).Assembly.CodeBase).LocalPath;
        private static readonly string ProgramFolder = Path.GetDirectoryName(ProgramPath) + Path.DirectorySeparatorChar;

        [Fact]
        public void DownloadsTheUpdateBesideTheProgramStartsItWithAutoAndCloses()
        {
            string source = Path.Combine(Path.GetTempPath(), "CyviRoTestUpdate.exe");
            var parameters = new CompilerParameters { GenerateExecutable = true, OutputAssembly = source };
            // The compiled update writes each of its arguments as one line of update-args.txt in
            // its own folder, which lets the test see how it was launched.
            var compiled = new CSharpCodeProvider().CompileAssemblyFromSource(parameters,
                "class U { static void Main(string[] a) { System.IO.File.WriteAllLines(System.AppDomain.CurrentDomain.BaseDirectory + \"update-args.txt\", a); } }");
            Assert.Empty(compiled.Errors);
            byte[] update = File.ReadAllBytes(source);
            string saved = Path.Combine(ProgramFolder, "CyviRoTestUpdate.exe");
            string argsFile = Path.Combine(ProgramFolder, "update-args.txt");
            // Removing the args file from an earlier run keeps the poll below from passing on
            // stale output.
            File.Delete(argsFile);

            using (var server = Serve(update))
            using (var updater = Process.Start(new ProcessStartInfo("mono", "\"" + ProgramPath + "\" " + server.Url + "CyviRoTestUpdate.exe") { UseShellExecute = false }))
            {
                Assert.True(updater.WaitForExit(60000), "the updater did not close");
            }

            Assert.Equal(update, File.ReadAllBytes(saved));
            // The updater may exit before the launched update has written its file, so this waits
            // up to 100 × 200 ms = 20 s.
            for (int i = 0; i < 100 && !File.Exists(argsFile); i++) Thread.Sleep(200);
            Assert.Equal(new[] { "/auto", ProgramFolder }, File.ReadAllLines(argsFile));
        }

        [Theory]
        [InlineData("error", false)]
        [InlineData(null, false)]
        [InlineData(null, true)]
        public void TheErrorWordOrAFailedDownloadShowsTheGuidance(string word, bool cutShort)
        {
            using (var server = Serve(cutShort ? new byte[] { 1, 2, 3 } : null, cutShort))
            {
                string url = server.Url + "CyviRoMissing.exe";
                // Form1 reads its URL and optional word from Program.args, so the array is set
                // before the form is built.
                Program.args = word == null ? new[] { url } : new[] { url, word };
                using (var form = new Form1())
                {
                    form.Show();
                    // DoEvents pumps the message loop while waiting up to 300 × 50 ms = 15 s for
                    // the form to show the manual-update link.
                    for (int i = 0; i < 300 && !form.Controls["lnkManualUpdate"].Visible; i++)
                    {
                        Application.DoEvents();
                        Thread.Sleep(50);
                    }

                    Assert.True(form.Controls["lblErrorGuidance"].Visible);
                    Assert.True(form.Controls["lnkManualUpdate"].Visible);
                    Assert.False(form.Controls["prgDownload"].Visible);
                    Assert.False(form.Controls["lblLabel"].Visible);
                }
            }
        }

        // Serves body (or 404 when null) for every request on a free port of 127.0.0.1;
        // cutShort announces more than body and drops the connection after it.
        private static Server Serve(byte[] body, bool cutShort = false)
        {
            // A listener on port 0 gets a free port from the OS and is stopped at once, so
            // HttpListener can claim that port through an http prefix.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            var server = new Server { Listener = new HttpListener(), Url = "http://127.0.0.1:" + port + "/" };
            server.Listener.Prefixes.Add(server.Url);
            server.Listener.Start();
            // The serving thread answers every request with the same body until the listener is
            // closed.
            server.Thread = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerResponse response = server.Listener.GetContext().Response;
                        if (body == null) response.StatusCode = 404;
                        else
                        {
                            // In cut-short mode a 3-byte body is announced as 103 bytes, so the
                            // client sees a download that ends early.
                            response.ContentLength64 = body.Length + (cutShort ? 100 : 0);
                            response.OutputStream.Write(body, 0, body.Length);
                        }
                        // Abort resets the connection instead of finishing the response, which
                        // completes the truncated transfer.
                        if (cutShort) response.Abort();
                        else response.Close();
                    }
                }
                catch (ObjectDisposedException) { }
            });
            server.Thread.Start();
            return server;
        }

        private class Server : IDisposable
        {
            public HttpListener Listener;
            public string Url;
            public Thread Thread;
            /// <summary>
            /// Closing the listener makes the blocked GetContext call fail and end the serving
            /// loop, so Join can return.
            /// </summary>
            public void Dispose() { Listener.Close(); Thread.Join(); }
        }
    }
}
