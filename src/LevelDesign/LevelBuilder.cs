/*
 * Builds the current level at startup and keeps the saved level index that decides which level and
 * which special mode come next. Awake loads the prefabs from Resources, then InstantiateLevel asks
 * GetCurrentLevel for a Level, walks GetLevelContent's pattern sequence and chains each instance
 * end to start, filling coins as it goes. GetCurrentLevel seeds Random with the level index first,
 * so every random choice made while building a given index repeats on each load. The static
 * properties read the saved index, plus two statics copied from inspector fields, so other code
 * can query special-level state without an instance.
 */
using System.Collections.Generic;
using System.Linq;
using Entities.LevelDesign;
using Gameplay.Player;
using JetBrains.Annotations;
using LevelDesign.SpecialModes;
using AlreNor.Services;
using AlreNor.Services.CustomUserData;
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Tools.Extensions;
using NaughtyAttributes;
using UnityEngine;
using Random = UnityEngine.Random;

namespace LevelDesign {
    public class LevelBuilder : MonoBehaviour {
        [SerializeField] private bool forceSpecialMode;
        /// <summary>
        /// Static copies of the serialized overrides, set in Awake, so the static properties below
        /// can honour the inspector settings.
        /// </summary>
        private static bool forceSpecialModeStatic;
        private static Mode specialModeStatic;
        [SerializeField] [ShowIf("forceSpecialMode")]
        private Mode specialMode;
        [SerializeField] private Level testLevel;
        public const int SpecialLevelInterval = 4;
        private List<Level> startLevels;
        private List<Level> randomLevels;
        private List<Pattern> allPatterns;
        private Coin coinPrefab;

        /// <summary>
        /// True once the index has moved past a special level. Index 3 is special, and a win makes
        /// it 4, which gives 4 % 4 == 0, so this reports that the level just finished was special.
        /// </summary>
        public static bool WasSpecialLevel {
            get {
                if (Application.isEditor && forceSpecialModeStatic) return true;
                return CurrentLevelIndex > 0 && CurrentLevelIndex % SpecialLevelInterval == 0;
            }
        }

        /// <summary>
        /// True for indices 3, 7, 11 and so on, because (index + 1) is a multiple of
        /// SpecialLevelInterval, which makes every fourth level special.
        /// </summary>
        public static bool IsSpecialLevel {
            get {
                if (Application.isEditor && forceSpecialModeStatic) return true;
                return CurrentLevelIndex > 0 && (CurrentLevelIndex + 1) % SpecialLevelInterval == 0;
            }
        }

        /// <summary>
        /// Backed by DataSave under "current_level" and defaulting to 0, so the index survives
        /// restarts; every increment or decrement here is saved at once.
        /// </summary>
        public static int CurrentLevelIndex {
            get => DataSave.Get("current_level", 0);
            private set => DataSave.Set("current_level", value);
        }

        public static Mode CurrentSpecialLevel {
            get {
                if (Application.isEditor && forceSpecialModeStatic)
                    return specialModeStatic;
                else
                    return EnumUtils.LoopElement<Mode>(CurrentLevelIndex / SpecialLevelInterval + 1);
            }
        }

        private void Awake() {
            // These must be copied before InstantiateLevel, because IsSpecialLevel and
            // CurrentSpecialLevel read them while the level is chosen.
            forceSpecialModeStatic = forceSpecialMode;
            specialModeStatic = specialMode;
            
            // Must run before InstantiateLevel, which indexes startLevels and randomLevels and
            // draws from allPatterns and coinPrefab.
            LoadResources();
            InstantiateLevel();

            EventListenerCenter.Default.SubscribeUntilDestroy<bool>("victory", gameObject, win => {
                // Only a win advances the saved index; the level already built is not rebuilt
                // here.
                if (win) CurrentLevelIndex++;
            });
        }

        private void InstantiateLevel() {
            var level = GetCurrentLevel();
            var start = Vector3.zero;
            // The first pattern starts at the world origin; each later one starts where the
            // previous instance ends. GetLevelContent is lazy, so pattern draws happen inside this
            // loop, after GetCurrentLevel has seeded Random.
            foreach (var pattern in GetLevelContent(level)) {
                var patternInstance = Instantiate(pattern);
                patternInstance.SetStartPoint(start);

                SetupCoinGroups(patternInstance);
                start = patternInstance.GetEndPoint();
            }
        }

