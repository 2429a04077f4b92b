/*
 * String-keyed table of double values built on DictionaryBase. Add throws on a repeated key, while
 * the indexer setter overwrites. The getter unboxes the stored object, so reading an absent key
 * throws rather than returning zero.
 */
using System;
using System.Text;
using System.Collections;

public class ParameterDictionary : DictionaryBase 
{
    public bool ContainsKey(String key) 
    {
        return this.Dictionary.Contains(key);
    }

    public double this [ String key ]
    {
        get { return (double)this.Dictionary[key]; }
        set { this.Dictionary[key] = value; }
    }

    public override String ToString()
    {
        StringBuilder tmp = new StringBuilder();
        // Writes one "key : value" line per entry, in the inner Hashtable's unspecified order.
        foreach(DictionaryEntry d in this)
        {
            tmp.Append(d.Key.ToString() + " : " + d.Value.ToString() + '\n');
        }
        return tmp.ToString();
    }

    public void Add(String key, double val)
    {
        this.Dictionary.Add(key,val);
    }

    public System.Collections.ICollection Keys
    {
        get
        {
            return this.Dictionary.Keys;
        }
    }
}
