/*
 * Builds the level generator's configuration in code (a deck picker, a stage, infinite or debug
 * chooser, and a ClassicSpawner), then calls LevelGeneratorBehaviour.Spawn with a level and index
 * or a score, and checks which prefab clone it returns. Non-public serialized types are created
 * through Inspector by type name, so the names written here must match the game's exactly. Each
 * pattern is a prefab with an End child at a given length, which the spawner uses to chain each
 * spawn onto the end of the previous one. Restart is used to show that a random pick is replayed
 * in later sessions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlreNor.Services.GameTools.LevelGenerator;
using UnityEngine;
using UnityHost;
using Xunit;

namespace Tests
{
	// Job 37: the level generator (chooser → picker → spawner) with the project's CustomPatternDescriptor patterns.
	public class LevelGeneratorTests : GameTest
	{
		// A pattern prefab whose end point lies `length` ahead.
		static PatternDescriptor Pattern(string name, float length = 10f)
		{
			// The prefab carries a CustomPatternDescriptor whose endPoint is a child placed length
			// units ahead on z; a pattern of length 12 spawned at the origin ends at z 12.
			var go = Host.Prefab(name, typeof(CustomPatternDescriptor));
			var end = new GameObject("End");
			end.transform.SetParent(go.transform);
			end.transform.localPosition = new Vector3(0f, 0f, length);
			return Inspector.Set(go.GetComponent<CustomPatternDescriptor>(), "endPoint", end.transform);
		}

		static DeckPicker Decks(params (string name, PatternDescriptor[] patterns)[] decks)
		{
			// Each deck becomes a DeckDescritption entry holding its name and pattern list, inside
			// the serialized list that the DeckPicker's Decks field holds.
			var list = Inspector.List("DeckDescritption", decks.Select(d =>
				Inspector.New("DeckDescritption", "Name", d.name, "Patterns", d.patterns.ToList())).ToArray());
			return Inspector.Set(ScriptableObject.CreateInstance<DeckPicker>(), "Decks", list);
		}

		static object Scripted(params PatternDescriptor[] patterns)
		{
			return Inspector.New("ScriptedStageLevel", "Patterns", patterns.ToList());
		}

		// A procedural range; each pick is "deck" (random pattern) or "deck#index".
		static object Procedural(int from, int to, params string[] picks)
		{
			// A pick containing # gives a deck and an index, so "hard#1" gives DeckName hard and
			// index 1; a pick without # is marked random within its deck.
			var patterns = picks.Select(p => p.Contains("#")
				? Inspector.New("ProceduralStagePattern", "DeckName", p.Split('#')[0], "index", int.Parse(p.Split('#')[1]))
				: Inspector.New("ProceduralStagePattern", "DeckName", p, "isRandom", true)).ToArray();
			return Inspector.New("ProceduralStageLevel", "FromLevel", from, "ToLevel", to, "Patterns", Inspector.List("ProceduralStagePattern", patterns));
		}

		static StageChooser Stages(object[] scripted, object[] procedural, bool resetCounter = false)
		{
			// ResetCounterForProceduralLevels is off by default. With it on and one scripted
			// level, level 1 falls into the procedural range starting at 0, as the range test
			// shows.
			return Inspector.Set(ScriptableObject.CreateInstance<StageChooser>(),
				"ScriptedLevels", Inspector.List("ScriptedStageLevel", scripted),
				"ProceduralLevels", Inspector.List("ProceduralStageLevel", procedural),
				"ResetCounterForProceduralLevels", resetCounter);
		}

		static LevelGeneratorBehaviour Generator(PatternPicker picker, PatternChooser chooser)
		{
			LevelGeneratorBehaviour generator = null;
			// The picker, the chooser and a new ClassicSpawner are set inside Host.Build, so they
			// are all in place before any Spawn call.
			Host.Build(() =>
			{
				generator = new GameObject("Level").AddComponent<LevelGeneratorBehaviour>();
				Inspector.Set(generator, "PatternPicker", picker, "PatternChooser", chooser,
					"PatternSpawner", ScriptableObject.CreateInstance<ClassicSpawner>());
			});
			return generator;
		}

		static PatternDescriptor Spawn(LevelGeneratorBehaviour generator, int level, int index)
		{
			// The dictionary's level entry selects the stage level, and its index entry selects
			// the pattern position within that level.
			return generator.Spawn(new Dictionary<string, object> { { "level", level }, { "index", index } });
		}

		[Fact]
		public void Job37AProceduralLevelSpawnsItsDeckPatternsEndToStart()
		{
			var easy = new[] { Pattern("easy0", 12f), Pattern("easy1", 12f) };
			var hard = new[] { Pattern("hard0"), Pattern("hard1") };
			var chooser = Stages(new[] { Scripted(Pattern("intro")) }, new[] { Procedural(1, 9, "easy", "hard#1") });
			var generator = Generator(Decks(("easy", easy), ("hard", hard)), chooser);

			var first = Spawn(generator, 1, 0);
			var second = Spawn(generator, 1, 1);

			Assert.StartsWith("easy", first.name);
			Assert.Equal("hard1(Clone)", second.name);
			// The first spawn is an easy pattern of length 12 at the origin, so the second one
			// starts at its end, at z 12, under the generator.
			Assert.Equal(new Vector3(0f, 0f, 12f), second.transform.position);
			Assert.Same(generator.transform, second.transform.parent);
			Assert.True(second.gameObject.activeSelf);
			// Level 1 has two procedural picks, so its length is 2.
			Assert.Equal(2, chooser.GetLevelLength(1));
		}

		[Fact]
		public void ARandomProceduralPickIsReplayedByLaterSessions()
		{
			// Each session rebuilds the prefabs and assets, and Restart ends the session between
			// them; equal names across four restarts show that level 3's random pick from six
			// patterns was kept.
			Func<string> session = () =>
			{
				var picker = Decks(("deck", Enumerable.Range(0, 6).Select(i => Pattern("p" + i)).ToArray()));
				var chooser = Stages(new[] { Scripted(Pattern("intro")) }, new[] { Procedural(1, 9, "deck") });
				return Spawn(Generator(picker, chooser), 3, 0).name;
			};
			string picked = session();

			for (int i = 0; i < 4; i++)
			{
				Restart();
				Assert.Equal(picked, session());
			}
		}

		[Fact]
		public void DeckNamesMatchInAnyCaseAListPicksOneOfThemAndAnUnknownNameThrows()
		{
			// The deck names differ in case from the picks below, and "easy,medium" is a list.
			// Level 2 is spawned ten times to check that only those two decks' patterns ever come
			// out.
			var picker = Decks(("Easy", new[] { Pattern("e") }), ("Medium", new[] { Pattern("m") }), ("Hard", new[] { Pattern("h") }));
			var chooser = Stages(new[] { Scripted(Pattern("intro")) },
				new[] { Procedural(1, 1, "EASY#0"), Procedural(2, 2, "easy,medium#0"), Procedural(3, 3, "nope#0") });
			var generator = Generator(picker, chooser);

			Assert.Equal("e(Clone)", Spawn(generator, 1, 0).name);
			for (int i = 0; i < 10; i++)
				Assert.Contains(Spawn(generator, 2, 0).name, new[] { "e(Clone)", "m(Clone)" });
			// xUnit's Assert.Throws needs exactly Exception, not a subclass of it.
			var error = Assert.Throws<Exception>(() => Spawn(generator, 3, 0));
			Assert.Equal("Name doesn't exists", error.Message);
		}

		[Fact]
		public void ProceduralRangesCountFromTheScriptedOnesWhenAskedAndPastTheLastRangeTakeTheLast()
		{
			var picker = Decks(("a", new[] { Pattern("a") }), ("b", new[] { Pattern("b") }));
			var chooser = Stages(new[] { Scripted(Pattern("intro"), Pattern("intro2")) },
				new[] { Procedural(0, 0, "a#0"), Procedural(1, 5, "b#0", "b#0", "b#0") }, resetCounter: true);
			var generator = Generator(picker, chooser);

			// Level 0 is the scripted level; index 7 is past its two patterns and still gives
			// intro2, the last one.
			Assert.Equal("intro2(Clone)", Spawn(generator, 0, 7).name);
			Assert.Equal("a(Clone)", Spawn(generator, 1, 0).name);
			Assert.Equal("b(Clone)", Spawn(generator, 2, 0).name);
			// Level 40 lies past the last range and uses that range's picks.
			Assert.Equal("b(Clone)", Spawn(generator, 40, 0).name);
			// Level 0 has 2 scripted patterns, level 1 has the single a#0 pick, and levels 2 and
			// 40 each have three b#0 picks.
			Assert.Equal(new[] { 2, 1, 3, 3 }, new[] { 0, 1, 2, 40 }.Select(chooser.GetLevelLength));
		}

		[Fact]
		public void TheInfiniteChooserPlaysItsScriptedPatternsThenDecksByScore()
		{
			var low = Inspector.New("ProceduralInfiniteConfig", "UntilScore", 100,
				"Probabilities", Inspector.List("ProceduralInfiniteWeight", Inspector.New("ProceduralInfiniteWeight", "DeckName", "easy", "Weight", 1f)));
			var high = Inspector.New("ProceduralInfiniteConfig", "UntilScore", 1000,
				"Probabilities", Inspector.List("ProceduralInfiniteWeight", Inspector.New("ProceduralInfiniteWeight", "DeckName", "hard", "Weight", 1f)));
			var chooser = Inspector.Set(ScriptableObject.CreateInstance<InfiniteChooser>(),
				"ScriptedPatterns", new List<PatternDescriptor> { Pattern("s0"), Pattern("s1") },
				"ProceduralConfigs", Inspector.List("ProceduralInfiniteConfig", low, high));
			var generator = Generator(Decks(("easy", new[] { Pattern("e") }), ("hard", new[] { Pattern("h") })), chooser);

			// Scores are used in order. The two scripted patterns come first whatever the score;
			// after that, 50 and 100 fall under the config that runs until 100 and give easy, 101
			// gives hard, and 5000 is past every config and also gives hard.
			var names = new[] { 500, 500, 50, 100, 101, 5000 }
				.Select(score => generator.Spawn(new Dictionary<string, object> { { "score", score } }).name);

			Assert.Equal(new[] { "s0(Clone)", "s1(Clone)", "e(Clone)", "e(Clone)", "h(Clone)", "h(Clone)" }, names);
		}

		[Fact]
		public void TheDebugChooserCyclesItsLevel()
		{
			var chooser = Inspector.Set(ScriptableObject.CreateInstance<DebugChooser>(),
				"DebugMode", 1, "DebugLevel", new List<PatternDescriptor> { Pattern("a"), Pattern("b") });
			var generator = Generator(Decks(("a", new[] { Pattern("x") })), chooser);

			// Spawn is called with no arguments. DebugMode 1 walks DebugLevel in order and wraps
			// around, so the deck's x pattern never appears.
			var names = Enumerable.Range(0, 3).Select(i => generator.Spawn().name).ToArray();

			Assert.Equal(new[] { "a(Clone)", "b(Clone)", "a(Clone)" }, names);
		}
	}
}
