using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using dramenix;
using OutlookHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace dramenix.Tests
{
    /// <summary>
    /// One Outlook session for all tests, as the example host runs it: the add-in is loaded on a UI thread, a mail arrives
    /// before the Browser exists, the listener form creates the Browser 8 s later, then the page reports ApplicationReady.
    /// </summary>
    public class HostFixture
    {
        private readonly StringWriter printed = new StringWriter();
        private readonly TextWriter output;
        private Control invoker;

        public HostFixture()
        {
            output = TextWriter.Synchronized(printed);
            Console.SetOut(output);
            var loaded = new ManualResetEvent(false);
            var ui = new Thread(() =>
            {
                invoker = new Control();
                IntPtr handle = invoker.Handle;
                Host = new Host();
                loaded.Set();
                Application.Run();
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            loaded.WaitOne();
            Run("mail early@example.com Before the page is ready | early mail");
            for (int i = 0; i < 150 && TalmeLiaAddIn.browserWindow == null; i++)
                Thread.Sleep(100);
            ReadyMark = Mark;
            Run("page ApplicationReady");
        }

        public Host Host { get; private set; }
        public int ReadyMark { get; }
        public int Mark { get { return Output.Length; } }
        public string Output { get { lock (output) return printed.ToString(); } }

        /// <summary>Runs on the UI thread in its own context, as Outlook's calls do, not in the caller's (its culture).</summary>
        public T Run<T>(Func<T> action)
        {
            if (!ExecutionContext.IsFlowSuppressed())
                ExecutionContext.SuppressFlow();
            return (T)invoker.Invoke(action);
        }

        public void Run(params string[] lines)
        {
            foreach (string line in lines)
                Run(() => { Host.Run(line); return 0; });
        }

        /// <summary>Waits for the text in what was printed after mark, and returns all of that.</summary>
        public string Expect(int mark, string text)
        {
            for (int i = 0; i < 30 && !Output.Substring(mark).Contains(text); i++)
                Thread.Sleep(100);
            Assert.Contains(text, Output.Substring(mark));
            return Output.Substring(mark);
        }

        /// <summary>Waits as long as the Browser takes to run a queued script, and asserts the text is not printed.</summary>
        public void ExpectNone(int mark, string text)
        {
            Thread.Sleep(700);
            Assert.DoesNotContain(text, Output.Substring(mark));
        }

        public Form Window(string typeName)
        {
            return Run(() => Application.OpenForms.Cast<Form>().LastOrDefault(f => f.GetType().Name == typeName));
        }
    }

    [CollectionDefinition("Outlook")]
    public class OutlookCollection : ICollectionFixture<HostFixture> { }
}
