// One short test a job of ../shared/JOBS.md, each through the scenes the start builds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Every test shares the engine's static state, so the assembly runs them one at a time, and each
/// starts with Game.Load, which clears the log and registers fresh settings with a new prefs file.
/// </summary>
public class JobTests {
	[Fact]
	public void J01_LoadingScreenShowsProgressThenLoadsPlay() {
		Game.Load("preface");
		Engine.Run(0.5f);
		Assert.False(Screen.showCursor);
		// FindIndex gives -1 for a missing line, so the range check fails both when the bar never
		// appears (bar is -1) and when play never loads (the upper bound is -1).
		int bar = Engine.log.FindIndex(l => l.Contains("bar sprite bar 128x32"));
		Assert.InRange(bar, 0, Engine.log.FindIndex(l => l.Contains("scene play loaded")));
	}

	[Fact]
	public void J02_TitleMovesItsHoverAndCancelOpensTheExitConfirm() {
		Game.Load();
		Title title = Game.Cover.title;
		Transform cloud = Game.Cover.GetComponentsInChildren<CoverCloud>()[0].transform;
		// The cloud's x is read before the four key presses, each followed by 0.1 s of frames, so
		// about 0.4 s of drift has passed when the last assertion compares it.
		float x = cloud.localPosition.x;
		// Down moves the hover from start to ranks, Right moves it on to help and restores the
		// ranks sprite, and Up returns to start; Escape from there swaps the title for the exit
		// confirm.
		Game.Key(KeyCode.DownArrow);
		Assert.Same(title.ranksHover, title.ranks.sprite);
		Game.Key(KeyCode.RightArrow);
		Assert.Same(title.helpHover, title.help.sprite);
		Assert.Same(title.ranksNormal, title.ranks.sprite);
		Game.Key(KeyCode.UpArrow);
		Assert.Same(title.startHover, title.start.sprite);
		Game.Key(KeyCode.Escape);
		Assert.True(Game.Cover.exit.gameObject.activeSelf);
		Assert.False(title.gameObject.activeSelf);
		Assert.NotEqual(x, cloud.localPosition.x);
	}

	[Fact]
	public void J03_RanksListTheSavedRanksAndClose() {
		Settings settings = Game.Settings();
		// The prefs path is set before SetRanks so the two ranks are written into this test's own
		// file, which Load then reads through the same settings.
		Engine.prefsPath = settings.prefs;
		RanksData.SetRanks(new[] { new Rank { name = "A", score = 900 }, new Rank { name = "B", score = 300 } });
		Game.Load("play", settings);
		// Opening the list twice checks that the second opening shows the same two rows and does
		// not add to them; each row reads order, name, then score.
		for (int i = 0; i < 2; i++) {
			Game.Key(KeyCode.DownArrow);
			Game.Key(KeyCode.Return);
			var rows = Game.Cover.ranks.GetComponentsInChildren<RankRow>();
			Assert.Equal(new[] { "1 A 900", "2 B 300" }, rows.Select(r => r.order.text + " " + r.name.text + " " + r.score.text));
			Game.Key(KeyCode.Escape);
			Assert.False(Game.Cover.ranks.gameObject.activeSelf);
			Assert.True(Game.Cover.title.gameObject.activeSelf);
		}
	}

	[Fact]
	public void J04_HelpScrollsAndCloses() {
		Game.Load();
		// Down then Right puts the hover on help, as traced in J02, and Return opens it.
		Game.Key(KeyCode.DownArrow);
		Game.Key(KeyCode.RightArrow);
		Game.Key(KeyCode.Return);
		ScrollBox box = Game.Cover.help.GetComponentsInChildren<ScrollBox>()[0];
		var renderer = (SpriteRenderer)box.renderer;
		Sprite top = renderer.sprite;
		Game.Key(KeyCode.DownArrow);
		// One Down press moves the scroll position to 0.1, compared to four decimal places, and
		// must change the shown sprite.
		Assert.Equal(0.1f, box.position, 4);
		Assert.NotSame(top, renderer.sprite);
		Game.Key(KeyCode.Return);
		Assert.False(Game.Cover.help.gameObject.activeSelf);
		Assert.True(Game.Cover.title.gameObject.activeSelf);
	}

