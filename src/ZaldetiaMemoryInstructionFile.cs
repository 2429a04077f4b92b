/*
 * Turns the text of a memory-instruction file into a ZaldetiaMemoryInstructionCollection in file
 * order. The path constructor loads the raw text. Parse then normalizes line endings and drops
 * lines starting with '.', after which FillMemoryArray matches each remaining line against one
 * regex and builds an instruction object per opcode. Times may be absolute or relative to the
 * previous timed instruction, and a time that goes backwards ends parsing. smsk and tmsk lines
 * never become instructions of their own; they collect in a pending AuxInstructionCollection that
 * is handed to the next timed instruction.
 */
using System;
using System.IO;
using System.Globalization;
using System.Text.RegularExpressions;
using cyrivik;

/// <summary>
/// Parses a text file of timed display-memory instructions into an ordered
/// ZaldetiaMemoryInstructionCollection. Call Parse after construction; the path constructor only
/// reads the text.
/// </summary>
public class ZaldetiaMemoryInstructionFile
{
	#region Private Instance Variables

	/// <summary>
	/// Holds the raw file text until StripCommentsAndClean replaces it with the normalized form
	/// that FillMemoryArray reads.
	/// </summary>
	private string                      mMemoryInstructionText;
	/// <summary>
	/// Only the path constructor creates this collection, so an instance built with the
	/// parameterless constructor exposes null here even after Parse.
	/// </summary>
	private ZaldetiaMemoryInstructionCollection  mMemoryInstructions;
	
	#endregion
	#region Public Properties

	/// <summary>
	/// Returns the live collection that Parse appends to. Nothing clears it, so a second Parse call
	/// appends the same instructions again after the first set.
	/// </summary>
	public ZaldetiaMemoryInstructionCollection ZaldetiaMemoryInstructions
	{
		get
		{
			return this.mMemoryInstructions;
		}
	}
	
	#endregion
	#region Private Instance Methods
	
