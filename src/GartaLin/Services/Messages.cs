/*
 * Defines the plain message classes passed through the kernel's publish and subscribe. They hold
 * only public fields, which the host prints by reflection, so every field shows in the transcript.
 * Among the code shown, ResourceManager resets its stock on LevelSettingsServiceLoadedEvent, adds
 * PushResourcesCmd resources and publishes EventResourcesChanged. SpellService tracks the spell
 * started and stopped events. The level scene's buttons publish the snow storm and spell events.
 * Empty classes carry no data; only their type is printed.
 */
using System.Collections.Generic;
using UnityEngine;
using GartaLin.Classes;
using GartaLin.Interfaces;

namespace GartaLin.Services
{
    // Visual commands: the renderer is not rebuilt, so the message itself is the result.

    public class PlayFXCmd
    {
        public string fxName;
        public Vector3 position;
        public object owner;
        public float timeout;
    }

    public class StopFxCmd
    {
        public object owner;
    }

    public class ShowTaskMarkerErrorCmd
    {
        public ITaskTarget target;
    }

    public class ShowTaskMarkerCmd
    {
        public ITaskTarget target;
        /// <summary>
        /// True unless the sender sets it to false.
        /// </summary>
        public bool isNormal = true;
    }

    public class HideTaskMarkerCmd
    {
        public ITaskTarget target;
    }

    public class HideAttentionCmd
    {
        public ITaskTarget target;
    }

    public class ShowSimplebarCmd
    {
        public ITaskTarget target;
    }

    public class HideSimplebarCmd
    {
        public ITaskTarget target;
    }

    public class ProgressSimplebarCmd
    {
        public ITaskTarget target;
        public float progress;
    }

    public class ThrowStarsCmd
    {
        public Vector3 position;
    }

    public class ShowFloatText
    {
        public Vector3 position;
        public string text;
    }

    public class GoalUpdateAttentionCmd
    {
    }

    // Game state messages.

    public class ShowHintCmd
    {
        /// <summary>
        /// Every override stays null unless it is set. All show flags start true, so a bare command
        /// shows every section, and click starts false.
        /// </summary>
        public IHintable target;
        public string overrideHeader;
        public string overrideDescription;
        public string overrideRequireString;
        public string overrideProduceString;
        public string overrideWillProduceString;
        public string overrideStackString;
        public Resource[] overrideRequire;
        public Resource[] overrideProduce;
        public Resource[] overrideWillProduce;
        public Resource[] overrideStack;
        public WorkerEntity.eWorkerType workerType;
        public bool showHeader = true;
        public bool showDescription = true;
        public bool showRequire = true;
        public bool showProduce = true;
        public bool showWillProduce = true;
        public bool showStack = true;
        public bool click;
        /// <summary>
        /// Header colour when the sender sets none.
        /// </summary>
        public Color headerColor = Color.white;
    }

    public class HideHintCmd
    {
        public IHintable target;
    }

    public class CancelTaskCmd
    {
        public ITaskTarget taskTarget;
    }

    public class EventTaskCreated
    {
    }

    public class EventTaskCancelled
    {
    }

    public class EventTaskCompleted
    {
    }

    public class PushResourcesCmd
    {
        /// <summary>
        /// ResourceManager adds each Count to its stock, so a negative Count lowers the stock.
        /// </summary>
        public Resource[] resources;
        public bool isPlayerAchievement;
    }

    public class EventResourcesChanged
    {
    }

    public class ShowFloatResources
    {
        public Resource[] resources;
        public Vector3 position;
    }

    public class PushScoreCmd
    {
        public int score;
    }

    public class AchievementCounterEvent
    {
        public string ev;
        public int count;
    }

    public class GoalEventCmd
    {
        public string ev;
        public object[] data;
    }

    public class DayLeftEvent
    {
    }

    public class StartSnowStormEvent
    {
        /// <summary>
        /// The level scene's storm button sends 3.
        /// </summary>
        public int tapCount;
    }

    public class OnSpellStartedEvent
    {
        /// <summary>
        /// SpellService adds this type to its running set on start and removes it on stop.
        /// </summary>
        public eSpellType spellType;
    }

    public class OnSpellStoppedEvent
    {
        public eSpellType spellType;
    }

    public class LevelSettingsServiceLoadedEvent
    {
    }

    public class SendAnalyticsEvent
    {
        public string name;
        /// <summary>
        /// The host prints a dictionary as a list of pairs, for example "[[a, 1], [b, 2]]", and a
        /// null dictionary as "null".
        /// </summary>
        public Dictionary<string, object> parameters;
    }

    public class ScoreData
    {
        public int starsCount;
        public float time;
        public int pointsCount;
    }
}
