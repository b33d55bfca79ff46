namespace PelteTo
{
	// a session saved on the web (skeleton: the table of contents issue fills it in)
	public class CAFile
	{
		public string Title;
		public string Description;
		public string S3Name;
	}
}
