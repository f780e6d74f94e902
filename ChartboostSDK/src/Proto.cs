
//Auto Generate
public enum PriceType
{
    None,	// "无";
    Gold,	// "金币";
    Token,	// "钻石";
}

//Auto Generate
public interface ProtoFace
{
	int key{ get; }
}
