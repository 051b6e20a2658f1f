/*
 * Maps a level number and a pattern index to a PatternDescriptor, taken either from hand-built
 * scripted levels or from procedural level settings resolved through the generator's picker.
 * Levels below the scripted count are scripted and later ones are procedural. When there are no
 * procedural settings, the last scripted level repeats instead. Each procedural pick's name and
 * index are stored in a JSON tree keyed by level, then by index, and saved through DataCache, so
 * the same level and index replay the same pattern in later sessions. Init must run before
 * GetPattern, because Init loads that tree.
 */
using System.Collections.Generic;
using UnityEngine;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Tools.Extensions;

namespace AlreNor.Services.GameTools.LevelGenerator
{
    public class StageChooser : PatternChooser
    {
        /// <summary>
        /// Cache slot for the tree of past procedural picks, shaped as {level: {index: {name,
        /// index}}}.
        /// </summary>
        private static string CACHE_KEY = "LEVEL_GENERATOR_STAGE_SAVED";

        /// <summary>
        /// When true, procedural level ranges are matched against the level number minus the
        /// scripted count, so the first procedural level is looked up as 0.
        /// </summary>
        [SerializeField] private bool ResetCounterForProceduralLevels = false;
        [SerializeField] private List<ScriptedStageLevel> ScriptedLevels = null;
        [SerializeField] private List<ProceduralStageLevel> ProceduralLevels = null;

        /// <summary>
        /// Set in Init; an empty object when nothing has been cached yet.
        /// </summary>
        JSONObject savedPattern;

        internal override void Init(LevelGeneratorBehaviour instance)
        {
            base.Init(instance);

            savedPattern = DataCache.GetJSONObject(CACHE_KEY);
            if (savedPattern == null)
            {
                savedPattern = new JSONObject();
            }
        }

        public int GetLevelLength(int level)
        {
            // Uses the same branch rule as GetPattern, so the length reported matches the patterns
            // GetPattern can return for that level.
            if (level < ScriptedLevels.Count || ProceduralLevels.Count == 0)
            {
                // Only reached past the scripted range when there are no procedural levels: with 5
                // scripted levels, level 8 clamps to 4, and negative levels clamp to 0.
                level = Mathf.Clamp(level, 0, ScriptedLevels.Count - 1);
                return ScriptedLevels[level].Patterns.Count;
            }
            else
            {
                return GetProceduralLevel(level).Patterns.Count;
            }
        }

        internal override PatternDescriptor GetPattern(Dictionary<string, object> data)
        {
            // Both values must be boxed ints; any other boxed type makes these unboxing casts
            // throw.
            int level = (int)data["level"];
            int index = (int)data["index"];

            //--scripted level
            if (level < ScriptedLevels.Count || ProceduralLevels.Count == 0)
            {
                //-- clamp
                level = Mathf.Clamp(level, 0, ScriptedLevels.Count - 1);

                ScriptedStageLevel LevelSettings = ScriptedLevels[level];
                // Out-of-range indices repeat the first or last pattern instead of throwing.
                index = Mathf.Clamp(index, 0, LevelSettings.Patterns.Count - 1);
                return LevelSettings.Patterns[index];
            }
            else
            {
                //-- check cache
                if (savedPattern.Has(level.ToString()) == true)
                {
                    JSONObject LevelCached = savedPattern[level.ToString()].AsObject;
                    if (LevelCached.Has(index.ToString()) == true)
                    {
                        JSONObject PatternCached = LevelCached[index.ToString()].AsObject;
                        Dictionary<string, object> datas = new Dictionary<string, object>
                        {
                            { "name",  PatternCached["name"].AsString },
                            { "index",  PatternCached["index"].AsInt }
                        };
                        return levelGeneratorInstance.GetPicker().GetPattern(datas);
                    }
                }
                //-- get new data
                Dictionary<string, object> output;
                // The picker's output reports the name and index actually chosen, which is what
                // gets stored when the pattern is random.
                PatternDescriptor descriptor = GetProceduralPattern(GetProceduralLevel(level), index, out output);
                if (!savedPattern.Has(level.ToString()))
                {
                    savedPattern.Add(level.ToString(), new JSONObject());
                }
                JSONObject LevelData = savedPattern[level.ToString()].AsObject;

                if (!LevelData.Has(index.ToString()))
                {
                    LevelData.Add(index.ToString(), new JSONObject());
                }
                JSONObject PatternData = LevelData[index.ToString()].AsObject;

                // Only reached when this level and index had no entry, so PatternData is always a
                // new object here and these Add calls cannot collide.
                PatternData.Add("name", (string)output["name"]);
                PatternData.Add("index", (int)output["index"]);

                LevelData[index.ToString()] = PatternData;
                savedPattern[level.ToString()] = LevelData;

                // Saved after every new pick so that it survives a restart.
                DataCache.CacheJSONObject(CACHE_KEY, savedPattern, -1, TIME_UNIT.Milliseconds);
                return descriptor;
            }
        }

        private ProceduralStageLevel GetProceduralLevel(int level)
        {
           
            // Example: with 10 scripted levels and the flag on, level 12 is looked up as 2.
            if (ResetCounterForProceduralLevels)
            {
                level -= ScriptedLevels.Count;
            }
            
            ProceduralStageLevel LevelSettings = null;
            // The first matching range in list order wins, so overlapping ranges resolve to the
            // earlier entry.
            foreach (ProceduralStageLevel levelSetting in ProceduralLevels)
            {
                if (levelSetting.isInThisRange(level))
                {
                    LevelSettings = levelSetting;
                    break;
                }
            }

            //-- il y a forcément un level. Si on d?passe les range, on prends le dernier level par sécurité
            if(LevelSettings == null)
            {
                LevelSettings = ProceduralLevels.Last();
            }
            return LevelSettings;
        }

        private PatternDescriptor GetProceduralPattern(ProceduralStageLevel level, int index)
        {
            return GetProceduralPattern(level, index, out _);
        }

        private PatternDescriptor GetProceduralPattern(ProceduralStageLevel level, int index, out Dictionary<string,object> output)
        {
             //-- clamp index
            index = Mathf.Clamp(index, 0, level.Patterns.Count - 1);
            ProceduralStagePattern LevelPatternSettings = level.Patterns[index];
            Dictionary<string, object> datas = new Dictionary<string, object>();
            datas["name"] = LevelPatternSettings.DeckName;
            // When isRandom is set, no index is passed and the picker receives only the deck name;
            // the output still reports what was picked.
            if (!LevelPatternSettings.isRandom)
                datas["index"] = LevelPatternSettings.index;
       
            return levelGeneratorInstance.GetPicker().GetPattern(datas,out output);
        }
    }
}
