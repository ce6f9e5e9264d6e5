/*
 * Holds three kinds of level state, each built from kernel messages. ResourceManager's Setup
 * subscribes to two events. When level settings load, it clears its stock and adds the config's
 * "resources", resolving LevelSettingsService from the container at that moment. PushResourcesCmd
 * adds to the stock. Add and Take publish EventResourcesChanged once per call. SpellService keeps
 * the set of running spells, and HelperService keeps a guid-to-target map of shown arrows.
 */
using System.Collections.Generic;
using UniRx;
using uFrame.Kernel;
using GartaLin.Classes;

namespace GartaLin.Services
{
    /// <summary>
    /// The player's stock per resource type, starting from the level's config ("resources").
    /// Every change publishes EventResourcesChanged.
    /// </summary>
    public class ResourceManager : SystemService
    {
        /// <summary>
        /// A type missing from the dictionary counts as zero through GetCount. Entries are only
        /// ever changed, never removed.
        /// </summary>
        private readonly Dictionary<Resource.eType, int> stock = new Dictionary<Resource.eType, int>();

        public override void Setup()
        {
            OnEvent<LevelSettingsServiceLoadedEvent>().Subscribe(x =>
            {
                // Cleared first, so loading settings again starts from the config instead of
                // adding to the old stock.
                stock.Clear();
                Add(uFrameKernel.Container.Resolve<LevelSettingsService>().GetConfig().GetResources("resources"));
            });
            OnEvent<PushResourcesCmd>().Subscribe(x => Add(x.resources));
        }

        public int GetCount(Resource.eType type)
        {
            int count;
            return stock.TryGetValue(type, out count) ? count : 0;
        }

        public bool HasResources(Resource[] resources)
        {
            // Each entry is checked alone, not summed per type. Two entries of 3 of one type pass
            // against a stock of 4. An empty array returns true.
            foreach (var resource in resources)
            {
                if (GetCount(resource.Type) < resource.Count)
                {
                    return false;
                }
            }
            return true;
        }

        public void Add(Resource[] resources)
        {
            foreach (var resource in resources)
            {
                // With a stock of 2 and a Count of 3, the entry becomes 5. Repeated types in one
                // array add up.
                stock[resource.Type] = GetCount(resource.Type) + resource.Count;
            }
            // Published even when the array is empty.
            Publish(new EventResourcesChanged());
        }

        public void Take(Resource[] resources)
        {
            foreach (var resource in resources)
            {
                // Take itself does not check HasResources. With a stock of 2 and a Count of 3, the
                // entry becomes -1.
                stock[resource.Type] = GetCount(resource.Type) - resource.Count;
            }
            Publish(new EventResourcesChanged());
        }
    }

    /// <summary>
    /// Which spells run, from their started and stopped events.
    /// </summary>
    public class SpellService : SystemService
    {
        private readonly HashSet<eSpellType> running = new HashSet<eSpellType>();

        public override void Setup()
        {
            running.Clear();
            // Because this is a set, starting a spell twice keeps one entry and a single stop ends
            // it. Stopping a spell that is not running does nothing.
            OnEvent<OnSpellStartedEvent>().Subscribe(x => running.Add(x.spellType));
            OnEvent<OnSpellStoppedEvent>().Subscribe(x => running.Remove(x.spellType));
        }

        public bool IsSpellRunning(eSpellType spellType)
        {
            return running.Contains(spellType);
        }
    }

    /// <summary>
    /// Helper arrows over map objects, kept by the object's guid.
    /// </summary>
    public class HelperService : SystemService
    {
        private readonly Dictionary<string, ResourceMapEntity> arrows = new Dictionary<string, ResourceMapEntity>();

        public void ShowArrow(string guid, ResourceMapEntity target)
        {
            // Showing an arrow again for the same guid replaces its target. Hiding an unknown guid
            // does nothing.
            arrows[guid] = target;
        }

        public void HideArrow(string guid)
        {
            arrows.Remove(guid);
        }
    }
}
