/*
 * Picks a pattern from named decks set in the inspector. The request gives a deck name, a comma
 * list of names or RANDOM, and optionally an index. The out dictionary reports the deck name
 * actually found and the index used, so a caller can repeat the same pick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlreNor.Tools.Extensions;
using UnityEngine;

namespace AlreNor.Services.GameTools.LevelGenerator
{
    [Serializable]
    internal class DeckDescritption
    {
        [SerializeField] internal string Name;
        [SerializeField] internal List<PatternDescriptor> Patterns;
    }

    public class DeckPicker : PatternPicker
    {
        [SerializeField] private List<DeckDescritption> Decks;

        internal override PatternDescriptor GetPattern(Dictionary<string, object> data)
        {
            Dictionary<string, object> output;
            return GetPattern(data, out output);
        }

        internal override PatternDescriptor GetPattern(Dictionary<string, object> data,
            out Dictionary<string, object> output)
        {
            output = new Dictionary<string, object>();

            // data must hold a string under "name"; a missing key makes the indexer throw.
            var name = (string) data["name"];

            var index = -1;
            if (data.ContainsKey("index"))
            {
                index = (int) data["index"];
            }

            DeckDescritption deck = null;
            string deckName;
            if (!name.Equals("RANDOM"))
            {
                // For "a,b", one of the two names is taken through GetRandomElement; Split does
                // not trim, so spaces after commas stay part of the name.
                var chosenName = name.Split(',').ToList().GetRandomElement();
                output["name"] = chosenName;
                deck = GetDeck(chosenName, out deckName);
            }
            else
            {
                deck = GetDeck(null, out deckName);
            }

            if (deck == null) throw new Exception("Name doesn't exists");

            PatternDescriptor pattern;
            int indexChoosed;
            pattern = GetPattern(deck, index, out indexChoosed);

            // Overwrites the requested name with the deck's stored name, whose casing can differ
            // because the lookup ignores case.
            output["name"] = deckName;
            output["index"] = indexChoosed;

            return pattern;
        }

        private DeckDescritption GetDeck(string name, out string deckName)
        {
            DeckDescritption deck = null;
            if (name == null)
            {
                deck = Decks.GetRandomElement();
                deckName = deck.Name;
                return deck;
            }


            deck = Decks.Find(e => e.Name.ToLower().Equals(name.ToLower()));
            deckName = deck != null ? deck.Name : null;
            return deck;
        }

        private PatternDescriptor GetPattern(DeckDescritption deck, int index, out int indexChoosed)
        {
            // A negative or absent index gives a random pattern; otherwise the index is clamped,
            // so index 7 on a five-pattern deck gives 4.
            if (index < 0)
            {
                indexChoosed = deck.Patterns.GetRandomIndex();
                return deck.Patterns[indexChoosed];
            }

            indexChoosed = Mathf.Clamp(index, 0, deck.Patterns.Count - 1);
            return deck.Patterns[indexChoosed];
        }
    }
}
