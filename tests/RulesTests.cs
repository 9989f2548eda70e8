// The rules, branches and error paths that the jobs rest on, related cases grouped.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

public class RulesTests {
	/// <summary>
	/// With scores 90, 70 and 70 and a limit of 4, a new 70 must land at index 3, after both equal
	/// scores, and a second 70 must return -1 once the array is full, so a tie never displaces an
	/// older entry.
	/// </summary>
	[Fact]
	public void UpdateRanksPlacesAfterEqualScoresAndKeepsTheLimit() {
		Game.Load();
		Rank[] ranks = new[] { 90, 70, 70 }.Select(s => new Rank { score = s, name = "a" }).ToArray();
		Assert.Equal(3, RanksData.UpdateRanks(new Rank { score = 70, name = "new" }, ref ranks, 4));
		Assert.Equal(-1, RanksData.UpdateRanks(new Rank { score = 70 }, ref ranks, 4));
		// Placing 95 at index 0 while the array is at the limit pushes the last entry, the earlier
		// "new", off the end, which is why index 3 still reads "a".
		Assert.Equal(0, RanksData.UpdateRanks(new Rank { score = 95, name = "top" }, ref ranks, 4));
		Assert.Equal(new[] { 95, 90, 70, 70 }, ranks.Select(r => r.score));
		Assert.Equal("a", ranks[3].name);
		// SetRanks followed by GetRanks must give back the same order and names.
		RanksData.SetRanks(ranks);
		Assert.Equal(new[] { "top", "a", "a", "a" }, RanksData.GetRanks().Select(r => r.name));
	}

	/// <summary>
	/// Both stored values under "Ranks" are unusable: a serialized List&lt;string&gt; instead of
	/// ranks, and "[]", which is not valid base64 because '[' is outside its alphabet; GetRanks
	/// must return an empty array for each.
	/// </summary>
	[Fact]
	public void GetRanksRefusesOtherTypesAndBadData() {
		Game.Load();
		var stream = new MemoryStream();
		new BinaryFormatter().Serialize(stream, new List<string> { "x" });
		PlayerPrefs.SetString("Ranks", Convert.ToBase64String(stream.ToArray()));
		Assert.Empty(RanksData.GetRanks());
		PlayerPrefs.SetString("Ranks", "[]");
		Assert.Empty(RanksData.GetRanks());
	}

	/// <summary>
	/// 125 seconds shows as "02:05". A score of 600 lights only the first banner, 5000 only the
	/// third, and 100 none. Because each call is ranked against the earlier ones, 5000 is rank 1
	/// and the first 100 is rank 3.
	/// </summary>
	[Fact]
	public void ScorePanelShowsTheHighestBannerReachedTimeAndRank() {
		Game.Load();
		ScorePanel panel = Global.it.scorePanel;
		panel.SetContents(600, 125);
		Assert.Equal(new[] { true, false, false }, panel.banners.Select(b => b.gameObject.activeSelf));
		Assert.Equal("02:05", panel.timeNum.text);
		panel.SetContents(5000, 61);
		Assert.Equal(new[] { false, false, true }, panel.banners.Select(b => b.gameObject.activeSelf));
		Assert.Equal("1", panel.rankNum.text);
		panel.SetContents(100, 0);
		Assert.Equal(new[] { false, false, false }, panel.banners.Select(b => b.gameObject.activeSelf));
		Assert.Equal("3", panel.rankNum.text);
		// Three more 100s fill places 4 and 5, then the sixth ties with a full list of five and
		// gets the unranked text instead of a number.
		for (int i = 0; i < 3; i++) panel.SetContents(100, 0);
		Assert.Equal("未上榜", panel.rankNum.text);
		Assert.Equal(5, RanksData.GetRanks().Length);
	}

