/*
 * Loads a timing-script text file, expands #include lines, strips comments, then scans the whole
 * text with one regular expression per directive. These scans fill the parameter, lamp-point,
 * illuminator, bitmap, bit-weight and subsequence stores. The constructor fixes the order:
 * includes are spliced in before comments are removed, so included text is cleaned too, and
 * parsing runs last. Bit weights are seeded from the finished bitmap store, and hang end times are
 * resolved only after every sequence line has been collected.
 */
using System;
using System.IO;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Collections;
using System.Drawing;

namespace cyrivik
{
	public class ZaldetiaInputFile
	{
		/// <summary>
		/// Holds the whole input text, which include expansion and comment removal rewrite in place
		/// before any directive is parsed.
		/// </summary>
		private string mZaldetiaInputText;

		private ParameterDictionary			mParams;
		private BitmapDictionary			mBitmapDictionary;
		private BitWeightDictionary			mBitWeightDictionary;
		private ZaldetiaInputSubsequenceCollection	mSubseqCollection;
		private BitmapDictionary			illuminatorRgbs;
		private BitmapDictionary			illuminatorAuxs;

		/// <summary>
		/// When true, relative include names resolve against the input file's folder; otherwise
		/// they resolve against the process working directory.
		/// </summary>
		private bool mIncludesRelativeToThis;
		private string mFilePath;

		private ArrayList lampPoints;

		public ZaldetiaInputFile( string path, bool includesRelativeToThis)
		{
			this.mIncludesRelativeToThis = includesRelativeToThis;
			this.mFilePath = path;
			this.mParams = new ParameterDictionary();
			this.mBitmapDictionary = new BitmapDictionary();
			this.illuminatorRgbs = new BitmapDictionary();
			this.mBitWeightDictionary = new BitWeightDictionary();
			this.illuminatorAuxs = new BitmapDictionary();
			this.mSubseqCollection = new ZaldetiaInputSubsequenceCollection();
			using (StreamReader r = new StreamReader( new FileStream(path, FileMode.Open, FileAccess.Read)))
			{
				this.mZaldetiaInputText = r.ReadToEnd();
			}

			// Order matters here: comments inside included files are removed only because Cleanup
			// runs after the splice.
			this.ReplaceIncludes( this.mIncludesRelativeToThis);
			this.Cleanup();
			this.AssembleWithoutErrorChecking();
		}

		public BitmapDictionary Bitmaps
		{
			get
			{
				return this.mBitmapDictionary;
			}
		}

		public BitWeightDictionary BitWeights
		{
			get
			{
				return this.mBitWeightDictionary;
			}
		}

		public BitmapDictionary IllumAuxs
		{
			get
			{
				return this.illuminatorAuxs;
			}
		}

		public BitmapDictionary IllumRgbs
		{
			get
			{
				return this.illuminatorRgbs;
			}
		}

		public ParameterDictionary Parameters
		{
			get
			{
				return this.mParams;
			}
		}

		public ZaldetiaInputSubsequenceCollection Subsequences
		{
			get
			{
				return this.mSubseqCollection;
			}
		}

		public ArrayList LampPoints
		{
			get
			{
				return this.lampPoints;
			}
		}

		/// <summary>
		/// Replaces the first #include match with the named file's text, then rescans the whole
		/// text, so includes nested inside included files are expanded as well.
		/// </summary>
		private void ReplaceIncludes(bool relativeToInput)
		{
			string incFinderRegex = @"#include[ \t]+(?<filename>[A-Za-z0-9_.\\/]+)";
			string curDir;
			if ( relativeToInput)
			{
				curDir = Path.GetDirectoryName( Path.GetFullPath(this.mFilePath));
			}
			else
			{
				curDir = Directory.GetCurrentDirectory();
			}
			
			Regex r = new Regex(incFinderRegex, RegexOptions.Multiline);
			MatchCollection mc = r.Matches(this.mZaldetiaInputText);

			while (mc.Count > 0 )
			{
				int beginIndex = mc[0].Index;
				int length = mc[0].Length;
				string firstPart = this.mZaldetiaInputText.Substring(0, beginIndex);
				string secondPart = this.mZaldetiaInputText.Substring(beginIndex + length);
				string incText = "";
				string curFilename = mc[0].Groups["filename"].Value;
				// Relative names are joined to curDir, so "inc/a.txt" with curDir "/work" becomes
				// "/work/inc/a.txt"; rooted names are used as given.
				if (!Path.IsPathRooted(curFilename))
					curFilename = curDir + Path.DirectorySeparatorChar + curFilename;

				if (!File.Exists(curFilename))
				{
					// A missing file only drops the directive, leaving a newline in its place, and
					// processing continues after a console warning.
					this.mZaldetiaInputText = firstPart + "\n" + secondPart;
					Console.WriteLine( "WARNING: Include file not found. Ignoring. ("+curFilename+")");
				}
				else
				{
					using (StreamReader sr = new StreamReader(new FileStream(curFilename, FileMode.Open, FileAccess.Read)))
					{
						incText = sr.ReadToEnd();
						sr.Close();
					}

					this.mZaldetiaInputText = firstPart + "\n" + incText + "\n" + secondPart;
				}
				mc = r.Matches(this.mZaldetiaInputText);
			}
		}