	[Fact]
	public void J05_ExitConfirmReturnsOnNoAndQuitsOnYes() {
		Game.Load();
		ExitConfirm exit = Game.Cover.exit;
		Game.Key(KeyCode.Escape);
		// Right moves the hover to No; Return there closes the confirm without quitting. On the
		// second opening, Return with no Right press quits.
		Game.Key(KeyCode.RightArrow);
		Assert.Same(exit.noHover, exit.no.sprite);
		Game.Key(KeyCode.Return);
		Assert.False(exit.gameObject.activeSelf);
		Assert.True(Game.Cover.title.gameObject.activeSelf);
		Assert.False(Engine.quit);
		Game.Key(KeyCode.Escape);
		Game.Key(KeyCode.Return);
		Assert.True(Engine.quit);
	}

	[Fact]
	public void J06_StartingARoundHidesTheCoverAndCountsTheScore() {
		Game.Load();
		Game.StartRound();
		Assert.False(Global.it.cover.gameObject.activeSelf);
		// Right after the round starts only the first of the three hearts is shown.
		Assert.Equal(new[] { true, false, false }, Global.it.bird.hearts.Select(h => h.renderer.enabled));
		// The score is parsed from the hint text after its first three characters; 0.5 s later it
		// must be exactly 5 higher.
		int score = Game.Score();
		Engine.Run(0.5f);
		Assert.Equal(score + 5, Game.Score());
	}

	[Fact]
	public void J07_OkHeldClimbsAndFallingOutKillsTheBird() {
		Game.Load();
		Game.StartRound();
		Transform bird = Global.it.bird.transform;
		float y = bird.position.y;
		// Holding OK for 0.5 s with no extra frames after must raise the bird by 3.5 to 4.5 units;
		// the next 4 s with no input let it fall below birdBottom, and only then does the death
		// sound play.
		Game.Key(KeyCode.Return, 0.5f, 0);
		Assert.InRange(bird.position.y - y, 3.5f, 4.5f);
		Assert.True(Game.Logged("show wingDown"));
		Assert.False(Game.Logged("plays birdDie"));
		Engine.Run(4);
		Assert.True(bird.position.y < Global.it.birdBottom);
		Assert.True(Game.Logged("plays birdDie"));
	}

	[Fact]
	public void J08_CloudsSpawnFlowLeftAndGoBackToThePool() {
		Game.Load();
		// Lowering birdBottom to -1000 keeps the idle bird from dying by falling, so the round
		// lasts the whole 12 s. Between 10 and 13 cloud spawns are expected, and a pool count
		// above zero shows that some clouds returned to the pool.
		Global.it.birdBottom = -1000;
		Game.StartRound();
		Engine.Run(12);
		Assert.InRange(Engine.log.Count(l => l.Contains("show EnemyCloud0")), 10, 13);
		Assert.True(ObjectPool.Count(Global.it.cloudEnemies[0]) > 0);
	}

	[Fact]
	public void J09_ACloudTakesAHeartThenKills() {
		Game.Load();
		Game.StartRound();
		Bird bird = Global.it.bird;
		// The first cloud takes a heart and plays the hit sound but does not kill the bird or
		// count a revival; a second, different cloud then kills it.
		Game.Hit(Global.it.cloudEnemies[0]);
		Assert.Equal(0, Global.it.revivals);
		Assert.False(bird.hearts[0].renderer.enabled);
		Assert.True(Game.Logged("plays birdHit"));
		Assert.False(Game.Logged("plays birdDie"));
		Game.Hit(Global.it.cloudEnemies[1]);
		Assert.True(Game.Logged("plays birdDie"));
	}

	[Fact]
	public void J10_ALeafItemMakesTheBirdStealthyUntilItExpires() {
		Game.Load();
		Global.it.birdBottom = -1000;
		Game.StartRound();
		GameObject bird = Global.it.bird.gameObject;
		// The leaf is items[2]. It goes back to the pool on pickup, moves the bird to the
		// StealthBird layer, shows bonus hint 4 and lifts the score into 500 to 600.
		FlowObject leaf = Game.Hit(Global.it.items[2]);
		Assert.True(ObjectPool.IsRecycled(leaf));
		Assert.Equal(LayerMask.NameToLayer("StealthBird"), bird.layer);
		Assert.True(Game.Logged("plays birdGotLeaf"));
		Assert.True(Game.Logged("BonusHint(Clone) sprite bonusHint4"));
		Assert.InRange(Game.Score(), 500, 600);
		// A cloud hit while the leaf is active must leave revivals at 1, and after itemDuration
		// the bird is back on the Bird layer.
		Game.Hit(Global.it.cloudEnemies[0]);
		Assert.Equal(1, Global.it.revivals);
		Engine.Run(Global.it.itemDuration);
		Assert.Equal(LayerMask.NameToLayer("Bird"), bird.layer);
	}

