/*
 * Typed DictionaryBase that maps string keys to BeginEndPair values. ToString writes one "key :
 * value" line per entry in hashtable order, and a null value makes it throw.
 */
using System;
using System.Collections;
using System.Text;
using cyrivik;

public class SubsequenceTimingDictionary : DictionaryBase 
{
	public BeginEndPair this[string key]
	{
		get 
		{ 
			return (BeginEndPair)Dictionary[key]; 
		}
		set 
		{ 
			Dictionary[key] = value; 
		}
	}
	
	public override string ToString()
	{
		StringBuilder sb = new StringBuilder();
		foreach (DictionaryEntry entry in this)
		{
			sb.Append(entry.Key + " : " + entry.Value.ToString()).Append(Environment.NewLine);
		}
		return sb.ToString();
	}
	
	public void Add(string key, BeginEndPair val)
	{
		Dictionary.Add(key, val);
	}
}
