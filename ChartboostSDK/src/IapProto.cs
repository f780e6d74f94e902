/// <summary>
/// Store product record keyed by id; productId selects the item in the store.
/// </summary>
public class IapProto : ProtoFace
{
	public int		id;
	public string	productId;
	public string	icon;
	public string	type;
	
	public int key
	{
		get
		{
			return this.id;
		}
	}
}
