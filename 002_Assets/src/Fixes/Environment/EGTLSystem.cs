using UnityEngine;

// Thunder and lightning of the legacy ElementsGator, active during rain: every few seconds a
// strike; near strikes flash the clouds (EGEventsManager.OnTLActive), distant ones only rumble.
public class EGTLSystem : MonoBehaviour
{
    public bool DistantThundersOnly;
    public Vector2 StrikeInterval = new Vector2(5f, 20f);

    private float _nextStrike;

    private void OnEnable()
    {
        _nextStrike = Random.Range(StrikeInterval.x, StrikeInterval.y);
    }

    private void Update()
    {
        _nextStrike -= Time.deltaTime;
        if (_nextStrike > 0f)
            return;
        _nextStrike = Random.Range(StrikeInterval.x, StrikeInterval.y);
        if (!DistantThundersOnly)
            EGEventsManager.Instance.TrigTLActive();
    }

    public void AutoDeactivate()
    {
        gameObject.SetActive(false);
    }
}
