/*
 * Feeds small text files written by run.Write to the three readers and checks what they keep: the
 * parameters, per-colour tables and subsequences of the input reader, and the instruction lists of
 * the memory and reset readers with their masks and absolute times. The tests rest on rules the
 * readers share. Comment lines are skipped, an unknown line warns and is dropped, and a time that
 * goes back ends the parse. A negative time counts forward from the last instruction that is not a
 * nop. The last test checks that instructions print back in their input form.
 */
using System.Drawing;
using Xunit;

namespace cyrivik.Tests
{
    /// <summary>
    /// The three readers: ZaldetiaInputFile, ZaldetiaMemoryInstructionFile and ZaldetiaResetInstructionFile.
    /// </summary>
    public class ParserTests
    {
        [Fact]
        public void ReadsTheInputFile()
        {
            using (Run run = new Run())
            {
                // The text packs several cases together: lines starting with ".", "//" or ";" are
                // comments, so CLEAR_TIME is never defined; "def", "bitm" and "seq" stand for
                // "define", "bitmap" and "sequence"; and a trailing "; frames" is dropped from a
                // define.
                string path = run.Write("a.inp",
                    ". define CLEAR_TIME 1\n// define CLEAR_TIME 2\n; define CLEAR_TIME 3\n" +
                    "//\ndefine FRAME_RATE 1000 ; frames\ndef FRAME_RATE 50\ndefine GROUP_LOAD_TIME 40.0\n.\ndef LOAD_MULTIPLIER 4\n" +
                    "bitmap red 0 3\nbitm red 1 4\nbitw red 1 2.5\nillumdraw blue 10 300 20\nillumaux blue 2\n" +
                    "lampdraw 300 0.5\nlampdraw 100 1\nlampdraw 200 0\n" +
                    "seq red 0 1 B0 T100\nsequence red 0 G1(x) B100 hang\nseq red 0 B1 B2 E3\nseq red 1 B200 hang");
                ZaldetiaInputFile inp = null;
                // The parse runs inside run.Capture so that its warnings land in run.Output for
                // the next assert.
                run.Capture(() => Run.Comma(() => inp = new ZaldetiaInputFile(path, false)));

                Assert.Contains("WARNING: Multiply-defined parameter: FRAME_RATE", run.Output);
                // The first definition wins; the later "def FRAME_RATE 50" only warns.
                Assert.Equal(1000, inp.Parameters["FRAME_RATE"]);
                Assert.False(inp.Parameters.ContainsKey("CLEAR_TIME"));
                // GROUP_LOAD_TIME is divided by LOAD_MULTIPLIER, 40.0 / 4 = 10, even though the
                // multiplier is defined later in the file.
                Assert.Equal(10, inp.Parameters["GROUP_LOAD_TIME"]);
                Assert.Equal(4, inp.Bitmaps["red-1"]);
                // red 0 has no bitw line, so its weight falls back to 1.0.
                Assert.Equal(1.0, inp.BitWeights["red-0"]);
                Assert.Equal(2.5, inp.BitWeights["red-1"]);
                // The green value 300 is held to 255, and colours are compared as ARGB integers.
                Assert.Equal(Color.FromArgb(10, 255, 20).ToArgb(), inp.IllumRgbs["blue"]);
                Assert.Equal(2, inp.IllumAuxs["blue"]);
                // lampdraw points come back sorted by time (100, 200, 300), not in file order
                // (300, 100, 200).
                Assert.Equal(new double[] { 100, 200, 300 },
                    new double[] { ((LampWaveformPoint)inp.LampPoints[0]).Time, ((LampWaveformPoint)inp.LampPoints[1]).Time, ((LampWaveformPoint)inp.LampPoints[2]).Time });

                // The line with two B markers is skipped; a hang ends where the next line begins,
                // the last one frame after the first begins.
                Assert.Equal(3, inp.Subsequences.Count);
                // Each bit after the colour becomes "colour-bit", so "0 1" gives "red-0 red-1";
                // T100 sets the end time.
                Assert.Equal("red-0 red-1", inp.Subsequences[0].BitPattern);
                Assert.Equal(100, inp.Subsequences[0].EndTime);
                // "G1(x)" keeps only "G1", and its hang runs to B200, where the next kept line
                // begins.
                Assert.Equal("red-0 red-G1", inp.Subsequences[1].BitPattern);
                Assert.Equal(200, inp.Subsequences[1].EndTime);
                // The last hang ends one frame after the first subsequence begins: B0 plus 1e6 /
                // 1000 Hz gives 1000 us.
                Assert.Equal(1000, inp.Subsequences[2].EndTime);
                Assert.Equal(3, inp.Subsequences.GetNumberOfSplits("red-1"));

                // The same path is rewritten and read again, so nothing carries over from the
                // first parse.
                run.Write("a.inp", "define GROUP_LOAD_TIME 40\n");
                inp = new ZaldetiaInputFile(path, false);
                // With no LOAD_MULTIPLIER defined it is 1, and GROUP_LOAD_TIME stays at 40.
                Assert.Equal(1, inp.Parameters["LOAD_MULTIPLIER"]);
                Assert.Equal(40, inp.Parameters["GROUP_LOAD_TIME"]);
            }
        }

