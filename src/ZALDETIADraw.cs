/*
 * Command-line entry point that turns a .inp file and its matching .mem and .rst files into a PNG
 * timing drawing. Main parses options from every argument except the last, which is always the
 * input path, and then checks that all three files exist. Latency parameters from the input file
 * shift the memory instructions, and the reset and memory instructions are then merged into one
 * sorted collection. When no end time is given, it is derived from the frame or sequence rate.
 * ZaldetiaSequenceDrawing then renders that window to a PNG named after the input. Main returns 0
 * on success or after printing usage, and 1 on errors.
 */
using System;
using System.IO;
using System.Globalization;
using System.Text.RegularExpressions;
using cyrivik;

class ZALDETIADraw
{
	[STAThread]
	static int Main(string[] args)
	{
		String separator = "".PadRight(79,'-') + '\n';
		String title = '\n' + separator + "ZALDETIA Draw (v3.0.1)\n" + separator + '\n';
        String usage = '\n' + separator + 
            "ZALDETIA Draw (v3.0.1)\n" + separator +
            "Usage: cyrivik.exe [options] <*.inp>\n" +
            "\nOptional Arguments:\n\n" + 
            "-rel2inp  : Indicate that input include paths are relative to the input file's\n          : location. By default, include paths are considered relative to the\n          : executable's location.\n" + 
            "-s:time   : The time drawing should begin in microseconds. Default is the\n          : the begin time of the first instruction.\n" + 
            "-e:time   : The time drawing should end in microseconds. The default is one\n          : frame period beyond the first instruction.\n" + 
	    "-res:res  : The resolution of the drawing in horizontal pixels per us.\n          : Default is 4.\n" +					
            "-revbw    : Reverse black and white. Useful for saving ink when printing.\n" +
            "-memrst:f : Base filename for memory and reset files \n" +
	    "          : Use this option when mem/rst filename differs from inp filename.\n" + 
	    "          : e.g. use '-memrst:f' for f.mem, f.rst\n";

		String[] help_args = {"-h","-help","--help"};
		
		Boolean rel2inp = false;
		String path = "";

		String RST_MEM_FILENAME = "";

		double cmdline_start = 0;
		double cmdline_end = -1;
		Boolean timeSpecified = false;
		Boolean endSpecified = false;
		double resolution = 4;
		Boolean bandw = false;


		// Finds the first signed decimal anywhere in the text, so "-s:12.5us" yields 12.5. A
		// leading sign is kept, so "-s:-3" gives -3, which the start check below rejects.
		Regex doubleRegex = new Regex(@"[+-]?([0-9]+\.[0-9]*|\.[0-9]+|[0-9]+)");

		// With no arguments at all, only the usage text is shown and the exit code is 0.
		if(args.Length == 0)
		{
			System.Console.WriteLine(usage);
			return 0;
		}

		System.Console.WriteLine(title);

		// Walks from the second-to-last argument down to the first, so the last argument is never
		// read as an option. When an option repeats, the leftmost copy is processed last and wins:
		// "-s:5 -s:10 a.inp" starts at 5. A help flag given as the only argument is therefore
		// taken as the input path.
		for(int i=args.Length-2;i>=0;i--)
		{
			String arg = args[i];
			
			if((arg == help_args[0]) || (arg == help_args[1]) || (arg == help_args[2]))
			{
				System.Console.WriteLine(usage);
				return 0;
			}
			else if(arg == "-rel2inp")
			{
				rel2inp = true;
			}
			else if((arg.Length >= "-s:".Length) && (arg.Substring(0,"-s:".Length) == "-s:"))
			{
				timeSpecified = true;
				// The text after "-s:" only has to contain a number; anything around the first
				// match is ignored.
				String begin = arg.Substring("-s:".Length);
				if(doubleRegex.IsMatch(begin))
				{
					cmdline_start = double.Parse(doubleRegex.Match(begin).Value, CultureInfo.InvariantCulture);
				}
				else
				{
					System.Console.WriteLine("ERROR: Could not deduce start time from argument.");
					return 1;
				}
			}
			else if((arg.Length >= "-e:".Length) && (arg.Substring(0,"-e:".Length) == "-e:"))
			{
				// -e also sets timeSpecified, so the range check below runs even without -s and
				// compares against a start of 0.
				timeSpecified = true;
				endSpecified = true;
				String end = arg.Substring("-e:".Length);
				if(doubleRegex.IsMatch(end))
				{
					end = doubleRegex.Match(end).Value;
					cmdline_end = double.Parse(end, CultureInfo.InvariantCulture);
				}
				else
				{
					System.Console.WriteLine("ERROR: Could not deduce end time from argument.");
					return 1;
				}

			}
			else if((arg.Length >= "-res:".Length) && (arg.Substring(0,"-res:".Length) == "-res:"))
			{
				// Unlike -s and -e, the whole remainder is handed to double.Parse with no number
				// extraction.
				resolution = double.Parse(arg.Substring("-res:".Length), CultureInfo.InvariantCulture);
			}
            else if((arg.Length >= "-memrst:".Length) && (arg.Substring(0,"-memrst:".Length) == "-memrst:"))
			{
				// Base name for both the .mem and .rst files. A relative base resolves against the
				// working directory, not the input file's folder.
				RST_MEM_FILENAME = arg.Substring("-memrst:".Length);
                  System.Console.WriteLine("-memrst: = " + RST_MEM_FILENAME);
			}
			else if(arg == "-revbw")
			{
                  bandw = true;
			}
            else
			{
				System.Console.WriteLine("WARNING: Unrecognized option. (" + arg + ")");
			}
		}
		// Checked after the loop, so a zero or negative -res falls back to 4 px/us wherever it
		// appeared.
		if(resolution <= 0)
		{
			System.Console.WriteLine("WARNING: Resolution must be > 0 px/us. Defaulting to 4 px/us.");
			resolution = 4;
		}

		// Without -e, the end is worked out below as one frame after the start, which is 0
		// without -s.
		if(timeSpecified)
		{
			if((endSpecified && (cmdline_end <= cmdline_start)) || (cmdline_start < 0) || (endSpecified && (cmdline_end < 0)))
			{
				System.Console.WriteLine("ERROR: Invalid start to finish.");
				return 1;
			}
		}

		path = args[args.Length-1];
		
		// The extension is compared with != , so only a lowercase ".inp" is accepted.
		if(Path.GetExtension(path) != ".inp")
		{
			System.Console.WriteLine("ERROR: Input file not specified.");
			return 1;
		}

		// For example, "data/run.inp" gives "data/run.mem" and "data/run.rst"; with -memrst:base
		// they become "base.mem" and "base.rst".
		String MEM_FILENAME = path.Substring(0, path.LastIndexOf('.')) + ".mem";
                if(RST_MEM_FILENAME != "") {
                    MEM_FILENAME = RST_MEM_FILENAME + ".mem";
                }

		String RST_FILENAME = path.Substring(0, path.LastIndexOf('.')) + ".rst";   
                if(RST_MEM_FILENAME != "") {
                    RST_FILENAME = RST_MEM_FILENAME + ".rst";
                }


		System.Console.WriteLine("Inp filename = " + path);
		System.Console.WriteLine("Mem filename = " + MEM_FILENAME);
		System.Console.WriteLine("Rst filename = " + RST_FILENAME);

		// All three files must exist before any of them is opened; the first missing one is
		// reported and the run exits with 1.
		if(!File.Exists(path))
		{
			System.Console.WriteLine("ERROR: File not found. (" + path + ')');
			return 1;
		}
		if(!File.Exists(RST_FILENAME))
		{
			System.Console.WriteLine("ERROR: File not found. (" + RST_FILENAME + ')');
			return 1;
		}

		if(!File.Exists(MEM_FILENAME))
		{
			System.Console.WriteLine("ERROR: File not found. (" + MEM_FILENAME + ')');
			return 1;
		}

		ZaldetiaInputFile inputFile = new ZaldetiaInputFile(path,rel2inp);

		double CLEAR_LATENCY = 0;
		double MEMORY_LATENCY = 0;

		// A missing latency defaults to 0, which leaves the matching instructions at their file
		// times.
		if(inputFile.Parameters.ContainsKey("CLEAR_LATENCY"))
		{
			CLEAR_LATENCY = inputFile.Parameters["CLEAR_LATENCY"];
		}
		else
		{
			System.Console.WriteLine("WARNING: CLEAR_LATENCY not defined in the input file...defaulting to zero.");
		}

		if(inputFile.Parameters.ContainsKey("MEMORY_LATENCY"))
		{
			MEMORY_LATENCY = inputFile.Parameters["MEMORY_LATENCY"];
		}
		else
		{
			System.Console.WriteLine("WARNING: MEMORY_LATENCY not defined in the input file...defaulting to zero.");
		}

		// The shifts are applied to the memory instructions before the merge below, so the merged
		// collection holds the shifted times.
		ZaldetiaMemoryInstructionFile memFile = new ZaldetiaMemoryInstructionFile(MEM_FILENAME);
		memFile.Parse();
		foreach(ZaldetiaInstruction inst in memFile.ZaldetiaMemoryInstructions)
		{
			if((inst is ZaldetiaGlobalClearMemoryInstruction)
				|| (inst is ZaldetiaGroupClearMemoryInstruction)
				|| (inst is ZaldetiaGlobalSetMemoryInstruction)
				|| (inst is ZaldetiaGroupSetMemoryInstruction))
			{
				// Clear and set instructions shift by CLEAR_LATENCY; the loads and toggles listed
				// below shift by MEMORY_LATENCY. Other types stay unshifted.
				inst.AbsoluteTime += CLEAR_LATENCY;
			}
			else if((inst is ZaldetiaGroupLoadMemoryInstruction)
				|| (inst is ZaldetiaGroupLoadWithEmbeddedClearMemoryInstruction))
			{
				inst.AbsoluteTime += MEMORY_LATENCY;
			}
			else if((inst is ZaldetiaExpandedLoadMemoryInstruction)
				|| (inst is ZaldetiaFullLoadMemoryInstruction) || (inst is ZaldetiaGlobalTogMemoryInstruction) || (inst is ZaldetiaGroupTogMemoryInstruction))
			{
				inst.AbsoluteTime += MEMORY_LATENCY;
			}
		}

		ZaldetiaResetInstructionFile resetInstructionFile = new ZaldetiaResetInstructionFile(RST_FILENAME);


		// Resets are appended first and memory instructions after them. Sort then reorders the
		// whole list using the instructions' own comparison.
		ZaldetiaInstructionCollection instructions = new ZaldetiaInstructionCollection();
		instructions.Add(resetInstructionFile.ZaldetiaResetInstructions);
		instructions.Add(memFile.ZaldetiaMemoryInstructions);
		instructions.Sort();


		// With FRAME_RATE 60, the end is 1e6/60 ≈ 16666.7 µs after the start. Without FRAME_RATE,
		// SEQ_RATE 240 and SEQ_REPEAT 4 give the same rate of 60 and the same end. If neither
		// source is present, the run exits with 1.
		if(!endSpecified)
		{
			if(!inputFile.Parameters.ContainsKey("FRAME_RATE"))
			{
				if((!inputFile.Parameters.ContainsKey("SEQ_RATE")) || (!inputFile.Parameters.ContainsKey("SEQ_REPEAT")))
				{
					System.Console.WriteLine("ERROR: Cannot deduce drawing time. Frame rate not specified.");
					return 1;
				}
			}

			if(!inputFile.Parameters.ContainsKey("FRAME_RATE"))
			{
				cmdline_end = (1.0e6/(inputFile.Parameters["SEQ_RATE"]/inputFile.Parameters["SEQ_REPEAT"]))+ cmdline_start;
			}
			else
			{
				cmdline_end = (1.0e6/(inputFile.Parameters["FRAME_RATE"]))+ cmdline_start;
			}

		}
		
		// The PNG always takes the input file's folder and name, even when -memrst points
		// elsewhere.
		String outputFilename = path.Substring(0, path.LastIndexOf('.')) + ".png";


		// RESET_SEQUENCE_TIME is optional and is 0 when absent.
		double reset_seq_width = (inputFile.Parameters.ContainsKey("RESET_SEQUENCE_TIME"))?inputFile.Parameters["RESET_SEQUENCE_TIME"]:0;
		ZaldetiaSequenceDrawing sequenceDrawing = new ZaldetiaSequenceDrawing();
		sequenceDrawing.Draw(instructions,inputFile,reset_seq_width,outputFilename,cmdline_start,cmdline_end,resolution,bandw);
		
		return 0;
	}
}
