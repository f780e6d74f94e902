/// <summary>
/// Upgrade definition record whose key property returns its id. Its unlock requirements and effects
/// come in numbered pairs, slot 1 and slot 2, each with its own building, quantity, effect, plus
/// and multiplier fields.
/// </summary>
public class UpgradeProto : ProtoFace
{
	public int		id;
	public int		name;
	public int		unlockByBuild1;
	public int		quantityNeed1;
	public int		unlockByBuild2;
	public int		quantityNeed2;
	public double	unlockByBrain;
	public double	unlockByHandMade;
	public int		unlockByUpgrade;
	public int		unlockByAchievement;
	public double	basePrice;
	public int		effect1;
	public int		effectBy1;
	public double	valuePlus1;
	public double	valueMul1;
	public int		effect2;
	public int		effectBy2;
	public double	valuePlus2;
	public double	valueMul2;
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
