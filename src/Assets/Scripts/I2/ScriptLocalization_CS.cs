namespace I2.Loc
{
	// the scripts' access to the terms of the language source
	public static class ScriptLocalization_CS
	{
		public static string Get(string term)
		{
			return LocalizationManager.GetTermTranslation(term) ?? term;
		}
	}
}