		/// <summary>
		/// Ensures the text ends with a newline, then deletes comment text; the sequence pattern
		/// needs a line terminator after each line, so an unterminated last line would be skipped.
		/// </summary>
		private void Cleanup()
		{
			// Check to see if the file ends with a newline
			if (!this.mZaldetiaInputText.EndsWith("\n"))
			{
				this.mZaldetiaInputText = this.mZaldetiaInputText + "\n";
			}

			// Regex strings for removing comments
			string stripCommentString = "^[ \\t]*\\.(?!!).*$";
			// Drops everything from a semicolon to the end of its line, wherever the semicolon
			// appears.
			string stripInlineCommentString = ";.*$";
			string stripSlashCommentString = "^[ \\t]*//(?!!).*$";

			// Remove comments
			Regex r = new Regex(stripCommentString, RegexOptions.Multiline);
			this.mZaldetiaInputText = r.Replace(this.mZaldetiaInputText,"");
			r = new Regex(stripInlineCommentString, RegexOptions.Multiline);
			this.mZaldetiaInputText = r.Replace(this.mZaldetiaInputText, "");
			r = new Regex(stripSlashCommentString, RegexOptions.Multiline);
			this.mZaldetiaInputText = r.Replace(this.mZaldetiaInputText, "");
		}