        [Fact]
        public void ReadsTheMemoryFile()
        {
            using (Run run = new Run())
            {
                // "bogus 5" warns and is dropped; "set 1000" goes back from the nop at 1600, so
                // neither it nor the clr after it is kept.
                ZaldetiaMemoryInstructionFile mem = new ZaldetiaMemoryInstructionFile(run.Write("a.mem",
                    ". comment\nsmsk 1\nclr 0\ntmsk 2\ntog 1500.5\nnop 1600\nbogus 5\nldb -20,3,2\nset 1000\nclr 9000\n"));
                run.Capture(() => Run.Comma(() => mem.Parse()));
                // The expected entries are clr 0, tog 1500.5 and nop 1600, then the ldb at 1500.5
                // + 20 = 1520.5, which is kept even though it falls before the nop.
                ZaldetiaMemoryInstructionCollection list = mem.ZaldetiaMemoryInstructions;

                Assert.Contains("WARNING: Could not parse instruction. Ignoring... (bogus 5)", run.Output);
                // The set going back to 1000 ends the parse.
                Assert.Equal(4, list.Count);
                Assert.IsType<ZaldetiaGlobalClearMemoryInstruction>(list[0]);
                // smsk 1 sets only bit 0 of the aux mask.
                Assert.Equal(1, list[0].AuxInstructions.IsBitEnabled(0));
                // The tmsk holds for the tog alone: smsk 1 xor tmsk 2; the nop reverts to smsk 1.
                Assert.IsType<ZaldetiaGlobalTogMemoryInstruction>(list[1]);
                Assert.Equal(1, list[1].AuxInstructions.IsBitEnabled(1));
                Assert.IsType<MemoryNopInstruction>(list[2]);
                Assert.Equal(0, list[2].AuxInstructions.IsBitEnabled(1));
                Assert.Equal(1, list[2].AuxInstructions.IsBitEnabled(0));
                // A negative time counts from the last load, clear, set or toggle, not the nop.
                Assert.Equal(1520.5, list[3].AbsoluteTime);
                // IsBitEnabled gives -1, 0 or 1, and the ldb is expected to give -1 for bit 0.
                Assert.Equal(-1, list[3].AuxInstructions.IsBitEnabled(0));
            }
        }

