using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Runtime.CompilerServices;

namespace ElreVan.Reports
{
	/// <summary>
	/// Writes a header row of ColumnNames, then one row per dictionary in Data with values in
	/// column order.
	/// </summary>
	public class CSVExport
	{
		private FileStream fileStream;
		private StreamWriter streamWriter;

		public string FilePath;
		public CSVData DataToExport;

		[MethodImpl(MethodImplOptions.NoInlining)]
		private CSVExport(CSVData dataToExport, string filePath)
		{
			FilePath = filePath;
			DataToExport = dataToExport;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CleanUp()
		{
			if (fileStream != null)
			{
				if (streamWriter != null)
				{
					// The writer is flushed and closed before the stream so buffered text reaches
					// the file.
					streamWriter.Flush();
					streamWriter.Close();
					streamWriter = null;
				}

				fileStream.Close();
				fileStream = null;
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string ConvertPropertyNamesCSV()
		{
			StringBuilder retValue = new StringBuilder();
			bool firstLoop = true;
			foreach (string currColumnName in DataToExport.ColumnNames)
			{
				if (firstLoop)
					firstLoop = false;
				else
					retValue.Append(',');

				EscapeAndAppendString(retValue, currColumnName);
			}
			return retValue.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string ConvertDictionaryToCSV(Dictionary<string, object> row)
		{
			StringBuilder retValue = new StringBuilder();
			bool first = true;
			string dictionaryValue;
			foreach (string currColumnName in DataToExport.ColumnNames)
			{
				if (!first)
					retValue.Append(',');
				else
					first = false;

				// A column missing from the row gives an empty field, so every row has as many
				// fields as the header.
				dictionaryValue = string.Empty;
				if (row.ContainsKey(currColumnName))
					dictionaryValue = System.Convert.ToString(row[currColumnName]);

				EscapeAndAppendString(retValue,dictionaryValue );
			}
			return retValue.ToString();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CreateFileStream()
		{
			fileStream = new FileStream(FilePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Write);
			streamWriter = new StreamWriter(fileStream);
		}
		/// <summary>
		///		Does all the work of escaping things that are suspect before printing to the file
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void EscapeAndAppendString(StringBuilder dest, string source)		
		{
			// A null value appends nothing, leaving an empty field between the commas.
			if (source == null) return;
				
			// first scan the string to see if there is some thing nasty in there
			// so we can prevent the work of transformation
			bool needsQuotes = false; 
			// A field holding a tab, line break, space, quote or comma is wrapped in quotes with
			// each quote doubled: a"b becomes "a""b".
			for(int i=0; i < source.Length; i++) 
			{
				char curChar = source[i];
				switch(curChar) 
				{
					case '\t':
					case '\n':
					case '\r':
					case ' ':
					case '"':
					case ',':
						needsQuotes = true;
						break;
					default :
						break;
				}
				if (needsQuotes)
					break;
			}
			if (!needsQuotes) 
			{
				dest.Append(source);
				return;
			}

			// Do the transformation

			// append beginning  quote
			dest.Append('"');

			// walk the string and replace chars as needed
			for(int i=0; i<source.Length; i++) 
			{
				char srcChar = source[i];
				// handle the quote first
				if ( srcChar == '"' ) 
					dest.Append( '"' ); // double up quotes as we go

				dest.Append( srcChar );
			}

			//append end quote
			dest.Append('"');
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Export(CSVData dataToExport, string filePath)
		{
			// The stream opens with OpenOrCreate, which does not truncate; deleting first keeps
			// bytes of a longer earlier file from trailing the new content.
			if (File.Exists(filePath))
				File.Delete(filePath);

			CSVExport worker = new CSVExport(dataToExport, filePath);
			// ++ create the .CSV file
			worker.CreateFileStream();

			// The file is closed also when a row fails to write.
			try
			{
				// When Data is null the file is still created but stays empty, without a header row.
				if (worker.DataToExport.Data != null && worker.streamWriter != null)
				{
					// ++ Generate the header row
					worker.WriteFirstObjectInformation();

					// ++ Write the .csv file data
					string csvSingleObject;

					foreach (Dictionary<string, object> currObject in worker.DataToExport.Data)
					{
						csvSingleObject = worker.ConvertDictionaryToCSV(currObject);
						worker.WriteToFile(csvSingleObject);
					}
				}
			}
			finally
			{
				worker.CleanUp();
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void WriteFirstObjectInformation()
		{
			WriteToFile(ConvertPropertyNamesCSV());
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void WriteToFile(string line)
		{
			streamWriter.WriteLine(line);
		}


	}
}
