namespace ElreVan.Policy
{
	/// <summary>
	/// How a command copies FileOrFolderPath to CopyTo: whether files already at the destination
	/// are replaced, as FileUtil.CopyDirectory's overwriteexisting decides.
	/// </summary>
	public enum CopyOption
	{
		/// <summary>Files already at the destination are kept, and the copy reports a failure.</summary>
		DoNotOverwrite,
		/// <summary>Files already at the destination are replaced.</summary>
		Overwrite
	}
}