	[Fact]
	public void TheDemoAimsAtTheWidestGapAndAdjustGapsOpensRoom() {
		Game.Load();
		Global g = Global.it;
		// The private "flow" set is read by reflection so the test can add a cloud to what
		// CalcTarget inspects.
		var flow = (HashSet<FlowObject>)Game.Field("flow").GetValue(g);
		// With nothing in the flow, the target is 0.
		Assert.Equal(0f, (float)Game.Call("CalcTarget"));
		FlowObject cloud = ObjectPool.Allocate(g.cloudEnemies[0]);
		cloud.transform.position = new Vector3(5, 4, 0);
		flow.Add(cloud);
		// Above: 9 down to 4 + 1.5 + 1, too narrow to count much; below: 1.5 down to -9.
		Assert.Equal((1.5f - 9 - 2.2f) / 2, (float)Game.Call("CalcTarget"), 3);
		// Two clouds from the fourth prefab start at y 4 and -4. After AdjustGaps, at least one of
		// three gaps must be 2.2 or more. The gaps are from the top edge 9 down to the upper
		// cloud, between the clouds, and from the lower cloud down to -9, with 3 taken off for
		// each cloud bordering a gap.
		var upper = (CircleCollider2D)ObjectPool.Allocate(g.cloudEnemies[3]).collider2D;
		var lower = (CircleCollider2D)ObjectPool.Allocate(g.cloudEnemies[3]).collider2D;
		upper.transform.position = new Vector3(0, 4, 0);
		lower.transform.position = new Vector3(0, -4, 0);
		Game.Call("AdjustGaps", upper, lower);
		float a = 9 - upper.transform.position.y - 3, b = upper.transform.position.y - lower.transform.position.y - 6, c = lower.transform.position.y - 3 + 9;
		Assert.True(Math.Max(a, Math.Max(b, c)) >= 2.2f);
	}

	/// <summary>
	/// At 0 switches, all 50 calls give prefab 0. At 3 switches, 200 calls must between them give
	/// every index from 0 to 3.
	/// </summary>
	[Fact]
	public void ChooseEnemyReachesTheLastPrefabAfterEnoughSwitches() {
		Game.Load();
		Game.Field("switches").SetValue(Global.it, 0);
		Assert.All(Enumerable.Range(0, 50), i => Assert.Equal(0, (int)Game.Call("ChooseEnemy")));
		Game.Field("switches").SetValue(Global.it, 3);
		Assert.Equal(new[] { 0, 1, 2, 3 }, Enumerable.Range(0, 200).Select(i => (int)Game.Call("ChooseEnemy")).Distinct().OrderBy(i => i));
	}

	/// <summary>
	/// The seven clouds with serials 0 to 6 and one with serial 20 are hit under the flower. The
	/// test expects note0 twice, note6 at least once, revivals still at 1, and a score gain of 3800
	/// to 3810.
	/// </summary>
	[Fact]
	public void FlowerRepelsCloudsUpASevenNoteScaleWithABonus() {
		Game.Load();
		Game.StartRound();
		Global g = Global.it;
		g.SetItem("ItemFlower");
		int score = Game.Score();
		foreach (int serial in new[] { 0, 1, 2, 3, 4, 5, 6, 20 }) {
			var cloud = (EnemyCloud)ObjectPool.Allocate(g.cloudEnemies[0]);
			cloud.serial = serial;
			g.OnBirdHitCloud(cloud);
		}
		Engine.Run(0.02f);
		Assert.Equal(1, g.revivals);
		Assert.Equal(2, Engine.log.Count(l => l.Contains("plays note0")));
		Assert.True(Game.Logged("plays note6"));
		Assert.InRange(Game.Score() - score, 3800, 3810);
	}

	/// <summary>
	/// Three hearts cap revivals at 3 with every heart drawn, and the one past the cap pays a bonus
	/// of 3000 to 3100 and shows bonusTip5.
	/// </summary>
	[Fact]
	public void AHeartPastMaxRevivalsKeepsTheHeartsAndPaysABonus() {
		Game.Load();
		Game.StartRound();
		for (int i = 0; i < 3; i++) Global.it.SetItem("ItemHeart");
		Assert.Equal(3, Global.it.revivals);
		Assert.All(Global.it.bird.hearts, h => Assert.True(h.renderer.enabled));
		Engine.Run(0.02f);
		Assert.InRange(Game.Score(), 3000, 3100);
		Assert.True(Game.Logged("bonusTip sprite bonusTip5"));
	}

	[Fact]
	public void CloudsAreIgnoredForAGraceWindowAfterAnItemExpires() {
		Game.Load();
		Global g = Global.it;
		// birdBottom is set far below the bird so its fall during the timed runs cannot reach it.
		g.birdBottom = -1000;
		Game.StartRound();
		g.itemDuration = 1;
		g.SetItem("ItemLightning");
		// After 1.1 s the one-second lightning is gone, yet the first cloud hit still leaves
		// revivals at 1. Only after 0.8 s more does a hit cost the revival.
		Engine.Run(1.1f);
		Assert.False(g.bird.lightningEffect.gameObject.activeSelf);
		g.OnBirdHitCloud((EnemyCloud)ObjectPool.Allocate(g.cloudEnemies[0]));
		Assert.Equal(1, g.revivals);
		Engine.Run(0.8f);
		g.OnBirdHitCloud((EnemyCloud)ObjectPool.Allocate(g.cloudEnemies[0]));
		Assert.Equal(0, g.revivals);
	}

