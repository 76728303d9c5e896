using System.Collections.Generic;

namespace SaveSystem
{
	// A component that saves itself as keys. By default the keys are restored onto the members they name
	// (fields or properties of the component, its game object or transform; dotted paths like "MyTrigger.enabled").
	public interface ISerializableComponent
	{
		List<XmlKey> Serialize();

		void Deserialize(List<XmlKey> data)
		{
			XmlKey.RestoreKeys(this, data);
		}

		void AfterDeserialize()
		{
		}
	}
}