        private void SetupCoinGroups(Pattern patternInstance) {
            // Keeps exactly one randomly chosen CoinGroup per GroupTag and destroys the rest. For
            // tags A, A, B, one of the two A groups survives with the single B group, and the
            // other A group is destroyed.
            var unavailableGroups = patternInstance.GetComponentsInChildren<CoinGroup>().ToList();
            var availableGroups = new List<CoinGroup>();

            foreach (var tag in new HashSet<string>(unavailableGroups.Select(g => g.GroupTag))) {
                var selectedGroup = unavailableGroups.FindAll((g) => g.GroupTag == tag).ToList().RandomElement();
                availableGroups.Add(selectedGroup);
                unavailableGroups.Remove(selectedGroup);
            }
            
            unavailableGroups.ForEach(g => Destroy(g.gameObject));

            foreach (var group in availableGroups) {
                foreach (var spawn in group.GetComponentsInChildren<CoinSpawn>()) {
                    // Each coin is parented to its spawn point, so it moves with the pattern
                    // instance.
                    Instantiate(coinPrefab, spawn.transform);
                }
            }
        }
        
        private void LoadResources() {
            coinPrefab = Resources.Load<Coin>("CoinPrefab");
            startLevels = Resources.LoadAll<Level>("Levels/StartLevels").ToList();
            randomLevels = Resources.LoadAll<Level>("Levels/RandomLevels").ToList();
            allPatterns = Resources.LoadAll<Pattern>("Patterns").ToList();
        }

        private Level GetCurrentLevel() {
            var currentLvIndex = CurrentLevelIndex;
            // Seeding with the index makes the random level, pattern and coin-group picks the same
            // every time this index is built.
            Random.InitState(currentLvIndex);
            // In the editor a test level wins over everything, including special modes.
            if (Application.isEditor && testLevel != null) return testLevel;
            if (Application.isEditor && forceSpecialMode)
                MakeItSpecial(specialMode);
            else if (IsSpecialLevel)
                MakeItSpecial(CurrentSpecialLevel);

            // The first startLevels.Count indices use the fixed start levels in order; later
            // indices draw a seeded random level.
            if (currentLvIndex < startLevels.Count)
                return startLevels[currentLvIndex];


            return randomLevels.RandomElement();
        }

        private void MakeItSpecial(Mode mode) {
            // Throws if the mode has no entry in ModeMap.
            var type = ModesUtils.ModeMap[mode];
            // The new GameObject gets the mode component at once, so that component's Awake runs
            // here, before any pattern exists. This is why the modes look up obstacles and coins
            // in Start.
            new GameObject("SpecialMode", type);
        }

        private IEnumerable<Pattern> GetLevelContent(Level currentLevel) {
            Pattern lastPattern = null;

            if (currentLevel.HasFixedComposition)
                foreach (var pattern in currentLevel.FixedComposition) {
                    lastPattern = pattern;
                    yield return pattern;
                }
            else
                foreach (var difficulty in currentLevel.DifficultyComposition) {
                    lastPattern = GetPatternByDifficulty(difficulty);
                    yield return lastPattern;
                }

            // Guarantees the level ends on a Finish pattern. One is appended when the composition
            // is empty (lastPattern stays null) or when its last pattern is not Finish.
            if (lastPattern == null || lastPattern.Difficulty != Difficulty.Finish)
                yield return GetPatternByDifficulty(Difficulty.Finish);
        }

        /// <summary>
        /// Picks at random among all loaded patterns tagged with the requested difficulty.
        /// </summary>
        private Pattern GetPatternByDifficulty(Difficulty difficulty) => allPatterns.FindAll(p => p.Difficulty == difficulty).RandomElement();

        /// <summary>
        /// Changes only the saved index, without firing "victory"; the change takes effect the next
        /// time a LevelBuilder builds.
        /// </summary>
        public static void SkipLevel() {
            Debug.Log("Skipping level");
            CurrentLevelIndex++;
        }

        public static void RewindLevel() => CurrentLevelIndex = Mathf.Max(0, CurrentLevelIndex - 1);

        [UsedImplicitly]
        [Button("WinLevel")]
        public void WinLevel() => EventListenerCenter.Default.Trigger("victory", true);
    }
}
