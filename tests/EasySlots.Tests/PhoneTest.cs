/*
 * Base for the phone tests. The constructor gives each test a new settings folder through an
 * environment variable, sets the screen density back to 1, and sends Console output to a
 * StringWriter that the tests read as the device log; Dispose puts the old writer back. The
 * helpers start the app, turn logical points into pixel taps, read the running scene and read
 * private fields. LoopbackServer echoes HTTP requests back. Parallel test runs are turned off
 * because the console, the environment and Phone are shared by the whole process.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Android;
using CocosSharp;
using EasySlots.Droid;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EasySlots.Tests
{
    /// <summary>
    /// Each test gets its own settings folder and reads the device's log.
    /// </summary>
    public abstract class PhoneTest : IDisposable
    {
        /// <summary>
        /// The console writer in use before the test, kept so Dispose can put it back.
        /// </summary>
        readonly TextWriter console = Console.Out;
        protected readonly StringWriter log = new StringWriter();

        protected PhoneTest()
        {
            // A new GUID folder for each test makes cash, open counts and campaigns start from
            // defaults.
            Environment.SetEnvironmentVariable("EASYSLOTS_SETTINGS_DIR", Path.Combine(Path.GetTempPath(), "easyslots-" + Guid.NewGuid()));
            // Phone is static and Job04 sets density 2, so each test resets it.
            Phone.Density = 1;
            Console.SetOut(log);
        }

        public void Dispose() => Console.SetOut(console);

        /// <summary>
        /// With no link, the app starts the way it does from the launcher.
        /// </summary>
        protected static void Launch(string link = null) => Phone.Launch(typeof(MainActivity).Assembly, link);

        /// <summary>A tap on a logical point of the rotated game: its X runs down the screen, its Y across.</summary>
        protected static void TapAt(float x, float y) => Phone.Tap(y * Phone.WidthPixels / 100, x * Phone.HeightPixels / 100);

        protected static CCScene Scene => CCGameView.Current.RunningScene;

        /// <summary>
        /// Public and non-public instance fields are both found; a wrong name makes GetField return
        /// null, and GetValue then throws.
        /// </summary>
        protected static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
    }

    /// <summary>
    /// An HTTP server on loopback that answers each request with what it received, once Hold is done.
    /// </summary>
    sealed class LoopbackServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly string Url;
        /// <summary>
        /// An already finished task, so replies go out at once unless a test sets a pending one.
        /// </summary>
        public Task Hold = Task.CompletedTask;
        /// <summary>
        /// Only the first request completes this, because TrySetResult ignores later ones.
        /// </summary>
        public readonly TaskCompletionSource<string> Received = new TaskCompletionSource<string>();

        public LoopbackServer()
        {
            // Binding port 0 lets the system choose a free port, which is released so HttpListener
            // can take it.
            var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            // The serving loop runs in the background, so the constructor returns at once.
            Task.Run(Serve);
        }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                var context = await listener.GetContextAsync();
                var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                var echo = $"{context.Request.HttpMethod} {context.Request.Url.Query} {body} | {context.Request.UserAgent} | {context.Request.Headers["Referer"]}";
                Received.TrySetResult(echo);
                // The request is recorded before waiting on Hold, so Received completes even while
                // the reply is held back.
                await Hold;
                // Only the "/json" path gets a JSON reply; any other path gets the echo as plain
                // text.
                var reply = Encoding.UTF8.GetBytes(context.Request.Url.AbsolutePath == "/json" ? "{\"echo\": \"" + echo + "\"}" : echo);
                context.Response.OutputStream.Write(reply);
                context.Response.Close();
            }
        }

        public void Dispose() => listener.Close();
    }
}
