/*
 * Shared base for list entries. It holds the common UI parts and provides key sorters, ascending
 * and descending, for proto lists. Its new-flag toggle does nothing when no flag image is set.
 */
using UnityEngine;
using UnityEngine.UI;
using GameKit.Base;

public class ContentItemBase : MonoBehaviour {

	public Image icon;
	public Text itemName;
	public Text description;
	public Image newFlag;

	public static int SortWithKey(ProtoFace a, ProtoFace b)
	{
		return a.key - b.key;
	}
	
	public static int SortWithKeyInverse(ProtoFace a, ProtoFace b)
	{
		return b.key - a.key;
	}

	public virtual void Init(ProtoFace proto)
	{
		ShowNewFlag(false);
	}

	public void ShowNewFlag(bool tf)
	{
		if (this.newFlag)
		{
			this.newFlag.gameObject.SetActive(tf);
		}
	}
}
