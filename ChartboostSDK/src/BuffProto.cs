/// <summary>
/// Buff definition record whose key property returns its id.
/// </summary>
public class BuffProto : ProtoFace
{
	public int		id;
	public int		second;
	public int		rate;
	public int		desc;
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
