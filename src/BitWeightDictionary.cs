/*
 * Typed wrapper over DictionaryBase that maps string keys to double weights. Add throws on a
 * duplicate key, and reading a missing key throws when the null result is cast to double.
 */
using System;
using System.Collections;
using System.Text;

public class BitWeightDictionary : DictionaryBase 
{
	public double this[string key]
	{
		get 
		{ 
			return (double)Dictionary[key]; 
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
			sb.Append(entry.Key + " : " + entry.Value).Append(Environment.NewLine);
		}
		return sb.ToString();
	}
	
	public void Add(string key, double val)
	{
		Dictionary.Add(key, val);
	}
}
