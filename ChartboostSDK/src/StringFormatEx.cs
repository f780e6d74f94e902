/// <summary>
/// Number formatting extensions. A double shows infinity as is, or uses "n" with the given number
/// of decimals. With useScientific on and a value above 1,000,000, e.g. 1234567, it becomes
/// 1.235x10^6. An int is looked up as a language row and returns its Chinese or English text, or an
/// empty string if the row is missing.
/// </summary>
public static class StringFormatEx
{	
	public static string ToString(this double d, int accuracy)
	{
		if (double.IsInfinity(d))
		{
			return d.ToString();
		}
		else
		{
			if (PlayerData.Instance.useScientific && d > 1000000)
			{
				var s = d.ToString("e3").Split(new char[] { 'e' });
				return string.Format("{0}x10^{1}", s[0], int.Parse(s[1]));
			}
			else
			{
				return d.ToString("n" + accuracy);
			}
		}
	}
	
	public static string ToString(this int n, UnityEngine.SystemLanguage language)
	{
		var lang = ExcelReader.Get<LanguageProto>("LanguageProto", n);
		if (lang == null)
		{
			return string.Empty;
		}
		
		if (language == UnityEngine.SystemLanguage.Chinese || language == UnityEngine.SystemLanguage.ChineseSimplified)
		{
			return lang.chs;
		}
		else
		{
			return lang.en;
		}
	}
}
