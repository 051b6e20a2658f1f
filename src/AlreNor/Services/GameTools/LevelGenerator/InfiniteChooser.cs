/*
 * Pattern chooser for endless play that hands out the scripted patterns in order, then draws
 * weighted deck names whose weights depend on the current score. The final pick from the drawn
 * deck is left to the generator's PatternPicker.
 */
using System.Collections.Generic;
using AlreNor.Tools.Extensions;
using UnityEngine;

namespace AlreNor.Services.GameTools.LevelGenerator
{
    public class InfiniteChooser : PatternChooser
    {
        [SerializeField] private List<PatternDescriptor> ScriptedPatterns;
        [SerializeField] private List<ProceduralInfiniteConfig> ProceduralConfigs;


        private int nbSpawned;

        internal override void Init(LevelGeneratorBehaviour instance)
        {
            base.Init(instance);
            nbSpawned = 0;
        }

        internal override PatternDescriptor GetPattern(Dictionary<string, object> data)
        {
            // With no procedural configs, the last scripted pattern repeats: given three scripted
            // patterns, the fourth call clamps 3 to index 2.
            if (nbSpawned < ScriptedPatterns.Count || ProceduralConfigs.Count == 0)
            {
                var index = Mathf.Clamp(nbSpawned, 0, ScriptedPatterns.Count - 1);
                var pattern = ScriptedPatterns[index];
                nbSpawned++;

                return pattern;
            }

            var score = (int) data["score"];
            ProceduralInfiniteConfig config = null;
            // Takes the first config whose UntilScore is at least the score: with limits 100 and
            // 500, score 250 picks the second and 900 falls through to the last.
            foreach (var conf in ProceduralConfigs)
            {
                if (score <= conf.UntilScore)
                {
                    config = conf;
                    break;
                }
            }

            if (config == null) config = ProceduralConfigs.Last();

            Dictionary<string, object> deckData = new Dictionary<string, object>();
            deckData["name"] = config.RandomDeckName();
            return levelGeneratorInstance.GetPicker().GetPattern(deckData);
        }
    }
}