	[Fact]
	public void J11_DayTurnsToNightThenTheSceneSwitches() {
		Game.Load();
		Global g = Global.it;
		g.birdBottom = -1000;
		// Shortened durations make the day and night cycle fit the test: by 3 s after the round
		// starts the night background is shown but no switch has played, and 4.7 s later the
		// switch sound, the second music track, the next suite's day background and bonus tip 3
		// have all been logged.
		g.sceneDuration = 4;
		g.fadeDuration = 1;
		g.switchDuration = 1;
		Game.StartRound();
		Engine.Run(3);
		Assert.Same(g.nightFixedBg, g.fixedBg.sprite);
		Assert.False(Game.Logged("plays sceneSwitch"));
		Engine.Run(4.7f);
		Assert.True(Game.Logged("plays sceneSwitch"));
		Assert.True(Game.Logged("Global plays bgm1"));
		Assert.True(Game.Logged("sprite dayBg1_0"));
		Assert.True(Game.Logged("bonusTip sprite bonusTip3"));
	}

	[Fact]
	public void J12_DeathShowsTheScorePanelKeepsTheRankAndRestarts() {
		// Load returns the settings it used, so the second Load below reuses the same prefs file
		// and must find the single saved rank. The 4 idle seconds kill the bird as in J07.
		Settings settings = Game.Load();
		Game.StartRound();
		Engine.Run(4);
		ScorePanel panel = Global.it.scorePanel;
		Assert.True(panel.gameObject.activeSelf);
		Assert.Equal("1", panel.rankNum.text);
		// A round of under 4 s shows a time of 00:01 to 00:04, and the panel's score must equal
		// the only rank saved.
		Assert.Matches("^00:0[1-4]$", panel.timeNum.text);
		Assert.Equal(panel.scoreNum.text, RanksData.GetRanks().Single().score.ToString());
		// Return on the score panel hides it and starts a new round, with the score hint shown
		// again.
		Game.Key(KeyCode.Return, 0, 2);
		Assert.False(panel.gameObject.activeSelf);
		Assert.True(Global.it.scoreHint.gameObject.activeSelf);
		Game.Load("play", settings);
		Assert.Single(Global.it.ranks);
	}

	[Fact]
	public void J13_PauseFreezesTimeAndResumes() {
		Game.Load();
		Game.StartRound();
		Game.Key(KeyCode.Escape);
		PausePanel panel = Global.it.pausePanel;
		Assert.True(panel.gameObject.activeSelf);
		Assert.True(Game.Logged("Global paused"));
		float time = Time.time, y = Global.it.bird.transform.position.y;
		// While paused, a full second of frames must change neither Time.time nor the bird's
		// height.
		Engine.Run(1);
		Assert.Equal(time, Time.time);
		Assert.Equal(y, Global.it.bird.transform.position.y);
		// Down moves the hover to restart. Up then Return closes the panel with timeScale back at
		// 1, and the bird moves again within 0.2 s.
		Game.Key(KeyCode.DownArrow);
		Assert.Same(panel.restartHover, panel.restart.sprite);
		Game.Key(KeyCode.UpArrow);
		Game.Key(KeyCode.Return);
		Assert.False(panel.gameObject.activeSelf);
		Assert.Equal(1, Time.timeScale);
		Engine.Run(0.2f);
		Assert.NotEqual(y, Global.it.bird.transform.position.y);
	}

