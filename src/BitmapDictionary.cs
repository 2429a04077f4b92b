/*
 * Typed DictionaryBase that maps string keys to int values, with a reverse lookup from a value
 * back to its key.
 */
using System;
using System.Collections;
using System.Text;

public class BitmapDictionary : DictionaryBase 
{
	public bool ContainsKey(string key)
	{
		return Dictionary.Contains(key);
	}
	
	/// <summary>
	/// Scans the entries in hashtable order and returns the first key whose value matches, or "?"
	/// when none does. If several keys share a value, which one comes back is not fixed.
	/// </summary>
	public string ReverseLookup(int val)
	{
		foreach (DictionaryEntry entry in this)
		{
			if ((int)entry.Value == val)
				return (string)entry.Key;
		}
		return "?";
	}
	
	public int this[string key]
	{
		get 
		{ 
			return (int)Dictionary[key]; 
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
	
	public void Add(string key, int val)
	{
		Dictionary.Add(key, val);
	}
	
	public System.Collections.ICollection Keys
	{
		get { return Dictionary.Keys; }
	}
}
