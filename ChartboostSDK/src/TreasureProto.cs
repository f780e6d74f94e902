/// <summary>
/// Treasure definition record whose key property returns its id.
/// </summary>
public class TreasureProto : ProtoFace
{
	public int		id;
	public int		prob;
	public int		rate;
	public int		unlock;
	public string	icon;
	public int		name;
	public int		cd;
	
	public int key
	{
		get
		{
			return this.id;
		}
	}
}
