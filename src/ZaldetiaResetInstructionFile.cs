/*
 * Reads a reset instruction file into a ZaldetiaResetInstructionCollection. The constructor loads
 * the whole file as text, normalizes line endings and drops dot comment lines, then matches every
 * line against one multiline regex. Timed lines become reset instructions in file order, and a
 * negative time is taken as an offset from the last timed instruction. Lines of the form smsk and
 * tmsk add mask entries to a pending aux list, which is handed to the next timed instruction. A
 * non-negative time earlier than the last recorded time stops parsing, keeping only the
 * instructions before it.
 */
using System;
using System.Text.RegularExpressions;
using System.IO;
using System.Globalization;
using cyrivik;

public class ZaldetiaResetInstructionFile
{
	//****************************************************************
	//private attributes
	//****************************************************************
	private ZaldetiaResetInstructionCollection mResetInstructions;
	/// <summary>
	/// Holds the whole file text. StripCommentsAndClean rewrites it in place before FillResetArray
	/// matches against it.
	/// </summary>
	private String mResetInstructionText;

	//****************************************************************
	//public methods
	//****************************************************************
	public override String ToString()
	{
		return mResetInstructions.ToString();
	}

	//****************************************************************
	//properties
	//****************************************************************
	public ZaldetiaResetInstructionCollection ZaldetiaResetInstructions
	{
		get
		{
			return mResetInstructions;
		}
	}

	//****************************************************************
	//constructors
	//****************************************************************
	public ZaldetiaResetInstructionFile(String path)
	{
		this.mResetInstructions = new ZaldetiaResetInstructionCollection();
		this.mResetInstructionText = "";

		// FileMode.Open throws if the file is missing; Main checks that it exists before
		// constructing this object.
		using(StreamReader resetFile = new StreamReader(new FileStream(path,FileMode.Open,FileAccess.Read)))
		{
			mResetInstructionText = resetFile.ReadToEnd();
		}

		// The order matters: the regex expects LF-only line endings and ends comment captures at
		// "\n", so FillResetArray must run after the cleanup.
		StripCommentsAndClean();
		FillResetArray();
	}

