/// <summary>
/// Building definition record whose key property returns its id.
/// </summary>
public class BuildingProto : ProtoFace
{
	public int		id;
	public int		name;
	public double	baseCost;
	public double	baseBps;
	public string	icon;
	public int		description;
	
	public int key
	{
		get
		{
			return this.id;
		}
	}
}
