/*
 * Extends the rope setup so that, after the base Awake, both ends get the child RepairHolder as
 * filter holder. Every attach to that holder raises the WaterFilterIn mission event.
 */
namespace GoldDigger
{
    public class WaterBigRopeType2 : RopeType2
    {
        private Holder _WaterFilterHolder;

        public override void Awake()
        {
            base.Awake();
            _WaterFilterHolder = GetComponentInChildren<RepairHolder>();
            endRope.FilterHolder = _WaterFilterHolder;
            startRope.FilterHolder = _WaterFilterHolder;

            _WaterFilterHolder.OnAttach += _WaterFilterHolder_OnAttach;
        }

        private void _WaterFilterHolder_OnAttach()
        {
            Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.WaterFilterIn, null, null);
        }
    }
}