	//****************************************************************
	//private methods
	//****************************************************************
	private void FillResetArray()
	{
		//Use regular expressions to parse the instructions.
		Regex re = new Regex(@"^[ \t]*(?<ResetType>rst)[ \t]+(?<Time>[+-]?(\d+\.\d*|\.\d+|\d+))[ \t]*(;((?<Comment>.*)\n))?" + 
			@"|^[ \t]*(?<ResetType>rstb)[ \t]+(?<Time>[+-]?(\d+\.\d*|\.\d+|\d+))[ \t]*,[ \t]*(?<Group>\d+)[ \t]*(;((?<Comment>.*)\n))?" +
			@"|^[ \t]*(?<ResetType>rht)[ \t]+(?<Time>[+-]?(\d+\.\d*|\.\d+|\d+))[ \t]*(;((?<Comment>.*)\n))?" +
			@"|^[ \t]*(?<ResetType>rxtb)[ \t]+(?<Time>[+-]?(\d+\.\d*|\.\d+|\d+))[ \t]*,[ \t]*(?<Group>\d+)[ \t]*(;((?<Comment>.*)\n))?" +
            @"|^[ \t]*(?<ResetType>xrst)[ \t]+(?<Time>[+-]?(\d+\.\d*|\.\d+|\d+))[ \t]*,[ \t]*(?<BlkDly>(\d+\.\d*|\.\d+|\d+))[ \t]*,[ \t]*(?<Dir>\d)[ \t]*(;((?<Comment>.*)\n))?" +
            @"|^[ \t]*(?<ResetType>nop)[ \t]+(?<Time>[+-]?(\d+\.\d*|\.\d+|\d+))[ \t]*(;((?<Comment>.*)\n))?" +
            @"|^[ \t]*(?<ResetType>smsk)[ \t]+(?<Value>\d+)[ \t]*(;((?<Comment>.*)\n))?" +
            @"|^[ \t]*(?<ResetType>tmsk)[ \t]+(?<Value>\d+)[ \t]*(;((?<Comment>.*)\n))?" +
            @"|^[ \t]*(?<ResetType>fsyn)[ \t]+(?<Time>[+-]?(\d+\.\d*|\.\d+|\d+))[ \t]*(;((?<Comment>.*)\n))?" +                   
            @"|^[ \t]*(?<ResetType>psyn)[ \t]+(?<Time>[+-]?(\d+\.\d*|\.\d+|\d+))[ \t]*(;((?<Comment>.*)\n))?" +            
            @"|^[ \t]*(?<ResetType>jmpv)[ \t]+(?<Time>[+-]?(\d+\.\d*|\.\d+|\d+))[ \t]*(;((?<Comment>.*)\n))?" +            
            @"|^(?<ResetType>.+)\n",
			RegexOptions.Multiline);


		// The alternatives are tried in order at each line start. "rstb" does not match the rst
		// branch because rst must be followed by a space or tab. The last alternative catches any
		// other non-empty line and leads to the warning branch. A trailing "; text" comment is
		// captured only when a newline ends it.
		MatchCollection matches = re.Matches(mResetInstructionText); 
		Match ResetMatch;

		int numMatches = matches.Count;

		String resetType;
		double time,endTime;
		int group;
		
		// Time of the latest timed instruction other than nop; both the ordering check and
		// relative times are measured from it.
		endTime = 0;
		// The smsk value is 0 until an smsk is seen; a tmsk of -1 means none is pending.
		int tmp_smsk = 0;
		int tmp_tmsk = -1;
		// Aux entries gathered from smsk and tmsk lines wait here until the next timed instruction
		// takes them.
		AuxInstructionCollection tmp_auxInstructions = new AuxInstructionCollection();


		for(int i=0;i<numMatches;i++)
		{
			ResetMatch = (Match)matches[i];
			//Get the reset type/command
			resetType = ResetMatch.Groups["ResetType"].Value;

			if(resetType == "rst")
			{
				//This is a rst command.

				//Get the start time for the instruction
				time = double.Parse(ResetMatch.Groups["Time"].Value, CultureInfo.InvariantCulture);
				
                                // An absolute time earlier than endTime returns from the method,
                                // dropping this line and every line after it. A time equal to
                                // endTime is allowed.
                                if((time >= 0) && (time < endTime)) return;                                
				// A negative time is an offset: with endTime 100, a time of -20 becomes 120.
				if(time < 0) time = endTime + (time*-1.0);
				
				this.mResetInstructions.Add(new ZaldetiaGlobalResetInstruction(time,"",tmp_auxInstructions));
                                // Starts an empty list for the masks of the next timed
                                // instruction.
                                tmp_auxInstructions = new AuxInstructionCollection();
				endTime = time;

			}                
			else if(resetType == "fsyn")
			{
				//This is a fsyn command.

				//Get the start time for the instruction
				time = double.Parse(ResetMatch.Groups["Time"].Value, CultureInfo.InvariantCulture);

                                // The same ordering and offset rules as rst apply here and in the
                                // psyn and jmpv branches.
                                if((time >= 0) && (time < endTime)) return;                     
				if(time < 0) time = endTime + (time*-1.0);                
				
				this.mResetInstructions.Add(new ZaldetiaFsynInstruction(time,"",tmp_auxInstructions));               
                                tmp_auxInstructions = new AuxInstructionCollection();
				endTime = time;

			}                        
			else if(resetType == "psyn")
			{
				//This is a psyn command.

				//Get the start time for the instruction
				time = double.Parse(ResetMatch.Groups["Time"].Value, CultureInfo.InvariantCulture);
				
                                if((time >= 0) && (time < endTime)) return;                                
				if(time < 0) time = endTime + (time*-1.0);
				
				this.mResetInstructions.Add(new ZaldetiaPsynInstruction(time,"",tmp_auxInstructions));
                
                tmp_auxInstructions = new AuxInstructionCollection();
				endTime = time;

			}                        
			else if(resetType == "jmpv")
			{
				//This is a jmpv command.

				//Get the start time for the instruction
				time = double.Parse(ResetMatch.Groups["Time"].Value, CultureInfo.InvariantCulture);
				
                                if((time >= 0) && (time < endTime)) return;                                
				if(time < 0) time = endTime + (time*-1.0);
				
				this.mResetInstructions.Add(new ZaldetiaJmpvInstruction(time,"",tmp_auxInstructions));
                
                tmp_auxInstructions = new AuxInstructionCollection();
				endTime = time;

			}                        
			else if(resetType == "rstb")
			{
				//This is a rstb command.

				//Get the start time for the instruction
				time = double.Parse(ResetMatch.Groups["Time"].Value, CultureInfo.InvariantCulture);

				
                                if((time >= 0) && (time < endTime)) return;
				if(time < 0) time = endTime + (time*-1.0);

				// The rstb branch keeps its captured comment. The group regex allows only digits,
				// so Int32.Parse sees a non-negative number and throws only if it overflows.
				String comment = ResetMatch.Groups["Comment"].Value;

				group = Int32.Parse(ResetMatch.Groups["Group"].Value);
				this.mResetInstructions.Add(new ZaldetiaGroupResetInstruction(time,group,comment,tmp_auxInstructions));

                                tmp_auxInstructions = new AuxInstructionCollection();
				endTime = time;

                                
			}
          		else if(resetType == "xrst")
			{
				//This is a xrst command.

				//Get the start time for the instruction
				time = double.Parse(ResetMatch.Groups["Time"].Value, CultureInfo.InvariantCulture);
                                
                                if((time >= 0) && (time < endTime)) return;                    
				if(time < 0) time = endTime + (time*-1.0);

                                // The regex gives BlkDly no sign and limits Dir to a single digit
                                // from 0 to 9.
                                double BlkDly = double.Parse(ResetMatch.Groups["BlkDly"].Value, CultureInfo.InvariantCulture);
                                int dir = Int32.Parse(ResetMatch.Groups["Dir"].Value);

				String comment = ResetMatch.Groups["Comment"].Value;

				this.mResetInstructions.Add(new ZaldetiaExpandedResetInstruction(time,BlkDly,dir,comment,tmp_auxInstructions));

                                tmp_auxInstructions = new AuxInstructionCollection();
				endTime = time;


			}
			else if(resetType == "rht")
			{
				//This is a rht command.
			
				//Get the start time for the instruction
				time = double.Parse(ResetMatch.Groups["Time"].Value, CultureInfo.InvariantCulture);

				
                                if((time >= 0) && (time < endTime)) return;                                
				String comment = ResetMatch.Groups["Comment"].Value;
				if(time < 0) time = endTime + (time*-1.0);

				this.mResetInstructions.Add(new ZaldetiaGlobalClearPlusResetInstruction(time,comment,tmp_auxInstructions));
				
                                tmp_auxInstructions = new AuxInstructionCollection();
				endTime = time;
			}
			else if(resetType == "rxtb")
			{
				//This is a rxt command.

				//Get the start time for the instruction
				time = double.Parse(ResetMatch.Groups["Time"].Value, CultureInfo.InvariantCulture);               
				
                                if((time >= 0) && (time < endTime)) return;

				String comment = ResetMatch.Groups["Comment"].Value;

				if(time < 0) time = endTime + (time*-1.0);
			
				// The regex requires the comma and the group, so an rxtb line without them falls
				// to the catch-all branch.
				group = Int32.Parse(ResetMatch.Groups["Group"].Value);
				this.mResetInstructions.Add(new ZaldetiaFastClearResetInstruction(time,group,comment,tmp_auxInstructions));
                                tmp_auxInstructions = new AuxInstructionCollection();
				endTime = time;

			}
			else if(resetType == "nop")
			{
				time = double.Parse(ResetMatch.Groups["Time"].Value, CultureInfo.InvariantCulture);                
				
                                if((time >= 0) && (time < endTime)) return;

				String comment = ResetMatch.Groups["Comment"].Value;

				if(time < 0) time = endTime + (time*-1.0);

				// A nop does not update endTime, so later checks and offsets still use the time
				// before it. For example, after rst 100 a nop at -20 lands at 120, and a following
				// rst -10 lands at 110.
				this.mResetInstructions.Add(new ResetNopInstruction(time,comment,tmp_auxInstructions));
				tmp_auxInstructions = new AuxInstructionCollection();

			}
			else if(resetType == "smsk")
			{
				//This is a mask instruction.
				//Get the mask value for the instruction
				int value = Int32.Parse(ResetMatch.Groups["Value"].Value);
				String comment = ResetMatch.Groups["Comment"].Value;
				// The value is added as a mask entry and remembered as the base mask. The continue
				// emits no instruction and skips the revert step.
				tmp_auxInstructions.Add(new SmskInstruction(value,comment));
				tmp_smsk = value;
				continue;
			}
			else if(resetType == "tmsk")
			{
				//This is a mask instruction.
				//Get the mask value for the instruction
				tmp_tmsk = Int32.Parse(ResetMatch.Groups["Value"].Value);
				String comment = ResetMatch.Groups["Comment"].Value;

                                //SMSK val = TMSK val xor -> revert back after reset instruction
                                int tmsk_xor = tmp_smsk ^ tmp_tmsk; 
				// The entry holds smsk XOR tmsk: with smsk 5 and tmsk 3, it is 6.
				tmp_auxInstructions.Add(new SmskInstruction(tmsk_xor,comment));
				continue;

			}
			else if(resetType == "")
			{
				
			}
			else
			{
				// Unrecognized lines are reported and skipped; the continue also skips the revert
				// step.
				System.Console.WriteLine("WARNING: Could not parse instruction. Ignoring... (" + resetType + ")");
				continue;
			}

                        // This runs after a timed instruction has taken the pending list and a new
                        // one was started. The entry that restores the plain smsk value therefore
                        // goes to the following timed instruction. Only a positive tmsk triggers
                        // it, and -1 marks that none is pending.
                        if(tmp_tmsk > 0)  {                            
                            String tmsk_aux_comment = "revert back to pre-TMSK val";    
                            tmp_auxInstructions.Add(new SmskInstruction(tmp_smsk,                                                                                           
                                                                             tmsk_aux_comment));

                            tmp_tmsk = -1;                        
                        }        

		}
	}

	private void StripCommentsAndClean()
	{
		//Convert CRLF to LF.
		Regex re = new Regex(@"\r\n|\r",RegexOptions.Multiline);
		// Turns CRLF and lone CR into LF, so every later pattern can rely on "\n".
		this.mResetInstructionText = re.Replace(this.mResetInstructionText,"\n");
		
		//Lines that start with "." are comments in the input file. 
		//Remove them.
		re = new Regex(@"^[ \t]*\..*\n",RegexOptions.Multiline);
		// Drops each line whose first non-blank character is a dot, together with its newline.
		this.mResetInstructionText = re.Replace(this.mResetInstructionText,"");
	}
}
