/*
 * Runs the program through run.Main with real argument lists, then opens the PNG it writes and
 * checks single pixel colours at x positions worked out from times, the drawing window and the
 * px-per-us resolution. Each test writes an .inp with its .mem and .rst texts through run.Files or
 * run.Write. It then checks the exit code, 0 on success and 1 on an error, and the warnings or
 * errors in run.Output. Together the tests cover the chart rows, how the window and resolution are
 * chosen, where includes and the .mem and .rst files are looked up, and the usage and error paths.
 */
using System.Drawing;
using System.IO;
using Xunit;

namespace cyrivik.Tests
{
    /// <summary>
    /// cyrivik.exe run through its entry point, as a user runs it, with the PNG read back.
    /// </summary>
    public class ProgramTests
    {
        /// <summary>
        /// One frame at 1000 Hz lasts 1000 us, which gives 4000 px at the default 4 px per us.
        /// </summary>
        const string Frame = "define FRAME_RATE 1000\n";

        /// <summary>
        /// Colours are compared as ARGB integers because Color equality also compares whether a
        /// colour is a named one, so Color.Blue would not equal an identical pixel colour read
        /// back.
        /// </summary>
        static int Argb(Bitmap png, int x, int y)
        {
            return png.GetPixel(x, y).ToArgb();
        }

        [Fact]
        public void DrawsTheChart()
        {
            using (Run run = new Run())
            {
                string inp = run.Files("chart",
                    "define FRAME_RATE 500\ndefine NUMBER_RESET_GROUPS 1\ndefine CLEAR_LATENCY 10\ndefine MEMORY_LATENCY 20\n" +
                    "define RESET_SEQUENCE_TIME 20\ndefine CLEAR_TIME 40\ndefine GROUP_LOAD_TIME 60\nbitmap red 0 3\n" +
                    "illumdraw green 0 255 0\nillumaux green 1\nlampdraw 0 0\nlampdraw 2000 1\n",
                    "smsk 1\nclr 100\ntmsk 2\nldb 500,3,2\nnop 1600\n",
                    "smsk 0\nrst 300\nsmsk 2\nrst 800\nsmsk 0\nrst 1500\n");
                // -res:1 maps one us to one pixel, so each x below reads directly as a time in us,
                // and the 0 to 2000 window gives 2000 px.
                Assert.Equal(0, run.Main("-s:0", "-e:2000", "-res:1", inp));
                using (Bitmap png = run.Png("chart.png"))
                {
                    int h = png.Height;
                    Assert.Equal(2000, png.Width);
                    // clr at 100 + CLEAR_LATENCY for CLEAR_TIME, over every group.
                    Assert.NotEqual(Color.Blue.ToArgb(), Argb(png, 105, 5));
                    // The clr starts at 100 + 10 = 110 and lasts 40 us, to 150: x 105 is before it
                    // and x 130 inside it, and y 45 is in the second group row.
                    Assert.Equal(Color.Blue.ToArgb(), Argb(png, 130, 45));
                    // ldb at 500 + MEMORY_LATENCY in group 2, which raises the group count to 2.
                    Assert.NotEqual(Color.SeaGreen.ToArgb(), Argb(png, 515, 45));
                    // The ldb spans 520 to 580 with GROUP_LOAD_TIME 60: x 515 is before it, x 570
                    // is inside, and group 1 at y 5 is left untouched.
                    Assert.Equal(Color.SeaGreen.ToArgb(), Argb(png, 570, 45));
                    Assert.NotEqual(Color.SeaGreen.ToArgb(), Argb(png, 570, 5));
                    // rst at 800 for RESET_SEQUENCE_TIME.
                    Assert.Equal(Color.FromArgb(255, 128, 0).ToArgb(), Argb(png, 810, 2));
                    // Green is lit from the reset whose mask sets bit 1 to the reset that clears it.
                    Assert.Equal(Color.Black.ToArgb(), Argb(png, 600, 5));
                    // rst 800 uses smsk 2, which sets bit 1, green's aux bit, and rst 1500 with
                    // smsk 0 clears it, so x 600 and x 1600 are black and x 1000 is lime in both
                    // group rows.
                    Assert.Equal(Color.Lime.ToArgb(), Argb(png, 1000, 5));
                    Assert.Equal(Color.Lime.ToArgb(), Argb(png, 1000, 45));
                    Assert.Equal(Color.Black.ToArgb(), Argb(png, 1600, 5));
                    // Reset mask bit 1 is the second row under the groups.
                    Assert.Equal(Color.Yellow.ToArgb(), Argb(png, 1000, 90));
                    // y 60 is the row for mask bit 0, which no reset sets.
                    Assert.Equal(Color.Black.ToArgb(), Argb(png, 1000, 60));
                    Assert.Equal(Color.Black.ToArgb(), Argb(png, 1600, 90));
                    // Memory mask bit 1 is the last row: on from the ldb (smsk 1 xor tmsk 2) to the nop.
                    Assert.Equal(Color.Orange.ToArgb(), Argb(png, 1000, h - 5));
                    // Before the ldb the mask is smsk 1 alone, so the bit 1 row (h - 5) is black
                    // at x 300 while the bit 0 row (h - 35) is already orange from the clr.
                    Assert.Equal(Color.Black.ToArgb(), Argb(png, 300, h - 5));
                    Assert.Equal(Color.Orange.ToArgb(), Argb(png, 300, h - 35));
                    // The lamp line runs from amplitude 0 at the bottom to 1 at half height.
                    bool lamp = false;
                    // At x 1000 the lamp is halfway from 0 to 1, amplitude 0.5, which sits at
                    // three quarters of the height; a band of five rows allows for line width and
                    // rounding.
                    for (int y = h * 3 / 4 - 2; y <= h * 3 / 4 + 2; y++)
                        lamp |= Argb(png, 1000, y) == Color.Yellow.ToArgb();
                    Assert.True(lamp);
                }
            }
        }

