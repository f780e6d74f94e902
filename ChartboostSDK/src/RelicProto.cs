/// <summary>
/// Relic definition record whose key property returns its id.
/// </summary>
public class RelicProto : ProtoFace
{
	public int		id;
	public int		name;
	public int		desc;
	public int		unlock;
	public string	icon;
	public int		price;
	
	public int key
	{
		get
		{
			return this.id;
		}
	}
}
