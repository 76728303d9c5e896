/*
 * Declares empty, overridable achievement operations (unlock, progress update, conditional update,
 * reset, UI, snapshot) and lifecycle-style hooks. A subclass supplies the behavior, and
 * UpdateAchievement returns false until it is overridden.
 */
namespace Achievements
{
    public class AchievementsBase
    {

        public AchievementsManager Parent;
        public bool CheatsEnabled = true;

        #region unity functions

        /// <summary>
        /// This class does not derive from MonoBehaviour, so Unity never calls these hooks itself;
        /// an owner has to forward them.
        /// </summary>
        internal virtual void Awake()
        {

        }
        internal virtual void OnEnable()
        {

        }
        internal virtual void Update()
        {

        }
        #endregion

        #region base functions

        public virtual void ResetAchievements()
        {

        }


        public virtual void UnlockAchievement(string achievement)
        {

        }

        public virtual bool UpdateAchievement(string achievement, uint maxValue, uint step = 1, uint progressNotificationStep = 1)
        {
            return false;
        }

        public virtual void UpdateAchievementConditional(string achievement, uint maxValue, string conditionKey)
        {
        }

        public virtual void ShowAchievementUI()
        {

        }

        public virtual void GrabAchievementSnapshot()
        {
        }

        #endregion
    }
}