        [Fact]
        public void LastIlluminationSpanReachesTheRightEdgeOfALaterWindow()
        {
            using (Run run = new Run())
            {
                string inp = run.Files("late", "define FRAME_RATE 500\nillumdraw green 0 255 0\nillumaux green 1\n",
                    "", "smsk 0\nrst 100\nsmsk 2\nrst 1400\n");
                // -s:1000 -e:2000 -res:2 draws 2000 px, with x mapping to 1000 + x / 2, so x 700
                // is 1350, before the reset at 1400 that lights green.
                Assert.Equal(0, run.Main("-s:1000", "-e:2000", "-res:2", inp));
                using (Bitmap png = run.Png("late.png"))
                {
                    Assert.Equal(Color.Black.ToArgb(), Argb(png, 700, 20));
                    Assert.Equal(Color.Lime.ToArgb(), Argb(png, 1000, 20));
                    // No later reset turns green off, so the span must still reach x 1995, which
                    // is 1997.5 us.
                    Assert.Equal(Color.Lime.ToArgb(), Argb(png, 1995, 20));
                }

                // Lit before the window and still lit at its end: the whole window.
                Assert.Equal(0, run.Main("-s:1500", "-e:2000", "-res:2", inp));
                using (Bitmap png = run.Png("late.png"))
                {
                    Assert.Equal(Color.Lime.ToArgb(), Argb(png, 2, 20));
                    Assert.Equal(Color.Lime.ToArgb(), Argb(png, 995, 20));
                }
            }
        }

        [Fact]
        public void GroupResetNarrowerThanAPixelIsOnePixelWide()
        {
            using (Run run = new Run())
            {
                string inp = run.Files("narrow", "define FRAME_RATE 1000\ndefine RESET_SEQUENCE_TIME 0.5\n", "", "rstb 100,1\n");
                // With no -s or -e the window is one 1000 us frame from 0 at 1 px per us, so the
                // rstb sits at x 100, and its 0.5 us would be half a pixel.
                Assert.Equal(0, run.Main("-res:1", inp));
                using (Bitmap png = run.Png("narrow.png"))
                    Assert.Equal(Color.FromArgb(255, 128, 0).ToArgb(), Argb(png, 100, 2));
            }
        }

        [Fact]
        public void WindowResolutionAndReverse()
        {
            using (Run run = new Run())
            {
                string inp = run.Files("w", Frame, "", "rst 50\n");
                // 500 us at 2 px per us gives 1000 px; -revbw is expected to turn the background
                // white.
                Assert.Equal(0, run.Main("-s:100", "-e:600", "-res:2", "-revbw", inp));
                using (Bitmap png = run.Png("w.png"))
                {
                    Assert.Equal(1000, png.Width);
                    Assert.Equal(Color.White.ToArgb(), Argb(png, 500, 10));
                }

                // Without -s/-e: one frame from FRAME_RATE, at 4 px per us.
                Assert.Equal(0, run.Main(inp));
                using (Bitmap png = run.Png("w.png"))
                {
                    Assert.Equal(4000, png.Width);
                    Assert.Equal(Color.Black.ToArgb(), Argb(png, 500, 10));
                    // The rst label at x = 200 is white again after the -revbw run.
                    bool white = false;
                    // rst 50 at 4 px per us lands at x 200; the scan needs only one bright pixel
                    // in the box to its right, so small shifts of the label's glyphs do not fail
                    // it.
                    for (int x = 201; x < 240; x++)
                        for (int y = 5; y < 25; y++)
                            white |= png.GetPixel(x, y).GetBrightness() > 0.5f;
                    Assert.True(white);
                }

                // Only -s: one frame from it; only -e: from 0. Numbers read the same on a German machine.
                Assert.Equal(0, run.Main("-s:100", inp));
                // -s:100 alone still covers one 1000 us frame, from 100 to 1100, which gives 4000
                // px.
                using (Bitmap png = run.Png("w.png"))
                    Assert.Equal(4000, png.Width);
                // -e:500 alone starts at 0: 500 us at 0.5 px per us gives 250 px.
                Run.Comma(() => Assert.Equal(0, run.Main("-e:500", "-res:0.5", inp)));
                using (Bitmap png = run.Png("w.png"))
                    Assert.Equal(250, png.Width);

                // A resolution of 0 or less warns and draws at 4 px per us.
                Assert.Equal(0, run.Main("-res:0", "-s:0", "-e:100", inp));
                Assert.Contains("WARNING: Resolution must be > 0 px/us.", run.Output);
                // The fallback of 4 px per us over 0 to 100 gives 400 px.
                using (Bitmap png = run.Png("w.png"))
                    Assert.Equal(400, png.Width);

                // Else one frame of SEQ_RATE / SEQ_REPEAT: 2000 / 4 gives 500 Hz, 2000 us.
                run.Files("w", "define SEQ_RATE 2000\ndefine SEQ_REPEAT 4\n", "", "");
                Assert.Equal(0, run.Main("-res:1", inp));
                using (Bitmap png = run.Png("w.png"))
                    Assert.Equal(2000, png.Width);

                run.Files("w", "define SEQ_RATE 2000\n", "", "");
                // With SEQ_RATE but no SEQ_REPEAT and no FRAME_RATE there is no frame time, so the
                // run exits with 1.
                Assert.Equal(1, run.Main(inp));
                Assert.Contains("ERROR: Cannot deduce drawing time. Frame rate not specified.", run.Output);
            }
        }

