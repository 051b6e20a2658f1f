/*
 * Builds a pattern spawner manager the way the inspector would, with Inspector setting its private
 * fields by name, and drives it through parameter dictionaries. The selected law, either score or
 * stage, yields a difficulty, and the difficulty picker turns it into one of the scene patterns
 * listed under that tag. The tests cover four areas: end-to-start placement, stage lengths,
 * weighted score thresholds and debug overrides.
 */
using System.Collections.Generic;
using System.Linq;
using AlreNor.Services.GameTools.PatternSpawner;
using UnityEngine;
using UnityHost;
using Xunit;

namespace Tests
{
	// Job 38: the obsolete pattern spawner (manager → law → difficulty picker) over scene patterns.
	public class PatternSpawnerTests : GameTest
	{
		// A game's pattern: the spawner's base class is abstract.
		public class Slope : PatternController
		{
			/// <summary>
			/// Counts spawns, so a test can see each time the spawner puts this pattern out.
			/// </summary>
			public int Spawns;
			protected override void AfterSpawn() { Spawns++; }
			protected override void BeforeDespawn() { }
		}

		/// <summary>
		/// A child named End sits length units ahead on z and becomes EndObject, the point where
		/// the next pattern is placed.
		/// </summary>
		static Slope NewSlope(string name, float length = 10f)
		{
			var slope = new GameObject(name).AddComponent<Slope>();
			var end = new GameObject("End");
			end.transform.SetParent(slope.transform);
			end.transform.localPosition = new Vector3(0f, 0f, length);
			slope.EndObject = end.transform;
			return slope;
		}

		static object Probability(int difficulty, int weight)
		{
			return Inspector.New("ProbabiltyDefinition", "Difficulty", difficulty, "Weight", weight);
		}

		static object UpToScore(float max, params object[] probabilities)
		{
			return Inspector.New("ProbabilitiesDefinition", "MaxValue", max, "Probabilities", Inspector.List("ProbabiltyDefinition", probabilities));
		}

		// A stage range whose patterns are (difficulty, index) pairs.
		static object Stages(int from, int to, params (int difficulty, int index)[] patterns)
		{
			return Inspector.New("LevelDefinition", "FromStage", from, "ToStage", to, "Patterns", Inspector.List("PatternSelection",
				patterns.Select(p => Inspector.New("PatternSelection", "Difficulty", p.difficulty, "Index", p.index)).ToArray()));
		}

		// The manager as the inspector fills it; difficulties maps a tag to its patterns.
		static PatternSpawnerManager Manager(LAW_TYPE law, object[] scores, object[] stages, Dictionary<int, Slope[]> difficulties)
		{
			PatternSpawnerManager manager = null;
			Host.Build(() =>
			{
				var lists = difficulties.Select(d => Inspector.New("PatternControllerLevelList", "Tag", d.Key, "Patterns", d.Value.Cast<PatternController>().ToList()));
				var picker = Inspector.Set(new DifficultyPicker(), "Difficulties", Inspector.List("PatternControllerLevelList", lists.ToArray()),
					"DebugPattern", Inspector.New("DebugPatternSelection"));
				var scoreLaw = Inspector.Set(new ScoreLaw(), "DifficultyLevels", Inspector.List("ProbabilitiesDefinition", scores),
					"DebugProbability", Inspector.New("DebugProbability"));
				var stageLaw = Inspector.Set(new StageLaw(), "LevelDefinitions", Inspector.List("LevelDefinition", stages),
					"DebugLevel", Inspector.New("DebugLevel"));
				// The law fields are private, so they are set by name; selectedLaw decides which
				// of the two laws runs.
				manager = Inspector.Set(new GameObject("Spawner").AddComponent<PatternSpawnerManager>(),
					"DifficultyPicker", picker, "firstLaw", scoreLaw, "secondLaw", stageLaw, "selectedLaw", law);
			});
			return manager;
		}

		static PatternController Spawn(PatternSpawnerManager manager, string key, object value, string key2 = null, object value2 = null)
		{
			var parameters = new Dictionary<string, object> { { key, value } };
			if (key2 != null)
				parameters[key2] = value2;
			PatternController spawned = null;
			// The result is filled in only if the promise resolves inside this call; the tests
			// rely on these spawns resolving at once.
			manager.SpawnPattern(parameters).Then(p => spawned = p);
			return spawned;
		}

