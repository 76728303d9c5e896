using DalvoDor.EGSystem;

namespace GoldDigger
{
    // The game's view of the Environment Gator clock.
    public class EGInterface
    {
        private static EGInterface _instance;

        public static EGInterface Instance
        {
            get { return _instance ?? (_instance = new EGInterface()); }
        }

        // How far the current day cycle has run, 0 to 100.
        public float GetEGDayCyclePercentage()
        {
            EGEngine engine = EGEngine.Instance;
            if (engine == null || engine.TimeModule == null || engine.TimeModule.DayCycleInSeconds <= 0f)
                return 0f;
            return engine.TimeModule.CurrentCycleTime / engine.TimeModule.DayCycleInSeconds * 100f;
        }
    }
}
