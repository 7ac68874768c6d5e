/*
 * Holds the settings of one command action in a policy and converts them to and from an XML
 * element. GetXmlElement writes each setting as a child of a "CommandAgent" element, and LoadXml
 * reads the same child names back into a new instance. The two methods must keep matching element
 * names and value formats. ReturnCode is neither written nor read by either of them.
 */
using System;
using System.Xml.Linq;
using System.Linq;
using ElreVan.Utilities;
using System.Runtime.CompilerServices;

namespace ElreVan.Policy
{
	/// <summary>
	/// Being Serializable, every field, ReturnCode included, takes part in runtime serialization
	/// even though the XML form leaves ReturnCode out.
	/// </summary>
	[Serializable]
	public class CommandAgent
	{
		#region Private Attributes

			private int returnCode;
			private string executer;
			private string fileOrFolderPath;
			private string copyTo;
			private string arguments;
			private CopyOption copyOption;
			private bool runInteractively;
			/// <summary>
			/// Kept as text; nothing here parses it or compares it with ReturnCode.
			/// </summary>
			private string successCode;
			private bool quitOnFailure;
		#endregion

		#region Properties
			public int ReturnCode
			{
		[MethodImpl(MethodImplOptions.NoInlining)]
				get { return returnCode; }
		[MethodImpl(MethodImplOptions.NoInlining)]
				set { returnCode = value; }
			}
			public string Executer
			{
		[MethodImpl(MethodImplOptions.NoInlining)]
				get { return executer; }
		[MethodImpl(MethodImplOptions.NoInlining)]
				set { executer = value; }
			}
			public string FileOrFolderPath
			{
		[MethodImpl(MethodImplOptions.NoInlining)]
				get { return fileOrFolderPath; }
		[MethodImpl(MethodImplOptions.NoInlining)]
				set { fileOrFolderPath = value; }
			}
			public string CopyTo
			{
		[MethodImpl(MethodImplOptions.NoInlining)]
				get { return copyTo; }
		[MethodImpl(MethodImplOptions.NoInlining)]
				set { copyTo = value; }
			}
			public string Arguments
			{
		[MethodImpl(MethodImplOptions.NoInlining)]
				get { return arguments; }
		[MethodImpl(MethodImplOptions.NoInlining)]
				set { arguments = value; }
			}
			public CopyOption FileCopyOption
			{
		[MethodImpl(MethodImplOptions.NoInlining)]
				get { return copyOption; }
		[MethodImpl(MethodImplOptions.NoInlining)]
				set { copyOption = value; }
			}
			public bool RunInteractively
			{
		[MethodImpl(MethodImplOptions.NoInlining)]
				get { return runInteractively; }
		[MethodImpl(MethodImplOptions.NoInlining)]
				set { runInteractively = value; }
			}
			public string SuccessCode
			{
		[MethodImpl(MethodImplOptions.NoInlining)]
				get { return successCode; }
		[MethodImpl(MethodImplOptions.NoInlining)]
				set { successCode = value; }
			}
			public bool QuitOnFailure
			{
		[MethodImpl(MethodImplOptions.NoInlining)]
				get { return quitOnFailure; }
		[MethodImpl(MethodImplOptions.NoInlining)]
				set { quitOnFailure = value; }
			}
		#endregion

		#region Public Methods


			/// <summary>
			/// Builds an Xml element holding the policy action parameters
			/// </summary>
			/// <returns>Xml element with the parameters</returns>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public XElement GetXmlElement()
			{
				Tracer.LogEntrace();

				// LoadXml does not check this root name; it only looks up the child elements.
				XElement xmlElement = new XElement("CommandAgent");

				// A null string property produces an empty element, so after LoadXml it comes back
				// as "" rather than null.
				xmlElement.Add(new XElement("Executer", Executer));
				xmlElement.Add(new XElement("Arguments", Arguments));
				// The enum is written as its member name so that Enum.Parse in LoadXml can read it
				// back.
				xmlElement.Add(new XElement("FileCopyOption", FileCopyOption.ToString()));
				xmlElement.Add(new XElement("FileOrFolderPath", FileOrFolderPath));
				xmlElement.Add(new XElement("CopyTo", CopyTo));
				// bool.ToString writes "True" or "False", which bool.Parse accepts.
				xmlElement.Add(new XElement("RunInteractively", RunInteractively.ToString()));
				xmlElement.Add(new XElement("SuccessCode", SuccessCode));
				xmlElement.Add(new XElement("QuitOnFailure", QuitOnFailure.ToString()));

				Tracer.LogExit();
				return xmlElement;
			}

			/// <summary>
			/// Gets the parameters from the XML Element.
			/// </summary>
			/// <param name="xmlElement">XmlElement to be parsed & data has to be loaded</param>
			/// <returns>CommandAgent.</returns>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public static CommandAgent LoadXml(XElement xmlElement)
			{
				// ReturnCode keeps its default of 0 on the loaded instance.
				CommandAgent retValue = new CommandAgent();

				// If any expected child is missing, Element returns null and reading Value throws,
				// so no partly loaded object is returned.
				retValue.Executer = xmlElement.Element("Executer").Value;
				retValue.Arguments = xmlElement.Element("Arguments").Value;
				// Enum.Parse here is case-sensitive and also accepts numeric text; an unknown name
				// throws ArgumentException.
				retValue.FileCopyOption = (CopyOption) Enum.Parse(typeof(CopyOption), xmlElement.Element("FileCopyOption").Value);
				retValue.FileOrFolderPath = xmlElement.Element("FileOrFolderPath").Value;
				retValue.CopyTo = xmlElement.Element("CopyTo").Value;
				// Text other than true or false, in any letter case, makes bool.Parse throw
				// FormatException.
				retValue.RunInteractively = bool.Parse(xmlElement.Element("RunInteractively").Value);
				retValue.SuccessCode = xmlElement.Element("SuccessCode").Value;
				retValue.QuitOnFailure = bool.Parse(xmlElement.Element("QuitOnFailure").Value);
				return retValue;
			}
			#endregion
	}
}
