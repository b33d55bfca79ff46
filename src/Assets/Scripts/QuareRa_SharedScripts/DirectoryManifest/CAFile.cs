namespace PelteTo
{
	// a session saved on the web
	public class CAFile
	{
		public string Title;
		public string Description;
		public string S3Name;
	}
}