        [Fact]
        public void MemRstFilesAndIncludes()
        {
            using (Run run = new Run())
            {
                // The two frame.inc files give different frames: the one beside a.inp has 500 Hz
                // (2000 us, 8000 px) and the one in run.Dir has 1000 Hz (4000 px), so the PNG
                // width shows which one was read.
                string inp = run.Write(Path.Combine("in", "a.inp"), "#include frame.inc\n#include nothere.inc\n");
                run.Write(Path.Combine("in", "frame.inc"), "define FRAME_RATE 500\n");
                run.Write("frame.inc", Frame);
                run.Write("other.mem", "");
                run.Write("other.rst", "");
                // -memrst takes a path without extension for the .mem and .rst files; in/a.mem and
                // in/a.rst are never written, so the run succeeds only through this option.
                string memrst = "-memrst:" + Path.Combine(run.Dir, "other");
                string cwd = Directory.GetCurrentDirectory();
                // The current directory is process-wide, so the finally block restores it even
                // when the assert throws.
                Directory.SetCurrentDirectory(run.Dir);
                try
                {
                    Assert.Equal(0, run.Main(memrst, inp));
                }
                finally
                {
                    Directory.SetCurrentDirectory(cwd);
                }
                // A missing include only warns, and the run still exits with 0.
                Assert.Contains("WARNING: Include file not found. Ignoring.", run.Output);
                // Without -rel2inp the include was looked up in the current directory, run.Dir,
                // which gives 4000 px; the PNG is written beside the .inp.
                using (Bitmap png = run.Png(Path.Combine("in", "a.png")))
                    Assert.Equal(4000, png.Width);

                // -rel2inp looks up includes next to a.inp, which picks the 500 Hz file and gives
                // 8000 px.
                Assert.Equal(0, run.Main("-rel2inp", memrst, inp));
                using (Bitmap png = run.Png(Path.Combine("in", "a.png")))
                    Assert.Equal(8000, png.Width);
            }
        }

        [Fact]
        public void UsageAndMistakes()
        {
            using (Run run = new Run())
            {
                // With no arguments, and with -h even when a file is given, the usage text is
                // printed and the exit code is 0.
                Assert.Equal(0, run.Main());
                Assert.Contains("Usage: cyrivik.exe [options] <*.inp>", run.Output);
                Assert.Equal(0, run.Main("-h", "x.inp"));
                Assert.Contains("Usage: cyrivik.exe [options] <*.inp>", run.Output);

                // A file that is not *.inp counts as no input file at all.
                Assert.Equal(1, run.Main(run.Write("a.txt", "")));
                Assert.Contains("ERROR: Input file not specified.", run.Output);

                string missing = Path.Combine(run.Dir, "none.inp");
                Assert.Equal(1, run.Main(missing));
                Assert.Contains("ERROR: File not found. (" + missing + ")", run.Output);

                string inp = run.Write("a.inp", Frame);
                run.Write("a.rst", "");
                // An .inp and its .rst are not enough: the .mem beside the .inp is required too,
                // and the error names its full path.
                Assert.Equal(1, run.Main(inp));
                Assert.Contains("ERROR: File not found. (" + Path.Combine(run.Dir, "a.mem") + ")", run.Output);
                run.Write("a.mem", "");

                // A start after the end fails, and so does an -e value that is not a number.
                Assert.Equal(1, run.Main("-s:5", "-e:2", inp));
                Assert.Contains("ERROR: Invalid start to finish.", run.Output);
                Assert.Equal(1, run.Main("-e:end", inp));
                Assert.Contains("ERROR: Could not deduce end time from argument.", run.Output);

                // An unknown option only warns and is skipped, so the run still succeeds.
                Assert.Equal(0, run.Main("-bogus", "-s:0", "-e:10", inp));
                Assert.Contains("WARNING: Unrecognized option. (-bogus)", run.Output);
            }
        }
    }
}
