using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using Xunit;

// Main writes to the console and the drawing keeps static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace cyrivik.Tests
{
    /// <summary>
    /// A fresh folder for a test's input files, and the program's entry point run on them.
    /// </summary>
    public sealed class Run : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "cyrivik-" + Guid.NewGuid().ToString("N"));
        public string Output = "";

        public Run()
        {
            Directory.CreateDirectory(Dir);
        }

        public string Write(string name, string text)
        {
            string path = Path.Combine(Dir, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>Writes name.inp, name.mem and name.rst and returns the .inp path.</summary>
        public string Files(string name, string inp, string mem, string rst)
        {
            Write(name + ".mem", mem);
            Write(name + ".rst", rst);
            return Write(name + ".inp", inp);
        }

        public int Main(params string[] args)
        {
            int code = 0;
            Capture(() => code = (int)typeof(ZaldetiaInputFile).Assembly.EntryPoint.Invoke(null, new object[] { args }));
            return code;
        }

        public void Capture(Action action)
        {
            StringWriter text = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(text);
            try { action(); }
            finally { Console.SetOut(console); Output = text.ToString(); }
        }

        /// <summary>Runs the action where numbers are written "1,5", as on a German machine.</summary>
        public static void Comma(Action action)
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try { action(); }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
        }

        public Bitmap Png(string name)
        {
            using (Bitmap file = new Bitmap(Path.Combine(Dir, name)))
                return new Bitmap(file);
        }

        public void Dispose()
        {
            Directory.Delete(Dir, true);
        }
    }
}