        [Fact]
        public void ReadsTheResetFile()
        {
            using (Run run = new Run())
            {
                ZaldetiaResetInstructionFile rst = null;
                // The parse stops at "rst 650", which goes back from jmpv 700, so rst 900 is never
                // read; bogus only warns, which leaves ten entries.
                string path = run.Write("a.rst",
                    ". comment\nsmsk 5\nrst 100\nrstb 200,3 ; three\ntmsk 1\nrht -50.5\nrxtb 300,2\nxrst 400,25,1\n" +
                    "nop 450\nnop -10\nfsyn 500\npsyn 600\njmpv 700\nbogus 1\nrst 650\nrst 900\n");
                run.Capture(() => Run.Comma(() => rst = new ZaldetiaResetInstructionFile(path)));
                ZaldetiaResetInstructionCollection list = rst.ZaldetiaResetInstructions;

                Assert.Contains("WARNING: Could not parse instruction. Ignoring... (bogus 1)", run.Output);
                Assert.Equal(10, list.Count);
                // smsk 5 is binary 101: bit 2 on, bit 1 off.
                Assert.Equal(1, list[0].AuxInstructions.IsBitEnabled(2));
                Assert.Equal(0, list[0].AuxInstructions.IsBitEnabled(1));
                // The rstb is expected to give -1 for bit 0.
                Assert.Equal(-1, list[1].AuxInstructions.IsBitEnabled(0));
                // rht: 50 after the rstb, with the tmsk: 5 xor 1.
                Assert.Equal(250.5, list[2].AbsoluteTime);
                // 5 xor 1 = 4 clears bit 0 for the rht alone; its time 250.5 is 200 + 50.5.
                Assert.Equal(0, list[2].AuxInstructions.IsBitEnabled(0));
                // The rxtb after it is back under smsk 5, so bit 0 is on again.
                Assert.Equal(1, list[3].AuxInstructions.IsBitEnabled(0));
                // A nop does not move the base of a relative time.
                Assert.IsType<ResetNopInstruction>(list[6]);
                // "nop -10" counts from the xrst at 400, not from the nop at 450: 400 + 10 = 410.
                Assert.Equal(410, list[6].AbsoluteTime);
                Assert.IsType<ZaldetiaFsynInstruction>(list[7]);
                Assert.IsType<ZaldetiaPsynInstruction>(list[8]);
                Assert.IsType<ZaldetiaJmpvInstruction>(list[9]);
            }
        }

        [Fact]
        public void PrintsInstructionsInTheirInputForm()
        {
            using (Run run = new Run())
            {
                // The trailing comment " three" keeps its leading space, so it prints as ";
                // three"; lines without a comment end in "; ".
                ZaldetiaResetInstructionFile rst = new ZaldetiaResetInstructionFile(run.Write("a.rst",
                    "rst 100\nrstb 200,3 ; three\nrht 300\nrxtb 400,2\nxrst 500,25,1\n"));
                // Line endings are normalised to "\n" so that the check does not depend on the
                // platform's newline.
                Assert.Equal("rst 100 ; \nrstb 200,3 ;  three\nrht 300 ; \nrxtb 400,2 ; \nxrst 500,25,1 ; \n",
                    rst.ToString().Replace("\r\n", "\n"));

                ZaldetiaMemoryInstructionFile mem = new ZaldetiaMemoryInstructionFile(run.Write("a.mem",
                    "ldb 1,3,2\nld 2,4\nxld 3,5,1.5,1\npldb 4,6,1\npld 5,7\nldbc 6,8,2\nclr 7\nset 8\ntog 9\nclrb 10,1\nsetb 11,2\ntogb 12,3\n"));
                mem.Parse();
                // Spacing differs by instruction: ldb, ld, xld, pldb and pld put a space before a
                // comma, while ldbc, clrb, setb and togb do not, so the expected text must match
                // exactly.
                Assert.Equal("ldb 1 ,3,2 ; \nld 2 ,4 ; \nxld 3 ,5 ,1.5 ,1 ; \npldb 4 ,6,1 ; \npld 5 ,7 ; \nldbc 6,8,2 ; \n" +
                    "clr 7 ; \nset 8 ; \ntog 9 ; \nclrb 10,1 ; \nsetb 11,2 ; \ntogb 12,3 ; \n",
                    mem.ZaldetiaMemoryInstructions.ToString().Replace("\r\n", "\n"));
            }
        }
    }
}
