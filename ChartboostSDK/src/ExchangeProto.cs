/// <summary>
/// Exchange offer record keyed by id; name and desc are language-table ids.
/// </summary>
public class ExchangeProto : ProtoFace
{
	public int		id;
	public int		name;
	public int		desc;
	public int		price;
	public int		amount;
	public string	icon;
	
	public int key
	{
		get
		{
			return this.id;
		}
	}
}
