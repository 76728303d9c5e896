using System.Collections.Generic;
using SaveSystem;

public partial class Pond
{
    public List<XmlKey> Serialize()
    {
        List<XmlKey> data = new List<XmlKey>();
        data.Add(new XmlKey("CurrDepth", CurrDepth));
        data.Add(new XmlKey("_drainingWater", _drainingWater));
        return data;
    }
}
