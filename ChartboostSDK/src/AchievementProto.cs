/// <summary>
/// Achievement record keyed by its id; name and description are language-table ids, and reward is
/// the token count paid on claim.
/// </summary>
public class AchievementProto : ProtoFace
{
	public int		id;
	public string	gamecenterId;
	public string	googleId;
	public int		name;
	public int		prev;
	public string	type;
	public int		building;
	public double	quantity;
	public int		description;
	public string	icon;
	public int		point;
	public int		report;
	public int		reward;
	
	public int key
	{
		get
		{
			return this.id;
		}
	}
}
