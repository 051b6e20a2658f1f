/*
 * Represents one drop group inside a chest. "type" holds the weighted category entries and "level"
 * holds per-level weights; Init pads the level weights with zeros to at least four values, and
 * ToJSON writes them back as they are.
 */
using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Tools.Extensions;

namespace AlreNor.Services.MetaGame.Chest
{
    public class ChestElement : JSONBasedClass
    {
        public List<Probability> Items { get; private set; }
        public List<int> LevelProbabilities { get; private set; }

        public ChestElement() :base()
        {

            LevelProbabilities = new List<int> { 0, 0, 0, 0 };

            Items = new List<Probability>();
        }

        public override void Init(JSONObject json)
        {
            // If the conversion yields null, Items falls back to an empty list.
            Items = json["type"].AsArray.ConvertIntoList<Probability>() ?? new List<Probability>();

            var probabilities = json["level"].AsArray;
            // Clearing first means a second Init on the same instance replaces the weights instead
            // of appending to them. Padding only adds entries, so more than four values are kept;
            // for example, [5, 10] becomes [5, 10, 0, 0].
            LevelProbabilities.Clear();
            for (int i = 0; i < probabilities.Count; i++)
            {
                LevelProbabilities.Add((int)probabilities[i]);
            }

            // Fill the array with 0 to have 4 values
            for (int i = LevelProbabilities.Count; i < 4; i++)
            {
                LevelProbabilities.Add(0);
            }
        }

        public override JSONObject ToJSON()
        {
            var json = new JSONObject();
            json.Add("type", Items.ConvertIntoJSONArray());

            JSONArray levelProbabilities = new JSONArray();
            foreach (var levelProbability in LevelProbabilities)
            {
                levelProbabilities.Add(levelProbability);
            }

            json.Add("level", levelProbabilities);
            return json;
        }
    }
}