	private void FillMemoryArray()
	{
		// The pattern has one alternative per opcode, each anchored with ^ under Multiline so a
		// match starts at a line start. Time accepts an optional sign and forms such as 12, 12.,
		// .5 or -3.25. The comment after ';' is captured only when a newline follows it, so on a
		// final line without one Comment stays empty. Each opcode must be followed by a blank,
		// which stops ldb from matching ldbc and ld from matching ldb. The last alternative
		// catches any other non-empty line that ends in a newline.
		Regex memInstPattern = new Regex("^[ \\t]*(?<LoadType>ldb)[ \\t]+(?<Time>[+-]?(\\d+\\.\\d*|\\.\\d+|\\d+))[ \\t]*,[ \\t]*(?<Bitplane>\\d+)[ \\t]*,[ \\t]*(?<Group>\\d+)[ \\t]*(;((?<Comment>.*)\\n))?" +
			"|^[ \\t]*(?<LoadType>ld)[ \\t]+(?<Time>[+-]?(\\d+\\.\\d*|\\.\\d+|\\d+))[ \\t]*,[ \\t]*(?<Bitplane>\\d+)[ \\t]*(;((?<Comment>.*)\\n))?" +
			"|^[ \\t]*(?<LoadType>xld)[ \\t]+(?<Time>[+-]?(\\d+\\.\\d*|\\.\\d+|\\d+))[ \\t]*,[ \\t]*(?<Bitplane>\\d+)[ \\t]*,[ \\t]*(?<BlkDly>(\\d+\\.\\d*|\\.\\d+|\\d+))[ \\t]*,[ \\t]*(?<Dir>\\d)[ \\t]*(;((?<Comment>.*)\\n))?"+
			"|^[ \\t]*(?<LoadType>pldb)[ \\t]+(?<Time>[+-]?(\\d+\\.\\d*|\\.\\d+|\\d+))[ \\t]*,[ \\t]*(?<Bitplane>\\d+)[ \\t]*,[ \\t]*(?<Group>\\d+)[ \\t]*(;((?<Comment>.*)\\n))?" +
			"|^[ \\t]*(?<LoadType>pld)[ \\t]+(?<Time>[+-]?(\\d+\\.\\d*|\\.\\d+|\\d+))[ \\t]*,[ \\t]*(?<Bitplane>\\d+)[ \\t]*(;((?<Comment>.*)\\n))?" +
			"|^[ \\t]*(?<LoadType>ldbc)[ \\t]+(?<Time>[+-]?(\\d+\\.\\d*|\\.\\d+|\\d+))[ \\t]*,[ \\t]*(?<Bitplane>\\d+)[ \\t]*,[ \\t]*(?<Group>\\d+)[ \\t]*(;((?<Comment>.*)\\n))?" +
			"|^[ \\t]*(?<LoadType>clr)[ \\t]+(?<Time>[+-]?(\\d+\\.\\d*|\\.\\d+|\\d+))[ \\t]*(;((?<Comment>.*)\\n))?" +
			"|^[ \\t]*(?<LoadType>set)[ \\t]+(?<Time>[+-]?(\\d+\\.\\d*|\\.\\d+|\\d+))[ \\t]*(;((?<Comment>.*)\\n))?" +
			"|^[ \\t]*(?<LoadType>tog)[ \\t]+(?<Time>[+-]?(\\d+\\.\\d*|\\.\\d+|\\d+))[ \\t]*(;((?<Comment>.*)\\n))?" +
			"|^[ \\t]*(?<LoadType>clrb)[ \\t]+(?<Time>[+-]?(\\d+\\.\\d*|\\.\\d+|\\d+))[ \\t]*,[ \\t]*(?<Group>\\d+)[ \\t]*(;((?<Comment>.*)\\n))?" +
			"|^[ \\t]*(?<LoadType>setb)[ \\t]+(?<Time>[+-]?(\\d+\\.\\d*|\\.\\d+|\\d+))[ \\t]*,[ \\t]*(?<Group>\\d+)[ \\t]*(;((?<Comment>.*)\\n))?" +
			"|^[ \\t]*(?<LoadType>togb)[ \\t]+(?<Time>[+-]?(\\d+\\.\\d*|\\.\\d+|\\d+))[ \\t]*,[ \\t]*(?<Group>\\d+)[ \\t]*(;((?<Comment>.*)\\n))?" +
			"|^[ \\t]*(?<LoadType>psyn)[ \\t]+(?<Time>[+-]?(\\d+\\.\\d*|\\.\\d+|\\d+))[ \\t]*(;((?<Comment>.*)\\n))?" +
			"|^[ \\t]*(?<LoadType>fsyn)[ \\t]+(?<Time>[+-]?(\\d+\\.\\d*|\\.\\d+|\\d+))[ \\t]*(;((?<Comment>.*)\\n))?" +
			"|^[ \\t]*(?<LoadType>nop)[ \\t]+(?<Time>[+-]?(\\d+\\.\\d*|\\.\\d+|\\d+))[ \\t]*(;((?<Comment>.*)\\n))?" +
			"|^[ \\t]*(?<LoadType>smsk)[ \\t]+(?<Value>\\d+)[ \\t]*(;((?<Comment>.*)\\n))?" +
			"|^[ \\t]*(?<LoadType>tmsk)[ \\t]+(?<Value>\\d+)[ \\t]*(;((?<Comment>.*)\\n))?" +
			"|^(?<LoadType>.+)\\n", RegexOptions.Multiline);
		
		MatchCollection mc = memInstPattern.Matches(this.mMemoryInstructionText);
		Match m;
		string loadType;
		// memInstTimeAccuml is the absolute time of the last accepted instruction that updates it,
		// starting at 0. Relative times are measured from it, and absolute times must not fall
		// below it.
		double memInstTime, memInstTimeAccuml = 0, blkDly;
		int bitplane, group, dir;
		// The last smsk value, kept so a tmsk can be combined with it and later reverted to it. It
		// is 0 until an smsk is seen.
		int SMCurrentVal=0;
		// -1 means no tmsk is in effect. A tmsk sets this to its value until the revert step below
		// resets it.
		int TMCurrentVal=-1;
		// Collects mask instructions seen since the last timed instruction. Each timed instruction
		// receives this object, and a new one is then created rather than clearing it, because the
		// instruction keeps the same reference.
		AuxInstructionCollection auxPendingInstructions = new AuxInstructionCollection();
		for (int i=0; i<mc.Count;i++)
		{
			// To get the loadtype, need to examine one of the Match objects:
			m = mc[i];
			loadType = m.Groups["LoadType"].Value;
			// We have to figure out the type of memory instruction we got matched to:
			if (loadType == "clr")
			{
				// Parsed with the invariant culture, so '.' is the decimal separator whatever the
				// machine's settings.
				memInstTime = double.Parse(m.Groups["Time"].Value, CultureInfo.InvariantCulture);

				// A nonnegative time is absolute and must be at least the running time; equal
				// times pass. A smaller time returns from FillMemoryArray at once, with no error:
				// instructions already added stay, every later line is dropped and pending masks
				// are lost. Each timed branch below opens with the same check.
				if ((memInstTime >= 0) && (memInstTime < memInstTimeAccuml))
				{
					// Force loop to terminate:
					return;
				}
				else
				{
					if (memInstTime < 0)
					{
						// A negative time is an offset from the running time. With the running
						// time at 10, a time of -2.5 gives 10 + 2.5 = 12.5, so a relative time
						// never fails the backward check.
						memInstTime = memInstTimeAccuml + memInstTime * -1D;
					}
					// clr, set and tog pass an empty comment even when the line had one. Only nop,
					// psyn and fsyn keep their comment.
					this.mMemoryInstructions.Add(new ZaldetiaGlobalClearMemoryInstruction(memInstTime, "", auxPendingInstructions));
					memInstTimeAccuml = memInstTime;
					auxPendingInstructions = new AuxInstructionCollection();
				}
			}
			else if (loadType == "set")
			{
				memInstTime = double.Parse(m.Groups["Time"].Value, CultureInfo.InvariantCulture);

				if ((memInstTime >= 0) && (memInstTime < memInstTimeAccuml))
				{
					// Force loop to terminate:
					return;
				}
				else
				{
					if (memInstTime < 0)
					{
						memInstTime = memInstTimeAccuml + memInstTime * -1D;
					}
					this.mMemoryInstructions.Add(new ZaldetiaGlobalSetMemoryInstruction(memInstTime, "", auxPendingInstructions));
					memInstTimeAccuml = memInstTime;
					auxPendingInstructions = new AuxInstructionCollection();
				}
			}
			else if (loadType == "tog")
			{
				memInstTime = double.Parse(m.Groups["Time"].Value, CultureInfo.InvariantCulture);

				if ((memInstTime >= 0) && (memInstTime < memInstTimeAccuml))
				{
					// Force loop to terminate:
					return;
				}
				else
				{
					if (memInstTime < 0)
					{
						memInstTime = memInstTimeAccuml + memInstTime * -1D;
					}
					this.mMemoryInstructions.Add(new ZaldetiaGlobalTogMemoryInstruction(memInstTime, "", auxPendingInstructions));
					memInstTimeAccuml = memInstTime;
					auxPendingInstructions = new AuxInstructionCollection();
				}
			}
			else if (loadType == "ldb")
			{
				memInstTime = double.Parse(m.Groups["Time"].Value, CultureInfo.InvariantCulture);

				if ((memInstTime >= 0) && (memInstTime < memInstTimeAccuml))
				{
					// Force loop to terminate:
					return;
				}
				else
				{
					if (memInstTime < 0)
					{
						memInstTime = memInstTimeAccuml + memInstTime * -1D;
					}
					// Group and Bitplane are \d+ in the regex, so int.Parse fails only on
					// overflow, which throws OverflowException out of Parse. For "ldb 4.5, 3, 1"
					// the instruction gets time 4.5, bit 3 and group 1.
					group = int.Parse(m.Groups["Group"].Value);
					bitplane = int.Parse(m.Groups["Bitplane"].Value);
					this.mMemoryInstructions.Add(new ZaldetiaGroupLoadMemoryInstruction(memInstTime, bitplane, group, "", auxPendingInstructions));
					memInstTimeAccuml = memInstTime;
					auxPendingInstructions = new AuxInstructionCollection();
				}
			}
			else if (loadType == "ld")
			{
				memInstTime = double.Parse(m.Groups["Time"].Value, CultureInfo.InvariantCulture);

				if ((memInstTime >= 0) && (memInstTime < memInstTimeAccuml))
				{
					// Force loop to terminate:
					return;
				}
				else
				{
					if (memInstTime < 0)
					{
						memInstTime = memInstTimeAccuml + memInstTime * -1D;
					}
					bitplane = int.Parse(m.Groups["Bitplane"].Value);
					this.mMemoryInstructions.Add(new ZaldetiaFullLoadMemoryInstruction(memInstTime, bitplane, "", auxPendingInstructions));
					memInstTimeAccuml = memInstTime;
					auxPendingInstructions = new AuxInstructionCollection();
				}
			}
			else if (loadType == "xld")
			{
				memInstTime = double.Parse(m.Groups["Time"].Value, CultureInfo.InvariantCulture);

				if ((memInstTime >= 0) && (memInstTime < memInstTimeAccuml))
				{
					// Force loop to terminate:
					return;
				}
				else
				{
					if (memInstTime < 0)
					{
						memInstTime = memInstTimeAccuml + memInstTime * -1D;
					}
					bitplane = int.Parse(m.Groups["Bitplane"].Value);
					// BlkDly takes an unsigned decimal and Dir a single digit, so dir is always
					// between 0 and 9.
					blkDly = double.Parse(m.Groups["BlkDly"].Value, CultureInfo.InvariantCulture);
					dir = int.Parse(m.Groups["Dir"].Value);
					this.mMemoryInstructions.Add(new ZaldetiaExpandedLoadMemoryInstruction(memInstTime, bitplane, blkDly, dir, "", auxPendingInstructions));
					memInstTimeAccuml = memInstTime;
					auxPendingInstructions = new AuxInstructionCollection();
				}
			}
			else if (loadType == "pldb")
			{
				memInstTime = double.Parse(m.Groups["Time"].Value, CultureInfo.InvariantCulture);

				if ((memInstTime >= 0) && (memInstTime < memInstTimeAccuml))
				{
					// Force loop to terminate:
					return;
				}
				else
				{
					if (memInstTime < 0)
					{
						memInstTime = memInstTimeAccuml + memInstTime * -1D;
					}
					group = int.Parse(m.Groups["Group"].Value);
					bitplane = int.Parse(m.Groups["Bitplane"].Value);
					this.mMemoryInstructions.Add(new ZaldetiaGroupPatternLoadMemoryInstruction(memInstTime, bitplane, group, "", auxPendingInstructions));
					memInstTimeAccuml = memInstTime;
					auxPendingInstructions = new AuxInstructionCollection();
				}
			}
			else if (loadType == "pld")
			{
				memInstTime = double.Parse(m.Groups["Time"].Value, CultureInfo.InvariantCulture);

				if ((memInstTime >= 0) && (memInstTime < memInstTimeAccuml))
				{
					// Force loop to terminate:
					return;
				}
				else
				{
					if (memInstTime < 0)
					{
						memInstTime = memInstTimeAccuml + memInstTime * -1D;
					}
					bitplane = int.Parse(m.Groups["Bitplane"].Value);
					this.mMemoryInstructions.Add(new ZaldetiaFullPatternLoadMemoryInstruction(memInstTime, bitplane, "", auxPendingInstructions));
					memInstTimeAccuml = memInstTime;
					auxPendingInstructions = new AuxInstructionCollection();
				}
			}
			else if (loadType == "ldbc")
			{
				memInstTime = double.Parse(m.Groups["Time"].Value, CultureInfo.InvariantCulture);

				if ((memInstTime >= 0) && (memInstTime < memInstTimeAccuml))
				{
					// Force loop to terminate:
					return;
				}
				else
				{
					if (memInstTime < 0)
					{
						memInstTime = memInstTimeAccuml + memInstTime * -1D;
					}
					group = int.Parse(m.Groups["Group"].Value);
					bitplane = int.Parse(m.Groups["Bitplane"].Value);
					this.mMemoryInstructions.Add(new ZaldetiaGroupLoadWithEmbeddedClearMemoryInstruction(memInstTime, bitplane, group, "", auxPendingInstructions));
					memInstTimeAccuml = memInstTime;
					auxPendingInstructions = new AuxInstructionCollection();
				}
			}
			else if (loadType == "clrb")
			{
				memInstTime = double.Parse(m.Groups["Time"].Value, CultureInfo.InvariantCulture);

				if ((memInstTime >= 0) && (memInstTime < memInstTimeAccuml))
				{
					// Force loop to terminate:
					return;
				}
				else
				{
					if (memInstTime < 0)
					{
						memInstTime = memInstTimeAccuml + memInstTime * -1D;
					}
					group = int.Parse(m.Groups["Group"].Value);
					// clrb, setb and togb carry a group but no bitplane, so Bitplane is not read
					// for them.
					this.mMemoryInstructions.Add(new ZaldetiaGroupClearMemoryInstruction(memInstTime, group, "", auxPendingInstructions));
					memInstTimeAccuml = memInstTime;
					auxPendingInstructions = new AuxInstructionCollection();
				}
			}
			else if (loadType == "setb")
			{
				memInstTime = double.Parse(m.Groups["Time"].Value, CultureInfo.InvariantCulture);

				if ((memInstTime >= 0) && (memInstTime < memInstTimeAccuml))
				{
					// Force loop to terminate:
					return;
				}
				else
				{
					if (memInstTime < 0)
					{
						memInstTime = memInstTimeAccuml + memInstTime * -1D;
					}
					group = int.Parse(m.Groups["Group"].Value);
					this.mMemoryInstructions.Add(new ZaldetiaGroupSetMemoryInstruction(memInstTime, group, "", auxPendingInstructions));
					memInstTimeAccuml = memInstTime;
					auxPendingInstructions = new AuxInstructionCollection();
				}
			}
			else if (loadType == "togb")
			{
				memInstTime = double.Parse(m.Groups["Time"].Value, CultureInfo.InvariantCulture);

				if ((memInstTime >= 0) && (memInstTime < memInstTimeAccuml))
				{
					// Force loop to terminate:
					return;
				}
				else
				{
					if (memInstTime < 0)
					{
						memInstTime = memInstTimeAccuml + memInstTime * -1D;
					}
					group = int.Parse(m.Groups["Group"].Value);
					this.mMemoryInstructions.Add(new ZaldetiaGroupTogMemoryInstruction(memInstTime, group, "", auxPendingInstructions));
					memInstTimeAccuml = memInstTime;
					auxPendingInstructions = new AuxInstructionCollection();
				}
			}
			else if (loadType == "nop")
			{
				memInstTime = double.Parse(m.Groups["Time"].Value, CultureInfo.InvariantCulture);

				if ((memInstTime >= 0) && (memInstTime < memInstTimeAccuml))
				{
					// Force loop to terminate:
					return;
				}
				else
				{
					// nop, psyn and fsyn do not update memInstTimeAccuml. The next relative time
					// therefore counts from the last other timed instruction, and their own times
					// are not checked against later lines. With ld at 10, "nop -5" lands at 15,
					// and a following "ld 12" is still accepted.
					string comment = m.Groups["Comment"].Value;
					if (memInstTime < 0)
					{
						memInstTime = memInstTimeAccuml + memInstTime * -1D;
					}
					this.mMemoryInstructions.Add(new MemoryNopInstruction(memInstTime, comment, auxPendingInstructions));
					auxPendingInstructions = new AuxInstructionCollection();
				}
			}
			else if (loadType == "psyn")
			{
				memInstTime = double.Parse(m.Groups["Time"].Value, CultureInfo.InvariantCulture);

				if ((memInstTime >= 0) && (memInstTime < memInstTimeAccuml))
				{
					// Force loop to terminate:
					return;
				}
				else
				{
					string comment = m.Groups["Comment"].Value;
					if (memInstTime < 0)
					{
						memInstTime = memInstTimeAccuml + memInstTime * -1D;
					}
					this.mMemoryInstructions.Add(new MemoryPsynInstruction(memInstTime, comment, auxPendingInstructions));
					auxPendingInstructions = new AuxInstructionCollection();
				}
			}
			else if (loadType == "fsyn")
			{
				memInstTime = double.Parse(m.Groups["Time"].Value, CultureInfo.InvariantCulture);

				if ((memInstTime >= 0) && (memInstTime < memInstTimeAccuml))
				{
					// Force loop to terminate:
					return;
				}
				else
				{
					string comment = m.Groups["Comment"].Value;
					if (memInstTime < 0)
					{
						memInstTime = memInstTimeAccuml + memInstTime * -1D;
					}
					this.mMemoryInstructions.Add(new MemoryFsynInstruction(memInstTime, comment, auxPendingInstructions));
					auxPendingInstructions = new AuxInstructionCollection();
				}
			}
			else if (loadType == "smsk")
			{
				// \d+ allows no sign, so the mask is nonnegative, and values beyond the int range
				// throw OverflowException. The value is queued for the next timed instruction and
				// also kept for tmsk and for the revert.
				int maskVal = int.Parse(m.Groups["Value"].Value);
				string comment = m.Groups["Comment"].Value;
				auxPendingInstructions.Add(new SmskInstruction(maskVal, comment));
				SMCurrentVal = maskVal;
				continue;
			}
			else if (loadType == "tmsk")
			{
				// A tmsk is queued as an SmskInstruction whose value is the XOR of the current
				// smsk value and the tmsk value, so after "smsk 12", "tmsk 5" queues 12 ^ 5 = 9.
				// Before any smsk it XORs with 0 and queues the tmsk value itself.
				TMCurrentVal = int.Parse(m.Groups["Value"].Value);
				string comment = m.Groups["Comment"].Value;
				int xorresult = SMCurrentVal ^ TMCurrentVal;
				auxPendingInstructions.Add(new SmskInstruction(xorresult, comment));
				continue;
			}
			else if (loadType != "")
			{	// Got some invalid/unrecoginzed instructions - just ignore them for now.
				// Unknown lines are reported on the console and skipped. They neither stop parsing
				// nor change the running time or the pending masks.
				Console.WriteLine("WARNING: Could not parse instruction. Ignoring... (" + loadType + ')');
				continue;
			}
			// Runs after each timed instruction has taken the pending masks; mask lines skip it
			// through continue. If a tmsk was in effect, an SmskInstruction restoring the last
			// smsk value is queued for the following timed instruction, so the XOR value rides on
			// one timed instruction and the restore on the next. A tmsk of 0 fails this test and
			// queues no revert. Masks still pending when the loop ends are dropped.
			if (TMCurrentVal >0)
			{
				string comment = "revert back to pre-TMSK val";
				auxPendingInstructions.Add(new SmskInstruction(SMCurrentVal, comment));
				TMCurrentVal = -1;
			}
		}
	}
	
