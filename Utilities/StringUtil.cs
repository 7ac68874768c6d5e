using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;

namespace ElreVan.Utilities
{
	public class StringUtil
	{
		#region DoubleQuotes

		/// <summary>
		/// Only the first character is checked, so input already starting with a quote comes back
		/// unchanged; input must not be null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string AddDoubleQuotes(string input)
		{
			if(!input.StartsWith("\"")) input = "\"" + input + "\"";
			return input;
		}

		/// <summary>
		/// Each end is stripped on its own: "\"a b\"" gives "a b", and a lone "\"" gives an empty
		/// string.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string RemoveDoubleQuotes(string input)
		{
			if(input.StartsWith("\"")) input = input.Remove(0,1);
			if(input.EndsWith("\"")) input = input.Remove(input.Length -1, 1);
			return input;
		}
		#endregion

		/// <summary>
		/// Keeps the first occurrence of each value in input order; matching is case-sensitive and
		/// a null entry throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<String> RemoveDuplicates(List<String> inputList)
		{
			Dictionary<string, int> uniqueStore = new Dictionary<string, int>();
			List<String> finalList = new List<string>();

			foreach (String currValue in inputList)
				if (!uniqueStore.ContainsKey(currValue))
				{
					uniqueStore.Add(currValue, 0);
					finalList.Add(currValue);
				}
			return finalList;
		}

		/// <summary>
		/// Also drops duplicates from the input; entries to remove that are not present are
		/// ignored.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<String> RemoveEntriesFromList(List<String>	inputList, List<string> entriesToRemove)
		{
			Dictionary<string, int> uniqueStore = new Dictionary<string, int>();
			List<String> finalList				= new List<string>();

			foreach(String currValue in inputList)
				if (!uniqueStore.ContainsKey(currValue))
					uniqueStore.Add(currValue, 0);

			foreach(String currValue in entriesToRemove)
				uniqueStore.Remove(currValue);

			foreach( String currValue in uniqueStore.Keys)
				finalList.Add(currValue);

			return finalList;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<String> GetCommaSeperatedValues(string input)
		{
			List<string> strings = new List<string>();

			// The pattern matches the separators: a comma with the spaces and brackets before it, and
			// those at either end of the input. The values between them are kept trimmed, and empty
			// ones are dropped.
			string[] col = new Regex(" *\\(*\\)* *,|^ *\\(*\\)* *| *\\(*\\)* *$").Split(input);

			foreach (string value in col)
				if (value.Trim().Length > 0)
					strings.Add(value.Trim());

			return strings;
		}
		/// <summary>
		/// Quick helper method that allows to insert a value at a particular possition in a string
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<string> Insert(List<String> input, int startIndex, string value)
		{
			// startIndex must not exceed the length of any string in the list.
			List<String> output = new List<string>();
			foreach (string currValue in input)
				output.Add(currValue.Insert(startIndex, value));
			return output;
		}
	}

}