	[Fact]
	public void J14_TheDemoFliesByItselfAndReturnsToTheTitle() {
		Game.Load();
		// 21 idle seconds on the title start the demo, which hides the cover and moves the bird.
		// After 15 s more the cover is back without a score panel, and no /play request was logged
		// for the demo.
		Engine.Run(21);
		Assert.False(Global.it.cover.gameObject.activeSelf);
		float y = Global.it.bird.transform.position.y;
		Engine.Run(0.5f);
		Assert.NotEqual(y, Global.it.bird.transform.position.y);
		Engine.Run(15);
		Assert.True(Global.it.cover.gameObject.activeSelf);
		Assert.False(Global.it.scorePanel.gameObject.activeSelf);
		Assert.False(Game.Logged("/play"));
		// During a second idle stretch, a Return press must leave the cover shown 1.2 s later.
		Engine.Run(21);
		Game.Key(KeyCode.Return, 0, 1.2f);
		Assert.True(Global.it.cover.gameObject.activeSelf);
	}

	[Fact]
	public void J15_InstallOncePerVersionAndPlayArePostedWithTheirChecksum() {
		var output = new StringWriter();
		int port = Game.FreePort();
		// The server's lines go to output. The first Load posts an install, and the round ending
		// in a death posts a play. Reloading with the same settings posts no install, but setting
		// Version to 0.9 makes the next Load post one again, so exactly two install lines are
		// expected.
		var server = StatServer.Start(port, new Settings().key, null, output);
		Settings settings = Game.Load("play", Game.Settings("http://localhost:" + port));
		Game.StartRound();
		Engine.Run(4);
		Game.Load("play", settings);
		// No Save is needed: PlayerPrefs keeps its loaded data in memory while the prefs path
		// stays on the same file, so the next Load sees 0.9.
		PlayerPrefs.SetString("Version", "0.9");
		Game.Load("play", settings);
		server.Stop();
		string[] lines = output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
		string install = "POST /install {\"game\":\"game\",\"version\":\"1.0\",\"terminal\":\"" + SystemInfo.deviceUniqueIdentifier + "\"} checksum ok";
		Assert.Equal(new[] { install, install }, lines.Where(l => l.Contains("/install")));
		Assert.Matches("^POST /play .*\"score\":[0-9]+,\"time\":[0-9]+} checksum ok$", lines.Single(l => l.Contains("/play")));
	}

	[Fact]
	public void J16_ANewerVersionShowsTheUpdatePrompt() {
		int port = Game.FreePort(), none = Game.FreePort();
		// One server reports version 2.0 and shows the prompt; the other reports none, and with it
		// no prompt may appear after 0.5 s.
		var server = StatServer.Start(port, "", "2.0", TextWriter.Null);
		var silent = StatServer.Start(none, "", null, TextWriter.Null);
		Game.Load("play", Game.Settings("http://localhost:" + port));
		Assert.True(Global.it.updatePrompt.gameObject.activeSelf);
		// While the prompt is open, Down must not move the title's hover off start. Return on the
		// prompt opens the download URL and quits.
		Game.Key(KeyCode.DownArrow);
		Assert.Same(Game.Cover.title.startHover, Game.Cover.title.start.sprite);
		Game.Key(KeyCode.Return);
		Assert.True(Game.Logged("open URL http://localhost:" + port + "/game/game.apk"));
		Assert.True(Engine.quit);
		Game.Load("play", Game.Settings("http://localhost:" + port));
		// On the second Load, Right then Return quits without opening the URL. The log is cleared
		// by each Load, so the check sees only this run.
		Game.Key(KeyCode.RightArrow);
		Game.Key(KeyCode.Return);
		Assert.True(Engine.quit);
		Assert.False(Game.Logged("open URL"));
		Game.Load("play", Game.Settings("http://localhost:" + none));
		Engine.Run(0.5f);
		server.Stop();
		silent.Stop();
		Assert.False(Global.it.updatePrompt.gameObject.activeSelf);
	}