	/// <summary>
	/// Stripping must run first, because the comment regex and every instruction alternative expect
	/// bare \n line ends.
	/// </summary>
	public void Parse()
	{
		this.StripCommentsAndClean();
		this.FillMemoryArray();
	}
	
	private void StripCommentsAndClean()
	{
		// \r\n is listed first so that a CRLF pair becomes one \n rather than two. A lone \r also
		// becomes \n; without this, the ^ anchors would treat a CR-only file as a single line.
		Regex refinedFormat = new Regex("\\r\\n|\\r", RegexOptions.Multiline);
		this.mMemoryInstructionText = refinedFormat.Replace(this.mMemoryInstructionText, "\n");
		
		// Removes each whole line, newline included, whose first non-blank character is '.'. A
		// final such line without a trailing newline is not removed.
		Regex commentPattern = new Regex("^[ \\t]*\\..*\\n", RegexOptions.Multiline);
		this.mMemoryInstructionText = commentPattern.Replace(this.mMemoryInstructionText, "");
	}
	
	#endregion
	#region Constructor(s)
	
	/// <summary>
	/// Leaves the text empty and the collection null, so Parse finds no matches and
	/// ZaldetiaMemoryInstructions stays null.
	/// </summary>
	public ZaldetiaMemoryInstructionFile()
	{
		this.mMemoryInstructionText = "";
	}
	
	/// <summary>
	/// FileMode.Open throws if the file does not exist. The whole text is read at once, and
	/// disposing the StreamReader also closes the FileStream it wraps.
	/// </summary>
	public ZaldetiaMemoryInstructionFile(string path)
	{
		this.mMemoryInstructions = new ZaldetiaMemoryInstructionCollection();
		// open and read the file:
		using (StreamReader sr = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read)))
		{
			this.mMemoryInstructionText = sr.ReadToEnd();
		}
	}
	
	#endregion
}
