/*
 * Each frame, reports any drop in _targetvolume through WysypEvent, then places each AllMeshPoints
 * entry between its matching BottomPoints and AllTopPoints entries by _targetvolume, hiding
 * _myMesh at 0.05 or below.
 */
using UnityEngine;

public class DredgeDirt : DirtBase
{
    public Transform[] AllMeshPoints;
    public Transform[] AllTopPoints;
    public Transform[] BottomPoints;
    

    void Start()
    {
      
    }

    void Update()
    {
        if(_targetvolume < _currvolume)
        {
            if(WysypEvent != null)
            {
                WysypEvent(_currvolume - _targetvolume);
            }
        }
        _currvolume = _targetvolume;
        _myMesh.enabled = _targetvolume > 0.05f;
        for(int i = 0; i< AllMeshPoints.Length; i++)
        {
            AllMeshPoints[i].localPosition = Vector3.Lerp(BottomPoints[i].localPosition, AllTopPoints[i].localPosition, _targetvolume);
        }
    }
}
