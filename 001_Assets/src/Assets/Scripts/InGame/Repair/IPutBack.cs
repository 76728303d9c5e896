// A part of a repair group that can be put back in place (ObjectsGroupToRepair).
public interface IPutBack
{
	void PutBack();
}