	[Fact]
	public void LightningBurnsFruitIsCutAndASongPaysAtItsEnd() {
		Game.Load();
		Global g = Global.it;
		g.birdBottom = -1000;
		Game.StartRound();
		g.SetItem("ItemLightning");
		var cloud = (EnemyCloud)ObjectPool.Allocate(g.cloudEnemies[0]);
		// The cloud sits 2.5 units to the bird's right, and within 0.05 s lightning strikes it
		// without costing a revival.
		cloud.transform.position = g.bird.transform.position + new Vector3(2.5f, 0, 0);
		Engine.Run(0.05f);
		Assert.True(Game.Logged("plays cloudStruck"));
		Assert.Equal(1, g.revivals);
		g.SetItem("ItemFruit");
		Game.Hit(g.fruitEnemies[1]);
		Assert.True(Game.Logged("plays fruitCut"));
		Assert.True(Game.Logged("Cutting(Clone) animates Cutting"));
		g.SetItem("ItemMusic");
		// Music lowers the background volume. After 5.1 s the song has played, the volume is back
		// to normal, and 550 to 560 points have been paid.
		Assert.Equal(g.bgmVolumeLow, g.audio.volume);
		int score = Game.Score();
		Engine.Run(5.1f);
		Assert.True(Game.Logged("plays song"));
		Assert.Equal(g.bgmVolumeNormal, g.audio.volume);
		Assert.InRange(Game.Score() - score, 550, 560);
	}

	[Fact]
	public void BreathAndFloatFollowTheirSpeed() {
		Game.Load();
		Engine.Run(0.5f);
		var breath = Game.Cover.title.start.GetComponent<ActionBreath>();
		var logo = Game.Cover.GetComponentsInChildren<ActionFloat>()[0];
		// After 0.5 s, the scale follows 1 plus sin(time × speed) × amplitude, and the logo height
		// follows the same wave about 5.
		Assert.Equal(1 + Mathf.Sin(Time.time * breath.speed) * breath.amplitude, breath.transform.localScale.x, 4);
		Assert.Equal(5 + Mathf.Sin(Time.time * logo.speed) * logo.amplitude, logo.transform.position.y, 4);
	}

	[Fact]
	public void LayoutSplitsPadsAndCentres() {
		var rect = new Rect(0, 0, 100, 10);
		// Positive sizes are pixels and negative ones are shares of what is left, so the 80
		// remaining after 20 split 1:3 gives 20 and 60. In the next case, 40 is cut to the 20 that
		// remains, and the last part gets 0.
		Assert.Equal(new[] { 20f, 20f, 60f }, rect.HSplit(20, -1, -3).Select(r => r.width));
		Assert.Equal(new[] { 80f, 20f, 0f }, rect.HSplit(80, 40, -1).Select(r => r.width));
		Assert.Equal(new[] { 5f, 5f }, rect.VSplitEq(2).Select(r => r.height));
		// Pad with -0.1 takes 10 of the width from each side, and with 1 takes one pixel from top
		// and bottom. Center with -0.5 gives a width of 50 centred at x 25, and a height of 4
		// centred at y 3.
		Assert.Equal(new Rect(10, 1, 80, 8), rect.Pad(-0.1f, 1));
		Assert.Equal(new Rect(25, 3, 50, 4), rect.Center(-0.5f, 4));
	}

	[Fact]
	public void UtilitiesRepeatWrapsAndViewportRectMixesFractionsAndPixels() {
		// Repeat wraps negatives into 0 to 2, so -4 becomes 2. The rect implies a 1280 × 720
		// screen: a width of -100 means 100 pixels centred on 640, and a height of 0.5 gives 360
		// centred on 360.
		Assert.Equal(new[] { 2, 0, 1, 2, 0, 1 }, new[] { -4, -3, -2, -1, 0, 4 }.Select(v => Utilities.Repeat(v, 3)));
		Assert.Equal(new Rect(590, 180, 100, 360), Utilities.ViewportRect(0.5f, 0.5f, -100, 0.5f));
	}

	[Fact]
	public void InputStackGivesInputToTheTopLayerOnly() {
		// The layer current before the test is kept, so two pops must restore it. Check is true
		// only for the top layer.
		string below = InputStack.Current;
		InputStack.Push("A");
		InputStack.Push("B");
		Assert.False(InputStack.Check("A"));
		Assert.True(InputStack.Check("B"));
		InputStack.Pop();
		Assert.Equal("A", InputStack.Current);
		InputStack.Pop();
		Assert.Equal(below, InputStack.Current);
	}
}