		[Fact]
		public void Job38AStageSpawnsItsPatternsEndToStartCloningOneAlreadyOut()
		{
			Slope ramp = null;
			Host.Build(() => ramp = NewSlope("ramp"));
			var manager = Manager(LAW_TYPE.LEVEL, new object[0], new[] { Stages(0, 9, (1, 0), (1, 0)) }, new Dictionary<int, Slope[]> { { 1, new[] { ramp } } });
			var start = new GameObject("Start").transform;
			start.position = new Vector3(0f, 0f, 5f);
			manager.SetOldEndPosition(start);

			// Both stage entries are (difficulty 1, index 0), the same ramp. The first spawn uses
			// the scene object itself, and the second gets a clone because the ramp is already
			// out.
			var first = Spawn(manager, "level", 0, "pattern", 0);
			var second = Spawn(manager, "level", 0, "pattern", 1);

			Assert.Same(ramp, first);
			Assert.Equal("ramp(Clone)", second.name);
			// The clone starts at the first pattern's end: start z 5 plus length 10 gives 15.
			Assert.Equal(new Vector3(0f, 0f, 15f), second.transform.position);
			Assert.Equal(new[] { first, second }, manager.SpawnedPatterns);
			Assert.Equal(2, manager.GetLengthOfStage(0));
			manager.Reset();
			Assert.False(first.IsSpawned || second.IsSpawned);
			Assert.Empty(manager.SpawnedPatterns);
		}

		[Fact]
		public void TheLengthOfAStageIsThatOfTheRangeHoldingIt()
		{
			Slope ramp = null;
			Host.Build(() => ramp = NewSlope("ramp"));
			var manager = Manager(LAW_TYPE.LEVEL, new object[0],
				new[] { Stages(0, 4, (1, 0), (1, 0)), Stages(5, 9, (1, 0), (1, 0), (1, 0)) }, new Dictionary<int, Slope[]> { { 1, new[] { ramp } } });

			// Stages 1 and 4 lie in range 0–4, which has two patterns, and stage 5 lies in 5–9,
			// which has three. Stage 30 is past every range and still gets 3, the length of the
			// last range.
			Assert.Equal(new[] { 2, 2, 3, 3 }, new[] { 1, 4, 5, 30 }.Select(manager.GetLengthOfStage));
		}

		[Fact]
		public void TheScoreLawPicksByThresholdAndWeightAndRejectsAScorePastTheLastThreshold()
		{
			Slope never = null, easy = null, hard = null;
			Host.Build(() => { never = NewSlope("never"); easy = NewSlope("easy"); hard = NewSlope("hard"); });
			var manager = Manager(LAW_TYPE.RANDOM_PROBA,
				new[] { UpToScore(10f, Probability(1, 0), Probability(2, 1)), UpToScore(100f, Probability(3, 1)) }, new object[0],
				new Dictionary<int, Slope[]> { { 1, new[] { never } }, { 2, new[] { easy } }, { 3, new[] { hard } } });

			// Score 5 falls under threshold 10, where difficulty 1 has weight 0 and difficulty 2
			// has weight 1, so easy always wins. Score 50 falls under 100, where hard is the only
			// entry. Thirty rounds with Reset between them show that weight 0 never wins.
			for (int i = 0; i < 30; i++)
			{
				Assert.Same(easy, Spawn(manager, "score", 5f));
				Assert.Same(hard, Spawn(manager, "score", 50f));
				manager.Reset();
			}
			string error = null;
			// 500 is past the last threshold, 100, so no difficulty is found and the promise is
			// rejected.
			manager.SpawnPattern(new Dictionary<string, object> { { "score", 500f } }).Catch(e => error = e.Message);
			Assert.Equal("No difficulty level founded for difficulty : 0", error);
		}

		// With its debug setting on, each part takes the debug value in place of a parameter it is not given.
		[Fact]
		public void DebugSettingsStandInForMissingParameters()
		{
			Slope easy = null, hard = null;
			Host.Build(() => { easy = NewSlope("easy"); hard = NewSlope("hard"); });
			var manager = Manager(LAW_TYPE.RANDOM_PROBA, new[] { UpToScore(10f, Probability(1, 1)), UpToScore(100f, Probability(2, 1)) },
				new[] { Stages(0, 4, (1, 0)), Stages(5, 9, (2, 0)) }, new Dictionary<int, Slope[]> { { 1, new[] { easy } }, { 2, new[] { hard } } });
			Inspector.Set(Inspector.Get(Inspector.Get(manager, "firstLaw"), "DebugProbability"), "IsActive", true, "DebugScore", 50f);
			Inspector.Set(Inspector.Get(Inspector.Get(manager, "secondLaw"), "DebugLevel"), "IsActive", true, "LevelIndex", 7);

			// Only a position is given, so the debug score 50 stands in and picks difficulty 2
			// from the second threshold.
			Assert.Same(hard, Spawn(manager, "position", Vector3.zero));
			manager.Reset();
			Inspector.Set(manager, "selectedLaw", LAW_TYPE.LEVEL);
			// Under the stage law, debug level 7 stands in; it lies in stages 5–9, whose only
			// pattern has difficulty 2.
			Assert.Same(hard, Spawn(manager, "position", Vector3.zero));
			var picker = (DifficultyPicker)Inspector.Get(manager, "DifficultyPicker");
			Inspector.Set(Inspector.Get(picker, "DebugPattern"), "IsActive", true, "DifficultyTag", 1);
			// The picker's own debug tag 1 takes over, so it returns easy even with empty
			// parameters.
			Assert.Same(easy, Tk.Await(picker.GetRandomPattern(new Dictionary<string, object>())));
		}
	}
}
