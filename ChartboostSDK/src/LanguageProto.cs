/// <summary>
/// Localized text row keyed by id, with English and Chinese strings.
/// </summary>
public class LanguageProto : ProtoFace
{
	public int		id;
	public string	en;
	public string	chs;
	
	public int key
	{
		get
		{
			return this.id;
		}
	}
}
