namespace SaveSystem
{
	// A component saved as one XmlBase (XmlGameObject.BaseComponents).
	public interface ISerializableComponentToBase
	{
		XmlBase SerializeToXmlBase();

		void DeserializeToBase(XmlBase data);
	}
}
