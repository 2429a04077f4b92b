/*
 * Renders a window of an instruction sequence as a PNG timing chart. Draw is the only public entry
 * point. It sizes the image from the time window, the resolution and the group count, and stores
 * that geometry in instance fields. It then paints in layers: illumination colour spans, the lamp
 * waveform, memory operations, resets over them, and finally reset-aux and memory-aux bit lanes
 * below the group lanes, before saving the file. The private Draw* helpers read that shared state
 * (bitmap, graphics, period, offset, group count, height), so they only work while Draw's bitmap
 * and graphics exist. Width warnings and the reset-aux lane count are static, so they carry over
 * from one Draw call to the next.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Collections;
using cyrivik;

/// <summary>
/// Lays out a chart whose top mHeight pixels hold one 25-pixel lane per group. Below them come one
/// 25-pixel lane per reset-aux bit and then, 12 pixels further down, one per memory-aux bit. Time
/// runs left to right across the window passed to Draw.
/// </summary>
public class ZaldetiaSequenceDrawing
{
    /// <summary>
    /// Number of reset-aux lanes drawn. Draw raises it to the widest aux bit count of any reset
    /// instruction and the shown code never lowers it. Because it is static, a larger value stays
    /// in force for later Draw calls and later images.
    /// </summary>
    private static int NUM_RSTAUX_BITS = 12;
    /// <summary>
    /// Number of memory-aux lanes. Nothing changes it, so only aux bits 0 and 1 of memory
    /// instructions are shown.
    /// </summary>
    private static int NUM_MEMAUX_BITS = 2;
    /// <summary>
    /// Each of these flags makes its one-pixel width warning print at most once per process, since
    /// Draw does not reset them. Some flags are shared: group clear, set and toggle all use
    /// mGroupClearWidthWarning, and global clear, set and toggle all use mGlobalClearWidthWarning.
    /// Only the first of each trio to hit the case prints.
    /// </summary>
    private static bool mGroupClearWidthWarning = false;
    private static bool mGroupResetWidthWarning = false;
    /// <summary>
    /// Shared by DrawGroupLoad and DrawFullLoad, so a warning from either silences the other.
    /// </summary>
    private static bool mGroupLoadWidthWarning = false;
    private static bool mFastClearWidthWarning = false;
    private static bool mGroupLoadWithClearWidthWarning = false;
    private static bool mGlobalResetWidthWarning = false;
    private static bool mGlobalClearWidthWarning = false;
    private static bool mGlobalClearPlusResetWidthWarning = false;
    /// <summary>
    /// Static. Draw sets it for each image: black in reverse mode, else white.
    /// </summary>
    private static SolidBrush textBrush = new SolidBrush(Color.White);

    /// <summary>
    /// Target image and its Graphics. Draw creates both and every helper paints through them, so
    /// the helpers must only run inside Draw's using block.
    /// </summary>
    private Bitmap mBitmap;
    private Graphics mGraphics;
    /// <summary>
    /// Length of the time window (finish - start). Every helper maps a relative time t to pixel
    /// column Width / mFramePeriod * t.
    /// </summary>
    private double mFramePeriod;
    /// <summary>
    /// Window start time. Helpers receive times already reduced by it and add it back only when
    /// labelling bars with absolute times.
    /// </summary>
    private double mOffset;
    /// <summary>
    /// Group lane count. mHeight is set to mNumGroups * 25, so mHeight / mNumGroups yields 25-pixel
    /// lanes.
    /// </summary>
    private int mNumGroups;
    /// <summary>
    /// Total pixel height of the group lanes; the aux lanes begin at this row.
    /// </summary>
    private int mHeight;

    /// <summary>
    /// Fills a solid rectangle. Arguments come row first, then column (y before x), the reverse of
    /// FillRectangle, which receives them swapped back into x, y order.
    /// </summary>
    private void DrawRectangle(int row, int col, int width, int height, Color color)
    {
        SolidBrush brush = new SolidBrush(color);
        mGraphics.FillRectangle(brush, col, row, width, height);
        // A brush is made and disposed for every rectangle, so callers pass only a Color.
        brush.Dispose();
    }

    /// <summary>
    /// Draws one yellow segment; only the lamp waveform uses it.
    /// </summary>
    private void DrawLine(int x1, int y1, int x2, int y2)
    {
        mGraphics.DrawLine(Pens.Yellow, new Point(x1, y1), new Point(x2, y2));
    }

    /// <summary>
    /// Paints an orange reset bar in a group lane and labels it with its absolute start time; start
    /// is relative to the window start. multiplier scales both the lane offset and the height. With
    /// 25-pixel lanes, group 2 and multiplier 1 gives y 25 and h 25, while multiplier 2 gives y 50
    /// and h 50, so the bar covers two lanes.
    /// </summary>
    private void DrawGroupReset(
        double start, double duration, int group, int multiplier)
    {
        // Example: width 1000, period 10 and start 2.5 give x = 250. A duration of 0.004 gives w =
        // 0, which is widened below to 1.
        int x = (int)((double)mBitmap.Width / mFramePeriod * start);
        int w = (int)((double)mBitmap.Width / mFramePeriod * duration);
        int y = mHeight / mNumGroups * (group - 1) * multiplier;
        int h = mHeight / mNumGroups * multiplier;
        // Unlike the other helpers, widening here applies only when duration is positive.
        if (w < 1 && duration > 0)
        {
            if (!mGroupResetWidthWarning)
            {
                Console.WriteLine("WARNING: Width of group reset accounts for less than one pixel.\n"
                    + "         Defaulting group reset to exactly one pixel.");
                mGroupResetWidthWarning = true;
            }
            w = 1;
        }

        // A zero duration (RESET_SEQUENCE_TIME missing or not valid) keeps w at 0, so nothing is
        // painted.
        this.DrawRectangle(y, x, w, h, Color.FromArgb(255, 128, 0));  // The normal 255,128,0 for GroupReset
        // The label is skipped when the bar has zero width, which avoids stacking labels on
        // invisible resets.
        if (w != 0)
        {
            Font font = new Font("Arial", 7.0f);
            // The label sits one text line below the lane top, under any load description written
            // at the top. The ".00" format gives two decimals and drops a zero integer part: start
            // 0.5 with offset 10 prints 10.50, but an absolute time of 0.5 prints .50.
            mGraphics.DrawString((start + mOffset).ToString(".00"), font, textBrush, x, y + font.Height);
        }
    }

    /// <summary>
    /// Draws a fast clear reset as a one-lane orange bar with the same absolute-time label as a
    /// group reset. Any width under one pixel, including zero, is widened to one.
    /// </summary>
    private void DrawFastClearReset(
        double start, double duration, int group)
    {
        int x = (int)((double)mBitmap.Width / mFramePeriod * start);
        int w = (int)((double)mBitmap.Width / mFramePeriod * duration);
        int y = mHeight / mNumGroups * (group - 1);
        int h = mHeight / mNumGroups;
        if (w < 1)
        {
            if (!mFastClearWidthWarning)
            {
                Console.WriteLine("WARNING: Width of fast clear reset accounts for less than one pixel.\n"
                    + "         Defaulting fast clear reset to exactly one pixel.");
                mFastClearWidthWarning = true;
            }
            w = 1;
        }
        // Same orange as a group reset, with full alpha given explicitly.
        this.DrawRectangle(y, x, w, h, Color.FromArgb(255, 255, 128, 0));
        Font font = new Font("Arial", 7.0f);
        mGraphics.DrawString((start + mOffset).ToString(".00"), font, textBrush, x, y + font.Height);
    }

    /// <summary>
    /// Paints a sea-green load bar in one group lane and writes description at the lane's top-left
    /// corner. Times are relative to the window start.
    /// </summary>
    private void DrawGroupLoad(
        double start, double duration, int group, string description)
    {
        int x = (int)((double)mBitmap.Width / mFramePeriod * start);
        int w = (int)((double)mBitmap.Width / mFramePeriod * duration);
        int y = mHeight / mNumGroups * (group - 1);
        int h = mHeight / mNumGroups;

        if (w < 1)
        {
            if (!mGroupLoadWidthWarning)
            {
                Console.WriteLine("WARNING: Width of group load accounts for less than one pixel.\n"
                    + "WARNING: Defaulting group load to exactly one pixel.");
                mGroupLoadWidthWarning = true;
            }
            w = 1;
        }

        this.DrawRectangle(y, x, w, h, Color.FromArgb(255, Color.SeaGreen));

        Font font = new Font("Arial", 7.0f);
        mGraphics.DrawString(description, font, textBrush, x, y);
    }

    /// <summary>
    /// Paints a load in every group lane as a staircase, where group n starts (n-1) bar widths
    /// after start. Example: width 1000, period 10, start 1 and duration 0.2 give w 20, so groups
    /// 1, 2 and 3 start at x 100, 120 and 140. If w truncates to 0, all offsets are 0 and every
    /// lane's one-pixel bar lands on the same column.
    /// </summary>
    private void DrawFullLoad(
        double start, double duration, string description)
    {
        int x = 0;
        int numGroups = mNumGroups;
        for (int group = 1; group <= numGroups; group++)
        {
            // w is recomputed on each pass, so the one-pixel widening below never feeds into the
            // next group's offset.
            int w = (int)((double)mBitmap.Width / mFramePeriod * duration);
            x = (int)((double)mBitmap.Width / mFramePeriod * start + (group - 1) * w);
            int y = mHeight / numGroups * (group - 1);
            int h = mHeight / numGroups;

            if (w < 1)
            {
                if (!mGroupLoadWidthWarning)
                {
                    Console.WriteLine("WARNING: Width of group load accounts for less than one pixel.\n"
                        + "WARNING: Defaulting group load to exactly one pixel.");
                    mGroupLoadWidthWarning = true;
                }
                w = 1;
            }

            this.DrawRectangle(y, x, w, h, Color.FromArgb(255, Color.Lime));

            Font font = new Font("Arial", 7.0f);
            mGraphics.DrawString(description, font, textBrush, x, y);
        }
    }

    /// <summary>
    /// Blue clear bar in one group lane. Draw passes a duration of CLEAR_TIME divided by the group
    /// count.
    /// </summary>
    private void DrawGroupClear(double start, double duration, int group)
    {
        int x = (int)((double)mBitmap.Width / mFramePeriod * start);
        int w = (int)((double)mBitmap.Width / mFramePeriod * duration);
        int y = mHeight / mNumGroups * (group - 1);
        int h = mHeight / mNumGroups;

        if (w < 1)
        {
            if (!mGroupClearWidthWarning)
            {
                Console.WriteLine("WARNING: Width of group clear accounts for less than one pixel.\n"
                    + "         Defaulting group clear to exactly one pixel.");
                mGroupClearWidthWarning = true;
            }
            w = 1;
        }

        this.DrawRectangle(y, x, w, h, Color.Blue);
    }

    /// <summary>
    /// Same as DrawGroupClear but white, and it shares the group clear warning flag.
    /// </summary>
    private void DrawGroupSet(double start, double duration, int group)
    {
        int x = (int)((double)mBitmap.Width / mFramePeriod * start);
        int w = (int)((double)mBitmap.Width / mFramePeriod * duration);
        int y = mHeight / mNumGroups * (group - 1);
        int h = mHeight / mNumGroups;

        if (w < 1)
        {
            if (!mGroupClearWidthWarning)
            {
                Console.WriteLine("WARNING: Width of group set accounts for less than one pixel.\n"
                    + "         Defaulting group set to exactly one pixel.");
                mGroupClearWidthWarning = true;
            }
            w = 1;
        }

        this.DrawRectangle(y, x, w, h, Color.White);
    }

    /// <summary>
    /// Gray toggle bar in one group lane, also sharing the group clear warning flag.
    /// </summary>
    private void DrawGroupTog(double start, double duration, int group)
    {
        int x = (int)((double)mBitmap.Width / mFramePeriod * start);
        int w = (int)((double)mBitmap.Width / mFramePeriod * duration);
        int y = mHeight / mNumGroups * (group - 1);
        int h = mHeight / mNumGroups;

        if (w < 1)
        {
            if (!mGroupClearWidthWarning)
            {
                Console.WriteLine("WARNING: Width of group toggle accounts for less than one pixel.\n"
                    + "         Defaulting group toggle to exactly one pixel.");
                mGroupClearWidthWarning = true;
            }
            w = 1;
        }

        this.DrawRectangle(y, x, w, h, Color.Gray);
    }

    /// <summary>
    /// Dark-green variant of DrawGroupLoad for a load with embedded clear, with its own warning
    /// flag.
    /// </summary>
    private void DrawGroupLoadWithClear(
        double start, double duration, int group, string description)
    {
        int x = (int)((double)mBitmap.Width / mFramePeriod * start);
        int w = (int)((double)mBitmap.Width / mFramePeriod * duration);
        int y = mHeight / mNumGroups * (group - 1);
        int h = mHeight / mNumGroups;

        if (w < 1)
        {
            if (!mGroupLoadWithClearWidthWarning)
            {
                Console.WriteLine("WARNING: Width of group load with clear accounts for less than one pixel.\n"
                    + "         Defaulting group load with clear to exactly one pixel.");
                mGroupLoadWithClearWidthWarning = true;
            }
            w = 1;
        }

        this.DrawRectangle(y, x, w, h, Color.DarkGreen);

        Font font = new Font("Arial", 7.0f);
        mGraphics.DrawString(description, font, textBrush, x, y);
    }

    /// <summary>
    /// Orange reset bar spanning every group lane, labelled with its absolute start time one text
    /// line below the top. A zero duration is still widened to one pixel.
    /// </summary>
    private void DrawGlobalReset(double start, double duration)
    {
        int x = (int)((double)mBitmap.Width / mFramePeriod * start);
        int w = (int)((double)mBitmap.Width / mFramePeriod * duration);
        int y = 0;
        int h = mHeight;

        if (w < 1)
        {
            if (!mGlobalResetWidthWarning)
            {
                Console.WriteLine("WARNING: Width of global reset accounts for less than one pixel.\n"
                    + "         Defaulting global reset to exactly one pixel.");
                mGlobalResetWidthWarning = true;
            }
            w = 1;
        }

        DrawRectangle(y, x, w, h, Color.FromArgb(255, 128, 0));

        Font font = new Font("Arial", 7.0f);
        mGraphics.DrawString((start + mOffset).ToString(".00"), font, textBrush, x, font.Height);
    }

    /// <summary>
    /// Blue clear bar spanning all group lanes, with no label.
    /// </summary>
    private void DrawGlobalClear(double start, double duration)
    {
        int x = (int)((double)mBitmap.Width / mFramePeriod * start);
        int w = (int)((double)mBitmap.Width / mFramePeriod * duration);
        int y = 0;
        int h = mHeight;

        if (w < 1)
        {
            if (!mGlobalClearWidthWarning)
            {
                Console.WriteLine("WARNING: Width of global clear accounts for less than one pixel.\n"
                    + "         Defaulting global clear to exactly one pixel.");
                mGlobalClearWidthWarning = true;
            }
            w = 1;
        }

        DrawRectangle(y, x, w, h, Color.Blue);
    }

    /// <summary>
    /// White set bar spanning all group lanes; it shares the global clear warning flag.
    /// </summary>
    private void DrawGlobalSet(double start, double duration)
    {
        int x = (int)((double)mBitmap.Width / mFramePeriod * start);
        int w = (int)((double)mBitmap.Width / mFramePeriod * duration);
        int y = 0;
        int h = mHeight;

        if (w < 1)
        {
            if (!mGlobalClearWidthWarning)
            {
                Console.WriteLine("WARNING: Width of global set accounts for less than one pixel.\n"
                    + "         Defaulting global set to exactly one pixel.");
                mGlobalClearWidthWarning = true;
            }
            w = 1;
        }

        DrawRectangle(y, x, w, h, Color.White);
    }

    /// <summary>
    /// Gray toggle bar spanning all group lanes; it shares the global clear warning flag.
    /// </summary>
    private void DrawGlobalTog(double start, double duration)
    {
        int x = (int)((double)mBitmap.Width / mFramePeriod * start);
        int w = (int)((double)mBitmap.Width / mFramePeriod * duration);
        int y = 0;
        int h = mHeight;

        if (w < 1)
        {
            if (!mGlobalClearWidthWarning)
            {
                Console.WriteLine("WARNING: Width of global toggle accounts for less than one pixel.\n"
                    + "         Defaulting global toggle to exactly one pixel.");
                mGlobalClearWidthWarning = true;
            }
            w = 1;
        }

        DrawRectangle(y, x, w, h, Color.Gray);
    }

    /// <summary>
    /// Orange bar over all group lanes for a global clear plus reset. Draw passes CLEAR_TIME as its
    /// duration, not the reset sequence time.
    /// </summary>
    private void DrawGlobalClearPlusReset(double start, double duration)
    {
        int x = (int)((double)mBitmap.Width / mFramePeriod * start);
        int w = (int)((double)mBitmap.Width / mFramePeriod * duration);
        int y = 0;
        int h = mHeight;

        if (w < 1)
        {
            if (!mGlobalClearPlusResetWidthWarning)
            {
                Console.WriteLine("WARNING: Width of gc+ reset accounts for less than one pixel.\n"
                    + "         Defaulting gc+ reset to exactly one pixel.");
                mGlobalClearPlusResetWidthWarning = true;
            }
            w = 1;
        }

        DrawRectangle(y, x, w, h, Color.FromArgb(255, 128, 0));

        Font font = new Font("Arial", 7.0f);
        // The label goes two text lines down, below where a global reset label sits at one line.
        mGraphics.DrawString((start + mOffset).ToString(".00"), font, textBrush, x, font.Height * 2);
    }

    /// <summary>
    /// Writes the bitmap as PNG. The size check only prints a message; Save is called either way.
    /// </summary>
    private void SavePngImage(string filename)
    {
        if (mBitmap.Height > 65535 || mBitmap.Width > 65535)
        {
            Console.WriteLine("Error:  #Rows/#Cols = "+mBitmap.Height+","+mBitmap.Width+" which exceed GDI+ limit of 65535");
        }
        mBitmap.Save(filename, System.Drawing.Imaging.ImageFormat.Png);
    }

    /// <summary>
    /// Renders the window [start, finish] of instructions to a PNG at filename. resolution is
    /// pixels per time unit. resetSequenceTime is the bar length for group and global resets.
    /// doReverse selects a white background with black bar labels.
    /// </summary>
    public void Draw(ZaldetiaInstructionCollection instructions, ZaldetiaInputFile inputFile,
        double resetSequenceTime, String filename, double start, double finish,
        double resolution, bool doReverse)
    {
        // Assumes instructions are sorted by start time in input collection

        mFramePeriod = finish - start;

        // The group count starts at 1, or at NUMBER_RESET_GROUPS cast to int; group numbers found
        // in the instructions can raise it below.
        mNumGroups = 1;
        if (inputFile.Parameters.ContainsKey("NUMBER_RESET_GROUPS"))
        {
            mNumGroups = (int)inputFile.Parameters["NUMBER_RESET_GROUPS"];
        }

        // Find aux bits and num groups
        int group = 0;
        int numBits;

        // One pass both widens NUM_RSTAUX_BITS and finds the highest group number used by any
        // group load or group clear. Example: NUMBER_RESET_GROUPS 4 and a group load on group 6
        // give mNumGroups 6. Other instruction types yield 0 and so never raise it.
        foreach (ZaldetiaInstruction instruction in instructions) {
            if (instruction is ZaldetiaResetInstruction) {
                numBits = instruction.AuxInstructions.GetMaxNumBits();
                if (numBits > NUM_RSTAUX_BITS) {
                    NUM_RSTAUX_BITS = numBits;
                }
            }
            if (instruction is ZaldetiaGroupLoadMemoryInstruction) {
                group = (instruction as ZaldetiaGroupLoadMemoryInstruction).Group;
            } else if (instruction is ZaldetiaGroupClearMemoryInstruction) {
                group = (instruction as ZaldetiaGroupClearMemoryInstruction).Group;
            } else {
                group = 0;
            }
            mNumGroups =  (group > mNumGroups) ? group : mNumGroups;
        }

        // Fixes every group lane at 25 pixels.
        mHeight = mNumGroups * 25;

        Font drawFont = new Font("Arial", 7.0f);

        // Image width is period times resolution. Period 100 at resolution 1000 would need 100000
        // pixels, so it is capped at 65535 and resolution becomes 655.35. Recomputing resolution
        // keeps the aux lanes aligned with the group lanes, because they scale by resolution
        // rather than by the bitmap width.
        int drawWidth = (int)(mFramePeriod * resolution);
        if (drawWidth > 65535) {
            drawWidth = (int)Math.Min(65535, mFramePeriod * resolution);
            resolution = drawWidth / mFramePeriod;
        }
        // Height stacks the group lanes, one text line, and 25 pixels for each reset-aux and
        // memory-aux lane. For example, 4 groups with 12 + 2 aux bits give 100 + text height +
        // 350, capped at 65535. The using block disposes the bitmap once it has been saved.
        using (mBitmap = new Bitmap(drawWidth, Math.Min(65535, mHeight + drawFont.Height + (25 * (NUM_RSTAUX_BITS+NUM_MEMAUX_BITS))))) 
        {
            mGraphics = Graphics.FromImage(mBitmap);
            // Clear to black for white illumination and white for black illumination
            if (doReverse) {
                mGraphics.Clear(Color.White);
                textBrush = new SolidBrush(Color.Black);
            } else {
                mGraphics.Clear(Color.Black);
                textBrush = new SolidBrush(Color.White);
            }

            // From here on, the helpers receive times minus this offset.
            mOffset = start;

            // A negative value becomes 0, so DrawGroupReset paints nothing. DrawGlobalReset still
            // widens a zero width to one pixel.
            if (resetSequenceTime < 0)
            {
                Console.WriteLine("WARNING: RESET_SEQUENCE_TIME is not valid. Group resets will not be drawn.");
                resetSequenceTime = 0;
            }

            double clearSequenceTime = 0;
            if (inputFile.Parameters.ContainsKey("CLEAR_TIME"))
            {
                clearSequenceTime = inputFile.Parameters["CLEAR_TIME"];
            }
            // Only the warning depends on this check. The zero value is passed on, and the clear,
            // set and toggle helpers widen zero widths to one pixel.
            if (clearSequenceTime <= 0)
            {
                Console.WriteLine("WARNING: CLEAR_TIME is not valid. Clear instructions will not be drawn.");
            }

            double groupLoadTime = 0;
            if (inputFile.Parameters.ContainsKey("GROUP_LOAD_TIME"))
            {
                groupLoadTime = inputFile.Parameters["GROUP_LOAD_TIME"];
            }
            // As with CLEAR_TIME, only the warning depends on this check; DrawGroupLoad and
            // DrawFullLoad widen the resulting zero width to one pixel.
            if (groupLoadTime <= 0)
            {
                Console.WriteLine("WARNING: GROUP_LOAD_TIME is not valid. Group loads will not be drawn.");
            }

            double fcresetSequenceTime = 0;
            if (inputFile.Parameters.ContainsKey("FC_RESET_SEQUENCE_TIME")) {
                fcresetSequenceTime = inputFile.Parameters["FC_RESET_SEQUENCE_TIME"];
            }
            // DrawFastClearReset likewise widens a zero width to one pixel.
            if (fcresetSequenceTime <= 0)  {
                Console.WriteLine("WARNING: FC_RESET_SEQUENCE_TIME is not valid. Fast clear resets will not be drawn.");
            }

            // The illumination keys are the intersection of IllumAuxs and IllumRgbs. The loop runs
            // over the smaller table and probes the larger one. For each key, states holds -1 when
            // the colour is off, or otherwise the absolute time it turned on.
            ParameterDictionary states = new ParameterDictionary();
            // rgbs maps each key to the ARGB integer later passed to Color.FromArgb. auxs maps the
            // same key to the reset-aux bit index that switches that colour.
            BitmapDictionary rgbs = new BitmapDictionary();
            BitmapDictionary auxs = new BitmapDictionary();
            if (inputFile.IllumAuxs.Count <= inputFile.IllumRgbs.Count)
            {
                foreach (DictionaryEntry bitmap in inputFile.IllumAuxs)
                {
                    if (inputFile.IllumRgbs.ContainsKey((string)bitmap.Key))
                    {
                        states.Add((string)bitmap.Key, -1);
                        rgbs.Add((string)bitmap.Key, inputFile.IllumRgbs[(string)bitmap.Key]);
                        auxs.Add((string)bitmap.Key, inputFile.IllumAuxs[(string)bitmap.Key]);
                    }
                }
            }
            else
            {
                foreach (DictionaryEntry bitmap in inputFile.IllumRgbs)
                {
                    if (inputFile.IllumAuxs.ContainsKey((string)bitmap.Key))
                    {
                        states.Add((string)bitmap.Key, -1);
                        rgbs.Add((string)bitmap.Key, inputFile.IllumRgbs[(string)bitmap.Key]);
                        auxs.Add((string)bitmap.Key, inputFile.IllumAuxs[(string)bitmap.Key]);
                    }
                }
            }

            // Init aux states
            for (int i = 0; i < instructions.Count; i++) {
                // Seeds each colour's state from the last reset instruction in the list that sets
                // or clears its bit, treating the sequence as repeating. A colour still on at the
                // end starts as lit from time 0, and one that is off starts at -1. IsBitEnabled
                // results other than 0 and 1 leave the state unchanged.
                ZaldetiaInstruction instr = instructions[i];
                if (instr is ZaldetiaResetInstruction) {
                    ZaldetiaResetInstruction rInstr = (ZaldetiaResetInstruction)instr;
                    foreach (DictionaryEntry de in auxs) {
                        int b = (int)de.Value;
                        int state = rInstr.AuxInstructions.IsBitEnabled(b);
                        string k = (string)de.Key;
                        if (state == 0) {
                            states[k] = -1;
                        } else if (state == 1) {
                            states[k] = 0;
                        }
                    }
                }
            }

            // Draw lamp
            IList lp = inputFile.LampPoints;
            // Joins consecutive lamp points with yellow segments; a list with fewer than two
            // points draws nothing.
            for (int i = 0; i < lp.Count - 1; i++)
            {
                double time1 = ((LampWaveformPoint)lp[i]).Time;
                double value1 = ((LampWaveformPoint)lp[i]).Amplitude;
                double value2 = ((LampWaveformPoint)lp[i + 1]).Amplitude;
                double time2 = ((LampWaveformPoint)lp[i + 1]).Time;
                double diff = time2 - time1;

                int x = (int)((double)mBitmap.Width / mFramePeriod * time1);
                int w = (int)((double)mBitmap.Width / mFramePeriod * diff);
                // Amplitude maps to height from the bottom edge, with 1 reaching half the image.
                // For a 500-pixel image, amplitude 1 gives y 250 and 0.5 gives y 375. The x values
                // come from the point times without subtracting mOffset.
                DrawLine(x,
                    (int)(mBitmap.Height - (double)mBitmap.Height / 2 * value1),
                    x + w,
                    (int)(mBitmap.Height - (double)mBitmap.Height / 2 * value2));
            }

            // Reset colors
            for (int i = 0; i < instructions.Count; i++)
            {
                // Walks the resets in order, turning each change of a colour's aux bit into a
                // filled span behind the group lanes. At each change, the colours lit so far are
                // summed and their span is drawn from their last restart to now. Every lit
                // colour's time is then reset to now, so the next span starts here.
                ZaldetiaInstruction instr = instructions[i];
                if (instr is ZaldetiaResetInstruction)
                {
                    ZaldetiaResetInstruction rInstr = (ZaldetiaResetInstruction)instr;
                    foreach (DictionaryEntry de in auxs)
                    {
                        int bit = rInstr.AuxInstructions.IsBitEnabled((int)de.Value);

                        // A lit colour switching off. It is still counted in the sum, so the
                        // closing span includes it. Example: red on at 1 and green on at 3; when
                        // red goes off at 5, red plus green caps to (255,255,0) and a yellow span
                        // from 3 to 5 is drawn.
                        if (bit == 0 && states[(string)de.Key] >= 0)
                        {
                            int r = 0;
                            int g = 0;
                            int b = 0;
                            double lastTime = -1;
                            foreach (DictionaryEntry de2 in rgbs)
                            {
                                // lastTime ends as the on-time of the last matching colour
                                // iterated. With sorted input, every change leaves all lit colours
                                // sharing one time, so this is the common span start.
                                if (states[(string)de2.Key] <= rInstr.AbsoluteTime &&
                                states[(string)de2.Key] >= 0)
                                {
                                    lastTime = states[(string)de2.Key];

                                    Color color = Color.FromArgb(rgbs[(string)de2.Key]);
                                    r += color.R;
                                    g += color.G;
                                    b += color.B;
                                    states[(string)de2.Key] = rInstr.AbsoluteTime;
                                }
                            }
                            states[(string)de.Key] = -1;

                            // Draw color
                            if (lastTime >= 0)
                            {
                                // Channel sums are capped at 255, the largest value Color.FromArgb
                                // accepts per channel.
                                if (r > 255) r = 255;
                                if (g > 255) g = 255;
                                if (b > 255) b = 255;

                                double lastTime2 = rInstr.AbsoluteTime;

                                // Spans ending before the window are skipped. A span that began
                                // before start is clipped to start, and one running past finish is
                                // clipped to finish.
                                if (rInstr.AbsoluteTime >= start && (rInstr.AbsoluteTime <= finish || lastTime <= finish))
                                {
                                    if (rInstr.AbsoluteTime >= start && lastTime < start)
                                    {
                                        lastTime = start;
                                    }
                                    else if (rInstr.AbsoluteTime > finish && lastTime <= finish)
                                    {
                                        lastTime2 = finish;
                                    }
                                    // Draw Rect from absTime to lastTime
                                    int x = (int)((double)mBitmap.Width / mFramePeriod * (lastTime - mOffset));
                                    // Width runs from the span start to lastTime2, which is this
                                    // reset's time unless clipped to finish.
                                    int w = (int)((double)mBitmap.Width / mFramePeriod * (lastTime2 - lastTime));
                                    int y = 0;

                                    DrawRectangle(
                                        y,           //row
                                        x,           //col
                                        w, //width
                                        mHeight,					//height
                                        Color.FromArgb(r, g, b)		//color
                                    );
                                }
                            }
                        }
                        else if (bit == 1 && states[(string)de.Key] < 0)
                        {
                            // A colour switching on. It is still -1, so it is left out of the sum
                            // and the drawn span is the mix from before it turned on. For example,
                            // red lit since 1 gives a red span from 1 to 3 when green turns on at
                            // 3; this colour is then marked lit from now.
                            int r = 0;
                            int g = 0;
                            int b = 0;
                            double lastTime = -1;
                            foreach (DictionaryEntry de2 in rgbs)
                            {
                                if (states[(string)de2.Key] <= rInstr.AbsoluteTime &&
                                    states[(string)de2.Key] >= 0)
                                {
                                    lastTime = states[(string)de2.Key];

                                    Color color = Color.FromArgb(rgbs[(string)de2.Key]);
                                    r += color.R;
                                    g += color.G;
                                    b += color.B;
                                    states[(string)de2.Key] = rInstr.AbsoluteTime;
                                }
                            }
                            states[(string)de.Key] = rInstr.AbsoluteTime;

                            // Draw color
                            if (lastTime >= 0)
                            {
                                if (r > 255) r = 255;
                                if (g > 255) g = 255;
                                if (b > 255) b = 255;

                                double lastTime2 = rInstr.AbsoluteTime;

                                // Same window clipping as the switch-off branch, written as nested
                                // tests.
                                if (rInstr.AbsoluteTime >= start)
                                {
                                    if ((rInstr.AbsoluteTime <= finish) || (lastTime <= finish))
                                    {
                                        if (rInstr.AbsoluteTime >= start && lastTime < start)
                                        {
                                            lastTime = start;
                                        }
                                        else if (rInstr.AbsoluteTime > finish && lastTime <= finish)
                                        {
                                            lastTime2 = finish;
                                        }
                                        // Draw Rect from absTime to lastTime
                                        int x = (int)((double)mBitmap.Width / mFramePeriod * (lastTime - mOffset));
                                        int w = (int)((double)mBitmap.Width / mFramePeriod * (lastTime2 - lastTime));
                                        int y = 0;

                                        DrawRectangle(
                                            y,           //row
                                            x,           //col
                                            w, //width
                                            mHeight,					//height
                                            Color.FromArgb(r, g, b)		//color
                                        );
                                    }
                                }
                            }
                        }
                    }
                }

            }

            // Reset last color
            int lastR = 0;
            int lastG = 0;
            int lastB = 0;
            double lastColorTime = -1;
            // Colours still lit after the last reset form one final span running to finish. They
            // all share the time of the last change, so lastColorTime is that time whichever lit
            // key comes last. If nothing stays lit, or that time lies after finish, no span is
            // drawn.
            foreach (DictionaryEntry de in states)
            {
                if ((double)de.Value >= 0)
                {
                    lastColorTime = states[(string)de.Key];

                    Color color = Color.FromArgb(rgbs[(string)de.Key]);
                    lastR += color.R;
                    lastG += color.G;
                    lastB += color.B;
                }
            }
            // Draw color
            if (lastColorTime >= 0 && lastColorTime <= finish)
            {
                if (lastR > 255) lastR = 255;
                if (lastG > 255) lastG = 255;
                if (lastB > 255) lastB = 255;
                // A span lit before the window is clipped to start.
                if (lastColorTime < start) lastColorTime = start;

                // Draw Rect from absTime to lastTime
                int x = (int)((double)mBitmap.Width / mFramePeriod * (lastColorTime - mOffset));
                // The span runs to the window's end.
                int w = (int)((double)mBitmap.Width / mFramePeriod * (finish - lastColorTime));
                int y = 0;

                DrawRectangle(
                    y,           //row
                    x,           //col
                    w, //width
                    mHeight,					//height
                    Color.FromArgb(lastR, lastG, lastB)		//color
                );
            }



            // Draw rect level instructions backwards
            for (int i = (instructions.Count - 1); i >= 0; i--)
            {
                // Paints memory operations from the last instruction backwards, so an earlier bar
                // is painted over any later one it overlaps.
                ZaldetiaInstruction instr = instructions[i];

                // GlobalClear
                double absTime = instr.AbsoluteTime;
                // continue skips instructions past the window. break stops at the first one before
                // it, since with sorted input every remaining one is earlier still.
                if (absTime > finish) continue;
                if (absTime < start) break;
                if (instr is ZaldetiaGlobalClearMemoryInstruction)
                {
                    DrawGlobalClear(absTime - mOffset, clearSequenceTime);
                }
                else if (instr is ZaldetiaGlobalSetMemoryInstruction)
                {
                    DrawGlobalSet(absTime - mOffset, clearSequenceTime);
                }
                else if (instr is ZaldetiaGlobalTogMemoryInstruction)
                {
                    DrawGlobalTog(absTime - mOffset, clearSequenceTime);
                }
                // GroupLoad
                else if (instr is ZaldetiaGroupLoadMemoryInstruction)
                {
                    // ReverseLookup returns "?" when the bitmap has no name, so the bit number is
                    // shown instead.
                    string desc = inputFile.Bitmaps.ReverseLookup(((ZaldetiaGroupLoadMemoryInstruction)instr).Bit);
                    if (desc == "?")
                    {
                        desc = (instr as ZaldetiaGroupLoadMemoryInstruction).Bit + "";
                    }

                    DrawGroupLoad(absTime - mOffset, groupLoadTime, ((ZaldetiaGroupLoadMemoryInstruction)instr).Group, desc);
                }
                // ExpandedLoad
                else if (instr is ZaldetiaExpandedLoadMemoryInstruction)
                {
                    string desc = inputFile.Bitmaps.ReverseLookup(((ZaldetiaExpandedLoadMemoryInstruction)instr).Bit);
                    if (desc == "?")
                    {
                        desc = (instr as ZaldetiaExpandedLoadMemoryInstruction).Bit + "";
                    }

                    // An expanded load draws one group load per lane, each BlkDly later than the
                    // last. Example: absTime 2, BlkDly 0.1, 3 groups and a nonzero DirFlg give
                    // groups 3, 2, 1 at 2.0, 2.1 and 2.2. DirFlg 0 runs groups 1 to 3 instead.
                    double expandedGroupLoadTime = (instr as ZaldetiaExpandedLoadMemoryInstruction).BlkDly;

                    int dirFlg = (instr as ZaldetiaExpandedLoadMemoryInstruction).DirFlg;
                    if (dirFlg == 0) {
                        for (int j = 1; j <= mNumGroups; j++)
                        {
                            DrawGroupLoad(absTime - mOffset, groupLoadTime, j, desc);
                            // absTime is local to this iteration, so advancing it does not shift
                            // later instructions.
                            absTime += expandedGroupLoadTime;
                        }
                    } else {
                        for (int j = mNumGroups; j > 0; j--)
                        {
                            DrawGroupLoad(absTime - mOffset, groupLoadTime, j, desc);
                            absTime += expandedGroupLoadTime;
                        }
                    }
                }
                // FullLoad
                else if (instr is ZaldetiaFullLoadMemoryInstruction)
                {
                    string desc = inputFile.Bitmaps.ReverseLookup(((ZaldetiaFullLoadMemoryInstruction)instr).Bit);
                    if (desc == "?")
                    {
                        desc = (instr as ZaldetiaFullLoadMemoryInstruction).Bit + "";
                    }

                   // Full loads and full pattern loads share the same staircase drawing.
                   DrawFullLoad(absTime - mOffset, groupLoadTime, desc);
                }
                // FullPatternLoad
                else if (instr is ZaldetiaFullPatternLoadMemoryInstruction)
                {
                    string desc = inputFile.Bitmaps.ReverseLookup(((ZaldetiaFullPatternLoadMemoryInstruction)instr).Bit);
                    if (desc == "?")
                    {
                        desc = (instr as ZaldetiaFullPatternLoadMemoryInstruction).Bit + "";
                    }

                    DrawFullLoad(absTime - mOffset, groupLoadTime, desc);
                }
                // GroupLoadWithEmbeddedClear
                else if (instr is ZaldetiaGroupLoadWithEmbeddedClearMemoryInstruction)
                {
                    string desc = inputFile.Bitmaps.ReverseLookup(((ZaldetiaGroupLoadWithEmbeddedClearMemoryInstruction)instr).Bit);
                    if (desc == "?")
                    {
                        desc = (instr as ZaldetiaGroupLoadWithEmbeddedClearMemoryInstruction).Bit + "";
                    }

                    DrawGroupLoadWithClear(absTime - mOffset, groupLoadTime,
                        ((ZaldetiaGroupLoadWithEmbeddedClearMemoryInstruction)instr).Group, desc);
                }
                // GroupClear
                else if (instr is ZaldetiaGroupClearMemoryInstruction)
                {
                    // Each group gets an equal share of CLEAR_TIME: 40 over 4 groups gives a
                    // 10-unit bar per group.
                    DrawGroupClear(absTime - mOffset, clearSequenceTime / mNumGroups,
                        ((ZaldetiaGroupClearMemoryInstruction)instr).Group);
                }
                // GroupSet
                else if (instr is ZaldetiaGroupSetMemoryInstruction)
                {
                    DrawGroupSet(absTime - mOffset, clearSequenceTime / mNumGroups,
                        ((ZaldetiaGroupSetMemoryInstruction)instr).Group);
                }
                // GroupTog
                else if (instr is ZaldetiaGroupTogMemoryInstruction)
                {
                    DrawGroupTog(absTime - mOffset, clearSequenceTime / mNumGroups,
                        ((ZaldetiaGroupTogMemoryInstruction)instr).Group);
                }
            }

            // Draw overlap instructions backwards
            for (int i = (instructions.Count - 1); i >= 0; i--)
            {
                // A second backward pass, so resets are painted over every memory bar from the
                // first pass.
                ZaldetiaInstruction instr = instructions[i];
                double absTime = instr.AbsoluteTime;

                if (absTime > finish) continue;
                if (absTime < start) break;
                // Partial Group reset
                if (instr is ZaldetiaGroupResetInstruction)
                {
                    // LOAD_MULTIPLIER is read without a ContainsKey check and cast to int for
                    // every group reset drawn.
                    DrawGroupReset(absTime - mOffset, resetSequenceTime, (instr as ZaldetiaGroupResetInstruction).Group, (int)inputFile.Parameters["LOAD_MULTIPLIER"]);
                }
                // global reset
                else if (instr is ZaldetiaGlobalResetInstruction)
                {
                    DrawGlobalReset(absTime - mOffset, resetSequenceTime);
                }
                // gc+ reset
                else if (instr is ZaldetiaGlobalClearPlusResetInstruction)
                {
                    DrawGlobalClearPlusReset(absTime - mOffset, clearSequenceTime);
                }
                // fc reset
                else if (instr is ZaldetiaFastClearResetInstruction)
                {
                    DrawFastClearReset(absTime - mOffset, fcresetSequenceTime, ((ZaldetiaFastClearResetInstruction)instr).Group);
                }
                // expanded group reset
                else if (instr is ZaldetiaExpandedResetInstruction)
                {
                    // An expanded reset draws one group reset per lane, each BlkDly later, with
                    // DirFlg choosing ascending or descending group order as in the expanded load.
                    double expandedResetSequenceTime = (instr as ZaldetiaExpandedResetInstruction).BlkDly;

                    int dirFlg = (instr as ZaldetiaExpandedResetInstruction).DirFlg;
                    if (dirFlg == 0) {
                        for (int j = 1; j <= mNumGroups; j++) {
                            DrawGroupReset(absTime - mOffset, resetSequenceTime, j, (int)inputFile.Parameters["LOAD_MULTIPLIER"]);
                            absTime += expandedResetSequenceTime;
                        }
                    } else {
                        for (int j = mNumGroups; j > 0; j--) {
                            DrawGroupReset(absTime - mOffset, resetSequenceTime, j, (int)inputFile.Parameters["LOAD_MULTIPLIER"]);
                            absTime += expandedResetSequenceTime;
                        }
                    }
                }
            }

            // Draw RST Aux

            int[] lastValues = new int[NUM_RSTAUX_BITS];
            int t;
            for (t = 0; t < NUM_RSTAUX_BITS; t++) {
                lastValues[t] = 0;
            }

            // Aux lanes come from pairs of consecutive resets that carry aux data: each bit
            // enabled in the earlier reset gets a yellow bar in lane r (y = mHeight + r*25) up to
            // the next. The walk starts after the first such reset and wraps around the list with
            // modulo. It ends once it returns to that reset, so the last pair runs from the last
            // aux-bearing reset to the first.
            int firstRstAuxIndex = -1;
            int rstIndex = -1;
            for (int c = 0; c < instructions.Count; c++) {
                if (instructions[c] is ZaldetiaResetInstruction && instructions[c].AuxInstructions.Count > 0) {
                    firstRstAuxIndex = rstIndex = c;
                    for (t = 0; t < NUM_RSTAUX_BITS; t++) {
                        // These are the first aux-bearing reset's bits, which serve as the
                        // previous values for the first pair.
                        lastValues[t] = instructions[c].AuxInstructions.IsBitEnabled(t);
                    }
                    break;
                }
            }
            // If no reset carries aux data, these lanes stay empty.
            if (firstRstAuxIndex != -1) {
                bool lastRead = false;
                int startReset = (firstRstAuxIndex + 1) % instructions.Count;
                int x, y, x2, w;
                // lastRead is set before the final index is processed, so the wrap back to the
                // first aux-bearing reset is still handled.
                while (!lastRead) {
                    if (startReset == firstRstAuxIndex) {
                        lastRead = true;
                    }

                    if (instructions[startReset] is ZaldetiaResetInstruction && instructions[startReset].AuxInstructions.Count > 0) {
                        for (int r = 0; r < NUM_RSTAUX_BITS; r++) {
                            // A later slot holding an earlier time marks the wrap pair, so the bar
                            // is split into previous-to-right-edge and left-edge-to-current.
                            // Example: resolution 100, offset 0, width 1000, previous at 9 and
                            // first at 1 give bars at x 900 w 100 and x 0 w 100.
                            if (instructions[rstIndex].AbsoluteTime > instructions[startReset].AbsoluteTime) {
                                if (lastValues[r] == 1) {
                                    y = mHeight + r * 25;
                                    // Only this start column is rounded with + 0.5; the other
                                    // columns truncate.
                                    x = (int)(((instructions[rstIndex].AbsoluteTime - mOffset) * resolution) + 0.5);
                                    x2 = mBitmap.Width;
                                    w = x2 - x;
                                    if (w < 1) w = 1;
                                    DrawRectangle(y, x, w, 25, Color.Yellow);

                                    y = mHeight + r * 25;
                                    x = 0;
                                    x2 = (int)((instructions[startReset].AbsoluteTime - mOffset) * resolution);
                                    w = x2 - x;
                                    if (w < 1) w = 1;
                                    DrawRectangle(y, x, w, 25, Color.Yellow);
                                }
                            } else {
                                // Ordinary pair: resolution 100, offset 0, previous at 2 and next
                                // at 3.5 give x 200 and w 150. With only one aux-bearing reset,
                                // the pair is that reset with itself, so w is 0 and is widened to
                                // one pixel.
                                if (lastValues[r] == 1) {
                                    x = (int)(((instructions[rstIndex].AbsoluteTime - mOffset) * resolution));
                                    y = mHeight + r * 25;
                                    x2 = (int)(((instructions[startReset].AbsoluteTime - mOffset) * resolution));
                                    w = x2 - x;
                                    if (w < 1) w = 1;
                                    DrawRectangle(y, x, w, 25, Color.Yellow);
                                }
                            }
                        }

                        // The current reset's bits become the previous values for the next pair.
                        for (t = 0; t < NUM_RSTAUX_BITS; t++) {
                            lastValues[t] = instructions[startReset].AuxInstructions.IsBitEnabled(t);
                        }

                        rstIndex = startReset;
                    }

                    startReset = (startReset + 1) % instructions.Count;
                }
            }

            // Draw RST Aux Text

            lastValues = new int[NUM_RSTAUX_BITS];
            // lastWrittens[r] is true when bit r was off in the previous pair, or at the start.
            // Only the first span of each run of enabled pairs is labelled with the bit index.
            bool[] lastWrittens = new bool[NUM_RSTAUX_BITS];
            for (t = 0; t < NUM_RSTAUX_BITS; t++) {
                lastValues[t] = 0;
                lastWrittens[t] = true;
            }

            firstRstAuxIndex = -1;
            rstIndex = -1;
            for (int c = 0; c < instructions.Count; c++) {
                if (instructions[c] is ZaldetiaResetInstruction && instructions[c].AuxInstructions.Count > 0) {
                    firstRstAuxIndex = rstIndex = c;
                    for (t = 0; t < NUM_RSTAUX_BITS; t++) {
                        lastValues[t] = instructions[c].AuxInstructions.IsBitEnabled(t);
                    }
                    break;
                }
            }
            if (firstRstAuxIndex != -1) {
                bool lastRead = false;
                int startReset = (firstRstAuxIndex + 1) % instructions.Count;
                while (!lastRead) {
                    if (startReset == firstRstAuxIndex) {
                        lastRead = true;
                    }

                    if (instructions[startReset] is ZaldetiaResetInstruction && instructions[startReset].AuxInstructions.Count > 0) {
                        for (int r = 0; r < NUM_RSTAUX_BITS; r++) {
                            // In the wrap case the run-start label stays conditional, but a label
                            // at x 0 is always drawn for the part continuing from the left edge.
                            if (instructions[rstIndex].AbsoluteTime > instructions[startReset].AbsoluteTime) {
                                if (lastValues[r] == 1) {
                                    int y = mHeight + r * 25;
                                    int x = (int)(((instructions[rstIndex].AbsoluteTime - mOffset) * resolution) + 0.5);

                                    if (lastWrittens[r]) {
                                        Font font = new Font("Arial", 7.0f);
                                        // Labels use a black brush whatever doReverse chose,
                                        // placed one text line below the lane top.
                                        mGraphics.DrawString(r.ToString(), font, Brushes.Black, x, y + font.Height);
                                    }

                                    y = mHeight + r * 25;
                                    x = 0;

                                    Font font2 = new Font("Arial", 7.0f);
                                    mGraphics.DrawString(r.ToString(), font2, Brushes.Black, x, y + font2.Height);

                                    lastWrittens[r] = false;
                                } else {
                                    lastWrittens[r] = true;
                                }
                            } else {
                                if (lastValues[r] == 1) {
                                    int x = (int)(((instructions[rstIndex].AbsoluteTime - mOffset) * resolution));
                                    int y = mHeight + r * 25;

                                    if (lastWrittens[r]) {
                                        Font font = new Font("Arial", 7.0f);
                                        mGraphics.DrawString(r.ToString(), font, Brushes.Black, x, y + font.Height);

                                    }
                                    lastWrittens[r] = false;
                                } else {
                                    lastWrittens[r] = true;
                                }
                            }
                        }

                        for (t = 0; t < NUM_RSTAUX_BITS; t++) {
                            lastValues[t] = instructions[startReset].AuxInstructions.IsBitEnabled(t);
                        }

                        rstIndex = startReset;
                    }

                    startReset = (startReset + 1) % instructions.Count;
                }
            }

            // Memory-aux lanes sit 12 pixels below the reset-aux lanes: mHeight 100, 12 reset bits
            // and r = 1 give y = 100 + 13*25 + 12 = 437.
            int y_offset = 12;
            // Memory-aux bars are orange, where reset-aux bars are yellow.
            Color defaultColor = Color.Orange;

            // Init MEM info vars
            int[] lastMemValues = new int[NUM_MEMAUX_BITS];
            bool[] lastMemWrittens = new bool[NUM_MEMAUX_BITS];

            int firstMemAuxIndex = firstRstAuxIndex = -1;
            rstIndex = -1;

            // Same pair walk as the reset-aux bars, over memory instructions that carry aux data,
            // showing only bits 0 and 1.
            for (int j = 0; j < instructions.Count; j++) {
                if (instructions[j] is ZaldetiaMemoryInstruction && instructions[j].AuxInstructions.Count > 0) {
                    firstMemAuxIndex = firstRstAuxIndex = rstIndex = j;
                    for (t = 0; t < NUM_MEMAUX_BITS; t++) {
                        lastMemValues[t] = instructions[j].AuxInstructions.IsBitEnabled(t);
                    }
                    break;
                }
            }
            // The walk keys on firstRstAuxIndex, which the search above sets to the same index as
            // firstMemAuxIndex.
            if (firstRstAuxIndex != -1) {
                bool lastRead = false;
                int startReset = (firstRstAuxIndex + 1) % instructions.Count;
                int x, y, x2, w;
                while (!lastRead) {
                    if (startReset == firstRstAuxIndex) {
                        lastRead = true;
                    }

                    if (instructions[startReset] is ZaldetiaMemoryInstruction && instructions[startReset].AuxInstructions.Count > 0) {
                        for (int r = 0; r < NUM_MEMAUX_BITS; r++) {
                            if (instructions[rstIndex].AbsoluteTime > instructions[startReset].AbsoluteTime) {
                                if (lastMemValues[r] == 1) {
                                    y = mHeight + (r + NUM_RSTAUX_BITS) * 25 + y_offset;
                                    x = (int)(((instructions[rstIndex].AbsoluteTime - mOffset) * resolution) + 0.5);
                                    x2 = mBitmap.Width;
                                    w = x2 - x;
                                    if (w < 1) w = 1;
                                    DrawRectangle(y, x, w, 25, defaultColor);

                                    y = mHeight + (r + NUM_RSTAUX_BITS) * 25 + y_offset;
                                    x = 0;
                                    x2 = (int)((instructions[startReset].AbsoluteTime - mOffset) * resolution);
                                    w = x2 - x;
                                    if (w < 1) w = 1;
                                    DrawRectangle(y, x, w, 25, defaultColor);
                                }
                            } else {
                                if (lastMemValues[r] == 1) {
                                    x = (int)(((instructions[rstIndex].AbsoluteTime - mOffset) * resolution));
                                    y = mHeight + (r + NUM_RSTAUX_BITS) * 25 + y_offset;
                                    x2 = (int)(((instructions[startReset].AbsoluteTime - mOffset) * resolution));
                                    w = x2 - x;
                                    if (w < 1) w = 1;
                                    DrawRectangle(y, x, w, 25, defaultColor);
                                }
                            }
                        }

                        for (t = 0; t < NUM_MEMAUX_BITS; t++) {
                            lastMemValues[t] = instructions[startReset].AuxInstructions.IsBitEnabled(t);
                        }

                        rstIndex = startReset;
                    }
                    startReset = (startReset + 1) % instructions.Count;
                }
            }

            // Memory-aux labels follow the same run-start rule as the reset-aux labels, using
            // fresh arrays.
            lastMemValues = new int[NUM_MEMAUX_BITS];

            lastMemWrittens = new bool[NUM_MEMAUX_BITS];
            for (int i = 0; i < NUM_MEMAUX_BITS; i++) {
                lastMemWrittens[i] = true;
            }

            firstMemAuxIndex = -1;
            rstIndex = -1;
            for (int c = 0; c < instructions.Count; c++) {
                if (instructions[c] is ZaldetiaMemoryInstruction && instructions[c].AuxInstructions.Count > 0) {
                    firstMemAuxIndex = rstIndex = c;
                    for (int i = 0; i < NUM_MEMAUX_BITS; i++) {
                        lastMemValues[i] = instructions[c].AuxInstructions.IsBitEnabled(i);
                    }
                    break;
                }
            }
            if (firstMemAuxIndex != -1) {
                bool lastRead2 = false;
                int startIndex = (firstMemAuxIndex + 1) % instructions.Count;
                int x, y;
                while (!lastRead2) {
                    if (startIndex == firstMemAuxIndex) {
                        lastRead2 = true;
                    }

                    if (instructions[startIndex] is ZaldetiaMemoryInstruction && instructions[startIndex].AuxInstructions.Count > 0) {
                        for (int r = 0; r < NUM_MEMAUX_BITS; r++) {
                            if (instructions[rstIndex].AbsoluteTime > instructions[startIndex].AbsoluteTime) {
                                if (lastMemValues[r] == 1) {
                                    y = mHeight + (r + NUM_RSTAUX_BITS) * 25 + y_offset;
                                    x = (int)(((instructions[rstIndex].AbsoluteTime - mOffset) * resolution) + 0.5);

                                    if (lastMemWrittens[r]) {
                                        Font font = new Font("Arial", 7.0f);
                                        mGraphics.DrawString(r.ToString(), font, Brushes.Black, x, y + font.Height);
                                    }

                                    y = mHeight + (r + NUM_RSTAUX_BITS) * 25 + y_offset;
                                    x = 0;

                                    Font font2 = new Font("Arial", 7.0f);
                                    mGraphics.DrawString(r.ToString(), font2, Brushes.Black, x, y + font2.Height);

                                    lastMemWrittens[r] = false;
                                } else {
                                    lastMemWrittens[r] = true;
                                }
                            } else {
                                if (lastMemValues[r] == 1) {
                                    x = (int)(((instructions[rstIndex].AbsoluteTime - mOffset) * resolution));
                                    y = mHeight + (r + NUM_RSTAUX_BITS) * 25 + y_offset;

                                    if (lastMemWrittens[r]) {
                                        Font font = new Font("Arial", 7.0f);
                                        mGraphics.DrawString(r.ToString(), font, Brushes.Black, x, y + font.Height);
                                    }
                                    lastMemWrittens[r] = false;
                                } else {
                                    lastMemWrittens[r] = true;
                                }
                            }
                        }

                        for (int r = 0; r < NUM_MEMAUX_BITS; r++) {
                            lastMemValues[r] = instructions[startIndex].AuxInstructions.IsBitEnabled(r);
                        }

                        rstIndex = startIndex;
                    }

                    startIndex = (startIndex + 1) % instructions.Count;
                }
            }

            // Saving must happen before the using block disposes the bitmap; the Graphics is
            // released afterwards.
            SavePngImage(filename);
            mGraphics.Dispose();
        }
    }
}
