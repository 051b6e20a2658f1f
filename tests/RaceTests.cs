using System;
using System.Linq;
using Gameplay.Player;
using UnityEngine;
using UnityHost;
using Xunit;
using Xunit.Abstractions;

namespace Tests
{
	public class RaceTests : GameSceneTest
	{
		readonly ITestOutputHelper output;
		public RaceTests(ITestOutputHelper output) { this.output = output; }

		[Fact]
		public void Probe()
		{
			var sw = System.Diagnostics.Stopwatch.StartNew();
			output.WriteLine("load " + sw.ElapsedMilliseconds);
			StartRace();
			for (int i = 0; i < 12; i++)
			{
				Host.RunSeconds(0.5f);
				var r = Rider;
				output.WriteLine($"t={Time.time:F1} rider {(r==null?"null":r.transform.position.ToString()+" v "+r.GetComponent<Rigidbody>().velocity+" air "+r.IsInAir+" dead "+r.IsDead)} rank {UI.InGame.RankIndicator.LastPlayerRank} prog {UI.InGame.RaceProgressIndicator.CurrentProgress:F2}");
				foreach (var b in Snowboarder.FindContenders()) output.WriteLine($"   bot {b.name} {b.transform.position} dead {b.IsDead} max {b.ForwardMaximumSpeed}");
				var crown = UnityEngine.Object.FindObjectOfType<Crown>();
				output.WriteLine("   crown " + crown.transform.position + " first " + UI.InGame.RankIndicator.GetFirst()?.GetComponentInChildren<CrownSlot>().transform.position);
			}
			output.WriteLine("ms " + sw.ElapsedMilliseconds);
			foreach (var l in Host.Logs.Where(l => l.Contains("Exception"))) output.WriteLine(l);
			foreach (var e in Host.Exceptions) output.WriteLine(e.ToString());
		}
	}
}