	[Fact]
	public void J17_ThePoolPrefillsAllocatesRecyclesAndSweeps() {
		Game.Load();
		FlowObject template = Global.it.cloudEnemies[3];
		// After prefilling 4, one Allocate leaves 3 in the pool; the allocated cloud counts as
		// pooled but not recycled.
		ObjectPool.Prefill(template, 4);
		Assert.Equal(4, ObjectPool.Count(template));
		var cloud = (EnemyCloud)ObjectPool.Allocate(template);
		Assert.Equal(3, ObjectPool.Count(template));
		Assert.True(ObjectPool.IsPooled(cloud));
		Assert.False(ObjectPool.IsRecycled(cloud));
		// Burn detaches the body. Recycling restores it as a child, and a second Recycle of the
		// same cloud must change nothing, so the count stays 4 rather than 5.
		cloud.Burn();
		Assert.Null(cloud.body.transform.parent);
		ObjectPool.Recycle(cloud);
		ObjectPool.Recycle(cloud);
		Assert.Same(cloud.transform, cloud.body.transform.parent);
		Assert.True(ObjectPool.IsRecycled(cloud));
		Assert.Equal(4, ObjectPool.Count(template));
		// Recycling an object the pool never made, such as the bird, throws ArgumentException. A
		// copy still out when the scene reloads is no longer pooled afterwards.
		Assert.Throws<ArgumentException>(() => ObjectPool.Recycle(Global.it.bird));
		FlowObject live = ObjectPool.Allocate(template);
		Game.Load();
		Assert.False(ObjectPool.IsPooled(live));
	}

	[Fact]
	public void J18_HintsSoundsAndTheFaderRunTheirCourse() {
		Game.Load();
		SpriteRenderer hint = ObjectPool.Allocate(Global.it.bonusHint);
		// A bonus hint is still out 0.9 s after allocation and back in the pool by 1.1 s.
		Engine.Run(0.9f);
		Assert.False(ObjectPool.IsRecycled(hint));
		Engine.Run(0.2f);
		Assert.True(ObjectPool.IsRecycled(hint));
		OneShotSound sound = OneShotSound.Play(Global.it.birdHit);
		OneShotSound.PauseAll();
		Assert.True(Game.Logged("OneShotSound(Clone) paused"));
		OneShotSound.ResumeAll();
		// ClearAll stops every one-shot sound and returns it to the pool, including one that was
		// paused and resumed.
		OneShotSound.ClearAll();
		Assert.True(Game.Logged("OneShotSound(Clone) stopped"));
		Assert.True(ObjectPool.IsRecycled(sound));
		Global.it.StartCoroutine(Global.it.fader.FadeOut(0.5f));
		// A 0.5 s fade out, given 0.6 s of frames, must end at full alpha.
		Engine.Run(0.6f);
		Assert.Equal(1f, ((SpriteRenderer)Global.it.fader.renderer).color.a);
		SpriteRenderer glyph = new GameObject("glyph").AddComponent<SpriteRenderer>();
		glyph.sprite = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
		ImageNum number = new GameObject("number").AddComponent<ImageNum>();
		number.glyphs = Enumerable.Repeat(glyph, 10).ToArray();
		number.transform.position = new Vector3(5f, 0f, 0f);
		// With 100 by 100 glyphs and the number placed at x 5, the value 12 must give two digits
		// one unit apart, with the first entry in digits at x 6 and the second at x 5.
		number.value = 12;
		Engine.Run(0.02f);
		var digits = (List<SpriteRenderer>)typeof(ImageNum).GetField("digits", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(number);
		Assert.Equal(new[] { 6f, 5f }, digits.Select(d => d.transform.position.x));
	}

	[Fact]
	public void J19_DebugOverlaysShowTheInputLayerTheKeyAndTheFrameRate() {
		Game.Load();
		// After one Down press and 1.1 s of frames, the overlays must log the input layer Title,
		// the key code 274 (DownArrow's value) and a frame rate of 60.0.
		Game.Key(KeyCode.DownArrow, 0, 1.1f);
		Assert.True(Game.Logged("ShowInputStack text \"Title\""));
		Assert.True(Game.Logged("ShowKeyCode text \"274\""));
		Assert.True(Game.Logged("label \"60.0 FPS\""));
	}

	[Fact]
	public void J20_SpriteLoaderCollectsTheScenesSpritesByName() {
		Game.Load();
		ResourceRequest[] requests = SpriteLoader.Preload("dayTop0", 4);
		var output = new Sprite[4];
		Global.it.StartCoroutine(SpriteLoader.Collect(requests, output));
		// A ResourceRequest reports done only once the engine's frame count passes the frame it
		// was made in, so before any frame runs the output is still empty. After 0.05 s it must
		// hold the first suite's four day tops in order.
		Assert.Null(output[0]);
		Engine.Run(0.05f);
		Assert.Equal(Global.it.bgSuites[0].dayTops.Select(s => s.name), output.Select(s => s.name));
	}
}
