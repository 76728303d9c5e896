// Stand-in for the Critias Tree System: keeps the wind quality it is given, renders no trees.
using UnityEngine;

public class TreeSystem : MonoBehaviour
{
    [SerializeField] private int m_TreeWindQuality;

    public void SetTreeWindQuality(int quality) => m_TreeWindQuality = quality;
}
