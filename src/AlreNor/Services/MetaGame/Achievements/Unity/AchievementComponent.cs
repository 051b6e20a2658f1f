/*
 * Base for a Unity behaviour bound to one Achievement; subclasses can override Init to react when
 * a container assigns their achievement.
 */
using AlreNor.Services.MetaGame.Achievements.Model;
using UnityEngine;

namespace AlreNor.Services.MetaGame.Achievements.Unity
{
    public abstract class AchievementComponent : MonoBehaviour
    {
        public Achievement Achievement { get; private set; }

        public AchievementComponent(Achievement achievement)
        {
            Init(achievement);
        }

        public virtual void Init(Achievement achievement)
        {
            Achievement = achievement;
        }
    }
}