		/// <summary>
		/// Applies each directive pattern to the whole cleaned text, so directives may appear in
		/// any order.
		/// </summary>
		private void AssembleWithoutErrorChecking()
		{
			// Names need at least two characters, because the class after the first letter
			// requires one or more; values accept forms such as "-3", "2." and ".5".
			string defineRegexString = @"(define|def)[ \t]+(?<Parameter>[A-Za-z_][A-Za-z0-9_]+)[ \t]+(?<Value>[+-]?(\d+\.\d*|\.\d+|\d+))";
			Regex definer = new Regex(defineRegexString, RegexOptions.Multiline);
			MatchCollection defineMatches = definer.Matches(this.mZaldetiaInputText);
			for ( int i = 0, count = defineMatches.Count; i < count; i++)
			{
				string key = defineMatches[i].Groups["Parameter"].Value;
				// The first definition of a name wins, and later ones only print a warning.
				if (!this.mParams.ContainsKey(key))
					this.mParams.Add( key, double.Parse(defineMatches[i].Groups["Value"].Value, CultureInfo.InvariantCulture));
				else
					Console.WriteLine( "WARNING: Multiply-defined parameter: "+key);
			}

			if ( this.mParams.ContainsKey("LOAD_MULTIPLIER"))
			{
			
				// The multiplier is cut to an int before dividing, so LOAD_MULTIPLIER 2.7 with
				// GROUP_LOAD_TIME 10 leaves GROUP_LOAD_TIME at 5.
				int mult = (int)this.mParams["LOAD_MULTIPLIER"];
				if (this.mParams.ContainsKey("GROUP_LOAD_TIME"))
				{
					this.mParams["GROUP_LOAD_TIME"] = this.mParams["GROUP_LOAD_TIME"] / mult;
				}
			}
			else
			{
				this.mParams.Add("LOAD_MULTIPLIER", 1.0);
			}

			string lampdrawRegexString = @"lampdraw[ \t]+(?<Time>[+]?(\d+\.\d*|\.\d+|\d+))[ \t]+(?<Intensity>[+]?(\d+\.\d*|\.\d+|\d+))";
			Regex lampdrawer = new Regex(lampdrawRegexString, RegexOptions.Multiline);
			MatchCollection lampMatches = lampdrawer.Matches(this.mZaldetiaInputText);
			this.lampPoints = new ArrayList( lampMatches.Count);
			for (int i = 0; i < lampMatches.Count; i++)
			{
				double time = double.Parse(lampMatches[i].Groups["Time"].Value, CultureInfo.InvariantCulture);
				double intensity = double.Parse(lampMatches[i].Groups["Intensity"].Value, CultureInfo.InvariantCulture);
				this.lampPoints.Add( new LampWaveformPoint(time, intensity));
			}

			// Sorts the points by ascending time: for each slot i, any later point that is earlier
			// than the current holder is swapped in, and x tracks the new holder.
			for (int i = 0; i < this.lampPoints.Count; i++)
			{
				LampWaveformPoint x = this.lampPoints[i] as LampWaveformPoint;
				for (int j = i + 1; j < this.lampPoints.Count; j++)
				{
					LampWaveformPoint y = this.lampPoints[j] as LampWaveformPoint;
					if (y.Time < x.Time)
					{
						object swappy = this.lampPoints[i];
						this.lampPoints[i] = this.lampPoints[j];
						this.lampPoints[j] = swappy;
						x = y;
					}
				}
			}

			string illumdrawRegexString = @"illumdraw[ \t]+(?<Color>[A-Za-z_][A-Za-z0-9_]*)[ \t]+(?<R>[0-9]+)[ \t]+(?<G>[0-9]+)[ \t]+(?<B>[0-9]+)";
			Regex illumdrawer = new Regex(illumdrawRegexString, RegexOptions.Multiline);
			MatchCollection illumdrawMatches = illumdrawer.Matches(this.mZaldetiaInputText);
			foreach(Match m in illumdrawMatches)
			{
				int r = int.Parse( m.Groups["R"].Value);
				int g = int.Parse( m.Groups["G"].Value);
				int b = int.Parse( m.Groups["B"].Value);
				// Any channel above 255 is clamped, so "illumdraw red 300 0 10" stores the ARGB
				// integer of opaque (255, 0, 10).
				if (g > 255)
					g = 255;

				if (r > 255)
					r = 255;

				if (b > 255)
					b = 255;
					// Runs for every match; only the clamp just above belongs to the if.
					this.illuminatorRgbs.Add( m.Groups["Color"].Value, Color.FromArgb(255, r, g, b).ToArgb());
			}                       
            
            string illumauxRegexString  = @"illumaux[ \t]+(?<Color>[A-Za-z_][A-Za-z0-9_]*)[ \t]+(?<Value>[0-9]+)";
			Regex illumauxer = new Regex(illumauxRegexString, RegexOptions.Multiline);
			MatchCollection illumauxMatches = illumauxer.Matches(this.mZaldetiaInputText);
			foreach(Match m in illumauxMatches)
			{
				this.illuminatorAuxs.Add( m.Groups["Color"].Value, int.Parse(m.Groups["Value"].Value));
			}

			string bitmapRegexString = @"(bitmap|bitm)[ \t]+(?<Color>[A-Za-z_][A-Za-z0-9_]*)[ \t]+(?<RelBit>\d+)[ \t]+(?<AbsBit>\d+)";
			Regex bitmapfinder = new Regex(bitmapRegexString, RegexOptions.Multiline);
			MatchCollection bitmapMatches = bitmapfinder.Matches(this.mZaldetiaInputText);
			foreach(Match m in bitmapMatches)
			{
				// Keys join the color and the relative bit with a hyphen, so "bitmap red 3 17"
				// maps "red-3" to 17.
				this.mBitmapDictionary.Add( m.Groups["Color"].Value + "-" + m.Groups["RelBit"].Value, int.Parse(m.Groups["AbsBit"].Value));
			}

			// Every mapped bit starts at weight 1.0, so bitweight lines only need to list
			// exceptions; this loop must come after the bitmap scan.
			foreach( DictionaryEntry kv in this.mBitmapDictionary)
			{
				this.mBitWeightDictionary.Add( kv.Key as string, 1.0);
			}

			string bitweightRegexString = @"(bitweight|bitw)[ \t]+(?<Color>[A-Za-z_][A-Za-z0-9_]*)[ \t]+(?<RelBit>\d+)[ \t]+(?<Bitw>\+?(\d+\.\d*|\.\d+|\d+))";
			Regex bitweightfinder = new Regex(bitweightRegexString, RegexOptions.Multiline);
			MatchCollection bitweightMatches = bitweightfinder.Matches(this.mZaldetiaInputText);
			foreach( Match m in bitweightMatches)
			{
				// Uses the same "color-bit" key as the bitmap store, and a later bitweight line
				// for the same key overwrites an earlier one.
				this.mBitWeightDictionary[ m.Groups["Color"].Value + "-" + m.Groups["RelBit"].Value] = double.Parse(m.Groups["Bitw"].Value, CultureInfo.InvariantCulture);
			}

			// Seq captures tokens made of an optional G, digits and an optional parenthesized
			// code, each followed by blanks; the rest of the line, AfterText, carries the timing
			// codes.
			string seqRegexString = @"(sequence|seq)[ \t]+(?<Color>[A-Za-z_][A-Za-z_0-9]*)[ \t]+(?<Seq>(G?\d+(\([^)]+\))?[ \t]+)+)(?<AfterText>.*)(\r\n|\n|\r)";
			Regex seqFinder = new Regex(seqRegexString, RegexOptions.Multiline);
			MatchCollection seqMatches = seqFinder.Matches(this.mZaldetiaInputText);
			int matchCount = seqMatches.Count;
			for( int i = 0; i < matchCount; i++)
			{
				double beginTime = 0;
				Regex beginTimeFinder = new Regex(@"B(?<Time>\d+\.\d+|\.\d+|\d+)", RegexOptions.Singleline);
				MatchCollection btmc = beginTimeFinder.Matches(
					seqMatches[i].Groups["AfterText"].Value);
				// A line is kept only when AfterText has exactly one B time and, below, exactly
				// one E, T or hang code; any other line is skipped without a message.
				if (btmc.Count == 1)
				{
					beginTime = double.Parse(btmc[0].Groups["Time"].Value, CultureInfo.InvariantCulture);

					double endTime = 0;
					Regex endTimeFinder = new Regex(@"(?<EndType>E|T)(?<Time>\d+\.\d+|\.\d+|\d+)|(?<EndType>hang)", 
						RegexOptions.Singleline);
					MatchCollection etmc = endTimeFinder.Matches(
						seqMatches[i].Groups["AfterText"].Value);
					if (etmc.Count == 1)
					{
						string endType = etmc[0].Groups["EndType"].Value;
						if (endType == "E")
						{
							endTime = double.Parse(etmc[0].Groups["Time"].Value, CultureInfo.InvariantCulture);
						}
						else if ( endType == "T" )
						{
							// T is a duration counted from the begin time, so B100 T200 gives an
							// end time of 300; hang stores -1 as a marker that is resolved after
							// all lines are read.
							endTime = double.Parse(etmc[0].Groups["Time"].Value, CultureInfo.InvariantCulture) + beginTime;
						}
						else if ( endType == "hang" )
						{
							endTime = -1;
						}

						// Strips the codes and collapses blanks, then prefixes each token with the
						// color, so Seq "0 1(x) G2 " for red becomes "red-0 red-1 red-G2".
						string afterRemovalOfCodes = seqMatches[i].Groups["Seq"].Value.Trim();
						afterRemovalOfCodes = Regex.Replace( afterRemovalOfCodes, @"\([^)]+\)", "");
						afterRemovalOfCodes = Regex.Replace( afterRemovalOfCodes, @"\[[^\]]+\]", "");
						afterRemovalOfCodes = Regex.Replace( afterRemovalOfCodes, @"^[ \t]+", "");
						afterRemovalOfCodes = Regex.Replace( afterRemovalOfCodes, @"[ \t]+$", "");
						afterRemovalOfCodes = Regex.Replace( afterRemovalOfCodes, @"[ \t]+", " ");
						string[] bitPatterns = afterRemovalOfCodes.Split();
						afterRemovalOfCodes = "";
						int bitPatternCount = bitPatterns.Length;
						afterRemovalOfCodes += seqMatches[i].Groups["Color"].Value + "-" + bitPatterns[0];
						for( int j = 1; j < bitPatternCount; j++)
						{
							afterRemovalOfCodes += " " + seqMatches[i].Groups["Color"].Value + "-" + bitPatterns[j];
						}
						this.mSubseqCollection.Add( new ZaldetiaInputSubsequence(afterRemovalOfCodes.Trim(), beginTime, endTime));
					}

					
				}
			}
			// Resolves hang markers in collection order, which is text order: a hang takes the
			// next subsequence's begin time, and the last one takes 1000000 divided by FRAME_RATE
			// past the first subsequence's begin time.
			matchCount = this.mSubseqCollection.Count;
			for( int i = 0; i < matchCount; i++)
			{
				if ( this.mSubseqCollection[i].EndTime < 0) // When end type = "hang"
				{
					if (i == matchCount - 1) // When at end of sequence.
					{
						if (!mParams.ContainsKey("FRAME_RATE"))
						{
							Console.WriteLine( "ERROR: Definition not found. (FRAME_RATE).");
							Environment.Exit( 1);
						}
						// For example, FRAME_RATE 50 and a first begin time of 100 give an end
						// time of 20100.
						this.mSubseqCollection[i].EndTime = 1000000/this.mParams["FRAME_RATE"] + mSubseqCollection[0].BeginTime;
						
					}
					else
					{
						this.mSubseqCollection[i].EndTime = this.mSubseqCollection[i+1].BeginTime;
					} 
				} 
			} 
		}
	}
}
