// The start's part of the engine: the scenes "preface" and "play", built in code as the editor's
// scene files would hold them, with every public field set as the inspector would. Art and sound
// are blank placeholders named after the fields they fill. The numbers here are the design values.
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Options that Program fills from its command-line flags and that Register and Play then read;
/// each default here holds whenever its flag is not given.
/// </summary>
public class Settings {
	/// <summary>
	/// Simulated seconds that Program passes to Engine.Run once the preface scene is loaded.
	/// </summary>
	public float seconds = 60;
	/// <summary>
	/// Null leaves UnityEngine.Random.seed untouched, since Register sets it only when a value was
	/// given.
	/// </summary>
	public int? seed;
	/// <summary>
	/// Register copies this path into Engine.prefsPath before either scene is built.
	/// </summary>
	public string prefs = "prefs.json";
	public string statUrl = "http://localhost:8650";
	public string updateUrl = "http://localhost:8650";
	public string key = "local-verification-key-0001";
}

/// <summary>
/// Builders for the two scenes. LoadLevel runs a builder with Engine.building raised, so nothing a
/// builder creates, shows, hides or renames is logged, and no script is woken until the builder
/// returns.
/// </summary>
public static class Scenes {
	/// <summary>Project settings (layers, the StealthBird/Enemy rule, saved prefs, seed) and both scenes.</summary>
	public static void Register(Settings settings) {
		// A layer's number is its index here: Default 0, Bird 1, StealthBird 2, Enemy 3, Item 4.
		// NameToLayer gives -1 for any other name, and reordering the list renumbers every layer
		// set below.
		Engine.layers = new System.Collections.Generic.List<string> { "Default", "Bird", "StealthBird", "Enemy", "Item" };
		// Stores the pair both ways, 2*32+3 = 67 and 3*32+2 = 98, in Engine.ignored, so Physics
		// skips every StealthBird and Enemy overlap; it must follow the layer list, or both
		// lookups give -1.
		Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("StealthBird"), LayerMask.NameToLayer("Enemy"));
		Engine.prefsPath = settings.prefs;
		if (settings.seed.HasValue) UnityEngine.Random.seed = settings.seed.Value;
		// Registration order gives the level indexes, preface 0 and play 1, which LoadLevel sends
		// with OnLevelWasLoaded. Play sits in a lambda so it gets the settings each time the scene
		// loads.
		Engine.AddScene("preface", Preface);
		Engine.AddScene("play", () => Play(settings));
	}

	static Sprite Art(string name, int width = 128, int height = 128) {
		var sprite = Sprite.Create(new Texture2D(width, height) { name = name }, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
		sprite.name = name;
		return sprite;
	}

	/// <summary>
	/// Numbered set: Arts("cloth", 3) gives cloth0, cloth1 and cloth2.
	/// </summary>
	static Sprite[] Arts(string name, int count) {
		return Enumerable.Range(0, count).Select(i => Art(name + i)).ToArray();
	}

	/// <summary>
	/// Silent mono clip whose length comes out at the requested seconds: 90 s gives 3,969,000
	/// samples at 44100 Hz, and 0.5 s gives 22050.
	/// </summary>
	static AudioClip Sound(string name, float seconds) {
		return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
	}

	/// <summary>
	/// Creates a named object under parent at a local position, with z always 0; a null parent
	/// makes a root, which the next LoadLevel destroys unless it is kept. A T already present on
	/// the new object is reused rather than doubled.
	/// </summary>
	static T Add<T>(string name, Transform parent, float x = 0, float y = 0) where T : Component {
		var go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, 0);
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	/// <summary>
	/// The placeholder sprite takes the object's own name, so each picture can be told apart in the
	/// log.
	/// </summary>
	static SpriteRenderer Picture(string name, Transform parent, float x = 0, float y = 0) {
		var r = Add<SpriteRenderer>(name, parent, x, y);
		r.sprite = Art(name);
		return r;
	}

	/// <summary>
	/// Every text gets a TextSprite on the UI sorting layer with order 10, the same for all texts
	/// in both scenes.
	/// </summary>
	static TextMesh Text(string name, Transform parent, float x = 0, float y = 0) {
		var text = Add<TextMesh>(name, parent, x, y);
		var sorting = text.gameObject.AddComponent<TextSprite>();
		sorting.sortingLayer = "UI";
		sorting.sortingOrder = 10;
		return text;
	}

	/// <summary>
	/// Deactivates the object and hands back the same component, so it can wrap Add or Picture.
	/// After the build, LoadLevel's Refresh skips objects that are inactive in the hierarchy, so
	/// their scripts get no Awake or OnEnable until something shows them.
	/// </summary>
	static T Hidden<T>(T c) where T : Component {
		c.gameObject.SetActive(false);
		return c;
	}

	static InputKey Key(KeyCode code) {
		return new InputKey { keyCodes = new[] { (int)code } };
	}

	/// <summary>
	/// Each scene adds its own camera, since LoadLevel destroys the previous scene's unkept roots.
	/// A size of 10 is half the view height, so the view is 20 units tall and about 35.6 wide at
	/// 16:9.
	/// </summary>
	static void AddCamera() {
		var camera = Add<Camera>("Main Camera", null);
		camera.orthographicSize = 10;
		camera.aspect = 16f / 9;
	}

	static void Preface() {
		AddCamera();
		var preface = Add<Preface>("Preface", null);
		var text = Add<LoadingText>("LoadingText", null, -2, -3);
		// Seven letter objects named L, o, a, d, i, n and g, placed 0.6 apart; the last is at
		// local x 3.6, which is world x 1.6 under the parent at -2.
		text.characters = "Loading".Select((c, i) => Add<Transform>(c.ToString(), text.transform, i * 0.6f)).ToArray();
		text.jumpHeight = 0.5f;
		text.jumpDuration = 0.3f;
		text.jumpInterval = 0.05f;
		text.passInterval = 0.5f;
		var bar = Add<ProgressBar>("ProgressBar", null, 0, -5);
		bar.bar = Add<SpriteRenderer>("bar", bar.transform);
		bar.bar.sprite = Sprite.Create(new Texture2D(256, 32) { name = "bar" }, new Rect(0, 0, 256, 32), new Vector2(0.5f, 0.5f));
		preface.progressBar = bar;
	}

	static void Play(Settings settings) {
		AddCamera();
		var global = Add<Global>("Global", null);
		global.gameObject.AddComponent<AudioSource>();
		// Templates hang under one inactive root, so they are inactive in the hierarchy. Their
		// scripts stay unwoken and their colliders are off, because Collider2D.on requires
		// activeInHierarchy.
		var holder = Hidden(Add<Transform>("Templates", null));

		// Two suites, each with four day tops plus two day and two night backgrounds; the
		// underscore keeps the numbers apart, as in dayTop1_0 to dayTop1_3.
		global.bgSuites = Enumerable.Range(0, 2).Select(i => new BgSuite { dayTops = Arts("dayTop" + i + "_", 4), dayBgs = Arts("dayBg" + i + "_", 2), nightBgs = Arts("nightBg" + i + "_", 2) }).ToArray();
		global.nightTops = Arts("nightTop", 4);
		global.bottoms = Arts("bottom", 4);
		global.dayFixedBg = Art("dayFixedBg");
		global.nightFixedBg = Art("nightFixedBg");
		global.fixedBg = Add<SpriteRenderer>("fixedBg", null);
		// The background is 2 tiles of 18x20 at y -10 with order 0; top and bottom are 4 tiles of
		// 9x3 at y 8.5 and -8.5 with order 1. Each row is 36 units wide, just over the 35.6-unit
		// view.
		global.background = Scroll("background", 2, 1, 18, 20, -10, 0);
		global.top = Scroll("top", 4, 1, 9, 3, 8.5f, 1);
		global.bottom = Scroll("bottom", 4, 1, 9, 3, -8.5f, 1);
		global.background.speedFactor = 0.5f;
		global.top.speedFactor = 1;
		global.bottom.speedFactor = 1;
		global.fader = Picture("Fader", null).gameObject.AddComponent<Fader>();

		global.bird = Bird();
		global.cover = Cover(holder);
		global.scorePanel = ScorePanel();
		global.pausePanel = PausePanel();
		global.scoreHint = Text("scoreHint", null, 0, 9);
		global.updatePrompt = Hidden(UpdatePrompt()).transform;

		// Four clouds and four fruits with indexes 0 to 3. The casts let Select produce FlowObject
		// arrays, which is the type of the fields.
		global.cloudEnemies = Enumerable.Range(0, 4).Select(i => (FlowObject)Cloud(i, holder)).ToArray();
		global.fruitEnemies = Enumerable.Range(0, 4).Select(i => (FlowObject)Fruit(i, holder)).ToArray();
		// Six items, one for each tag, all kept in the template holder.
		global.items = new[] { "ItemHeart", "ItemMusic", "ItemLeaf", "ItemFlower", "ItemLightning", "ItemFruit" }.Select(tag => (FlowObject)Item(tag, holder)).ToArray();
		global.oneShotSound = Add<AudioSource>("OneShotSound", holder).gameObject.AddComponent<OneShotSound>();
		global.bonusHint = Picture("BonusHint", holder);
		global.bonusHint.gameObject.AddComponent<BonusHint>();
		global.bonusHints = Arts("bonusHint", 5);
		var cutting = Picture("Cutting", holder);
		cutting.gameObject.AddComponent<Animator>();
		cutting.gameObject.AddComponent<Cutting>();
		global.cutting = cutting.transform;

		global.flowSpeedNormal = 6;
		global.flowSpeedFast = 18;
		global.enemyInterval = 7;
		global.itemInterval = 8;
		global.itemDuration = 8;
		global.birdSpeed = 8;
		global.birdArch = 2;
		// These bounds sit inside the ±10 half-height that AddCamera gives the view.
		global.birdTop = 9;
		global.birdBottom = -9;
		global.birdPos = 0.5f;
		global.maxRevivals = 3;
		global.sceneDuration = 30;
		global.fadeDuration = 3;
		global.switchDuration = 3;
		global.bgmVolumeNormal = 0.8f;
		global.bgmVolumeLow = 0.3f;
		global.faderTime = 0.5f;
		global.ranksRows = 5;

		global.bgms = Enumerable.Range(0, 3).Select(i => Sound("bgm" + i, 90)).ToArray();
		global.songs = Enumerable.Range(0, 2).Select(i => Sound("song" + i, 4)).ToArray();
		global.notes = Enumerable.Range(0, 7).Select(i => Sound("note" + i, 0.5f)).ToArray();
		global.birdCough = Sound("birdCough", 1);
		global.birdCheer = Sound("birdCheer", 1.5f);
		global.birdGotHeart = Sound("birdGotHeart", 1);
		global.birdGotLeaf = Sound("birdGotLeaf", 1);
		global.birdGotLightning = Sound("birdGotLightning", 1);
		global.birdGotFruit = Sound("birdGotFruit", 1);
		global.birdHit = Sound("birdHit", 0.5f);
		global.birdDie = Sound("birdDie", 1.5f);
		global.fruitCut = Sound("fruitCut", 0.5f);
		global.cloudStruck = Sound("cloudStruck", 1);
		global.sceneSwitch = Sound("sceneSwitch", 2);
		global.gameOver = Sound("gameOver", 2);

		// A keys file line such as "2.5 Return" makes Program press the key bound here to keyOk at
		// 2.5 seconds.
		global.keyUp = Key(KeyCode.UpArrow);
		global.keyDown = Key(KeyCode.DownArrow);
		global.keyLeft = Key(KeyCode.LeftArrow);
		global.keyRight = Key(KeyCode.RightArrow);
		global.keyOk = Key(KeyCode.Return);
		global.keyCancel = Key(KeyCode.Escape);
		global.updateUrl = settings.updateUrl;
		global.statUrl = settings.statUrl;
		global.gameName = "game";
		global.gameVersion = "1.0";
		global.verifKey = settings.key;

		Add<FpsCounter>("FpsCounter", null);
		Add<GUIText>("ShowInputStack", null).gameObject.AddComponent<ShowInputStack>();
		Add<GUIText>("ShowKeyCode", null).gameObject.AddComponent<ShowKeyCode>();
	}

	static Scroll Scroll(string name, int cols, int rows, float tileWidth, float tileHeight, float y, int order) {
		var scroll = Add<Scroll>(name, null, 0, y);
		scroll.cols = cols;
		scroll.rows = rows;
		scroll.tileWidth = tileWidth;
		scroll.tileHeight = tileHeight;
		scroll.repeats = 2;
		scroll.sortingLayerName = "Background";
		scroll.sortingOrder = order;
		return scroll;
	}

	/// <summary>
	/// The bird is on the Bird layer, not StealthBird, so enemy collisions apply to it. Its body is
	/// kinematic, so Engine.Physics adds no gravity and leaves the bird's position to the scripts.
	/// </summary>
	static Bird Bird() {
		var bird = Add<Bird>("Bird", null);
		bird.gameObject.layer = LayerMask.NameToLayer("Bird");
		bird.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
		bird.gameObject.AddComponent<CircleCollider2D>().radius = 0.8f;
		bird.gameObject.AddComponent<SpriteRenderer>().sprite = Art("birdBody");
		Transform t = bird.transform;
		bird.clothes = Arts("cloth", 3);
		bird.hats = Arts("hat", 3);
		bird.hatOffsets = new[] { new Vector2(0, 0.8f), new Vector2(0.1f, 0.9f), new Vector2(0, 1) };
		bird.tails = Arts("tail", 2);
		bird.glasses = Arts("glasses", 2);
		bird.bonusTips = Arts("bonusTip", 6);
		bird.wingUp = Picture("wingUp", t);
		bird.wingDown = Picture("wingDown", t);
		bird.beakOpen = Picture("beakOpen", t, 0.6f);
		bird.beakClosed = Picture("beakClosed", t, 0.6f);
		bird.cloth = Add<SpriteRenderer>("cloth", t);
		bird.hat = Add<SpriteRenderer>("hat", t);
		bird.tail = Add<SpriteRenderer>("tail", t, -0.7f);
		bird.glass = Add<SpriteRenderer>("glass", t, 0.3f, 0.3f);
		bird.bonusTip = Hidden(Add<SpriteRenderer>("bonusTip", t, 2, 3));
		// The heart stays active with its renderer off. Log ignores calls while a scene is being
		// built, so this switch leaves no line in the log.
		bird.heart = Picture("heart", t, -3);
		bird.heart.enabled = false;
		bird.stealthEffect = Hidden(Picture("stealthEffect", t)).transform;
		var flower = Hidden(Picture("flowerEffect", t));
		flower.gameObject.AddComponent<ParticleSystem>();
		flower.gameObject.AddComponent<Particle>();
		bird.flowerEffect = flower.transform;
		var lightning = Hidden(Picture("Lightning", t));
		// The lightning effect has its own radius-3 collider, and no layer is set here. While the
		// effect is hidden, the collider is off.
		lightning.gameObject.AddComponent<CircleCollider2D>().radius = 3;
		bird.lightningEffect = lightning.transform;
		bird.feathers = Add<Feathers>("Feathers", t);
		bird.feathers.frames = Arts("featherFrame", 3);
		// Four feather pieces, each hidden, stored on Feathers alongside its three frames.
		bird.feathers.pieces = Enumerable.Range(0, 4).Select(i => Hidden(Add<SpriteRenderer>("feather" + i, bird.feathers.transform))).ToArray();
		bird.feathers.amplitude = 1.5f;
		bird.shakeAmplitude = 0.3f;
		return bird;
	}

	/// <summary>
	/// Only the cover's transform goes back to Global. Of its panels, only the title starts
	/// visible; ranks, help and exit are hidden.
	/// </summary>
	static Transform Cover(Transform holder) {
		var cover = Add<Cover>("Cover", null);
		Transform t = cover.transform;
		var logo = Picture("logo", t, 0, 5).gameObject.AddComponent<ActionFloat>();
		logo.amplitude = 0.3f;
		logo.speed = 2;
		// Three clouds at y 7, 1 and -5, with speeds 1, 2 and 3.
		for (int i = 0; i < 3; i++) Picture("coverCloud" + i, t, 0, 7 - i * 6).gameObject.AddComponent<CoverCloud>().speed = 1 + i;
		var sway = Picture("flag", t, -12, 6).gameObject.AddComponent<ActionSway>();
		sway.amplitude = 15;
		sway.cycle = 2;
		Picture("sun", t, 12, 7).gameObject.AddComponent<ActionRotate>().speed = 30;
		var strip = Picture("grassStrip", t, 0, -9).gameObject.AddComponent<ActionScroll>();
		strip.size = 4;
		strip.speed = 2;
		Picture("pressOk", t, 0, -6).gameObject.AddComponent<ActionFlash>().cycle = 1;

		var title = Add<Title>("Title", t);
		title.start = Picture("start", title.transform, 0, 0);
		var breath = title.start.gameObject.AddComponent<ActionBreath>();
		breath.amplitude = 0.1f;
		breath.speed = 3;
		title.ranks = Picture("ranks", title.transform, -3, -3);
		title.help = Picture("help", title.transform, 3, -3);
		title.startNormal = Art("startNormal");
		title.startHover = Art("startHover");
		title.ranksNormal = Art("ranksNormal");
		title.ranksHover = Art("ranksHover");
		title.helpNormal = Art("helpNormal");
		title.helpHover = Art("helpHover");
		cover.title = title;

		cover.ranks = Hidden(Add<Ranks>("Ranks", t));
		// The row template sits under the inactive holder rather than under Ranks, and reaches
		// Ranks only through rankRow.
		var row = Add<RankRow>("RankRow", holder);
		row.order = Text("order", row.transform, -6);
		row.name = Text("name", row.transform, -2);
		row.score = Text("score", row.transform, 4);
		cover.ranks.rankRow = row;

		cover.help = Hidden(Add<Help>("Help", t));
		var box = Add<ScrollBox>("ScrollBox", cover.help.transform);
		box.gameObject.AddComponent<SpriteRenderer>();
		box.contents = Art("helpContents", 512, 2048);
		box.height = 8;
		Picture("Notes", cover.help.transform, 6, 4).gameObject.AddComponent<Notes>();

		cover.exit = Hidden(Add<ExitConfirm>("ExitConfirm", t));
		cover.exit.yes = Picture("exitYes", cover.exit.transform, -3);
		cover.exit.no = Picture("exitNo", cover.exit.transform, 3);
		cover.exit.yesNormal = Art("exitYesNormal");
		cover.exit.yesHover = Art("exitYesHover");
		cover.exit.noNormal = Art("exitNoNormal");
		cover.exit.noHover = Art("exitNoHover");
		return t;
	}

	/// <summary>
	/// The panel is hidden at build time. Its three banners are stacked at the same point (0, 6),
	/// beside three score thresholds.
	/// </summary>
	static ScorePanel ScorePanel() {
		var panel = Hidden(Add<ScorePanel>("ScorePanel", null));
		Transform t = panel.transform;
		panel.gameObject.AddComponent<SpriteRenderer>().sprite = Art("scorePanel");
		panel.banners = Enumerable.Range(0, 3).Select(i => Picture("banner" + i, t, 0, 6)).ToArray();
		panel.thresholds = new[] { 500, 2000, 5000 };
		panel.score = Picture("scoreLabel", t, -4, 3);
		panel.rank = Picture("rankLabel", t, -4, 1);
		panel.time = Picture("timeLabel", t, -4, -1);
		panel.scoreNum = Text("scoreNum", t, 2, 3);
		panel.rankNum = Text("rankNum", t, 2, 1);
		panel.timeNum = Text("timeNum", t, 2, -1);
		panel.restart = Picture("restart", t, -3, -5);
		panel.title = Picture("title", t, 3, -5);
		panel.restartNormal = Art("restartNormal");
		panel.restartHover = Art("restartHover");
		panel.titleNormal = Art("titleNormal");
		panel.titleHover = Art("titleHover");
		return panel;
	}

	static PausePanel PausePanel() {
		var panel = Hidden(Add<PausePanel>("PausePanel", null));
		Transform t = panel.transform;
		panel.resume = Picture("resume", t, 0, 3);
		panel.restart = Picture("pauseRestart", t, 0, 0);
		panel.title = Picture("pauseTitle", t, 0, -3);
		panel.resumeNormal = Art("resumeNormal");
		panel.resumeHover = Art("resumeHover");
		// These are new placeholder sprites that share names with the score panel's, but they are
		// separate objects.
		panel.restartNormal = Art("restartNormal");
		panel.restartHover = Art("restartHover");
		panel.titleNormal = Art("titleNormal");
		panel.titleHover = Art("titleHover");
		return panel;
	}

	/// <summary>
	/// The prompt is built active; Play hides it and keeps only its transform.
	/// </summary>
	static UpdateConfirm UpdatePrompt() {
		var prompt = Add<UpdateConfirm>("UpdatePrompt", null);
		prompt.yes = Picture("updateYes", prompt.transform, -3);
		prompt.no = Picture("updateNo", prompt.transform, 3);
		prompt.yesNormal = Art("updateYesNormal");
		prompt.yesHover = Art("updateYesHover");
		prompt.noNormal = Art("updateNoNormal");
		prompt.noHover = Art("updateNoHover");
		return prompt;
	}

	/// <summary>
	/// Every enemy is replaceable and on the Enemy layer, so a StealthBird passes through it.
	/// Radius is 1.5 + 0.5 * index: for index 2 it is 2.5, and with the bird's 0.8 the two touch
	/// when their centres are less than 3.3 apart.
	/// </summary>
	static T Enemy<T>(string name, int index, Transform holder) where T : FlowObject {
		var enemy = Add<T>(name + index, holder);
		enemy.index = index;
		enemy.replaceable = true;
		enemy.gameObject.layer = LayerMask.NameToLayer("Enemy");
		enemy.gameObject.AddComponent<CircleCollider2D>().radius = 1.5f + index * 0.5f;
		return enemy;
	}

	static EnemyCloud Cloud(int index, Transform holder) {
		var cloud = Enemy<EnemyCloud>("EnemyCloud", index, holder);
		cloud.body = Picture("cloudBody" + index, cloud.transform);
		cloud.body.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
		cloud.lightningStruck = Art("cloudStruck" + index);
		return cloud;
	}

	static EnemyFruit Fruit(int index, Transform holder) {
		var fruit = Enemy<EnemyFruit>("EnemyFruit", index, holder);
		// Each fruit half gets its own body, and both are set kinematic, so Physics moves neither
		// one while they stay that way.
		fruit.frontPart = Picture("fruitFront" + index, fruit.transform).gameObject.AddComponent<Rigidbody2D>();
		fruit.backPart = Picture("fruitBack" + index, fruit.transform).gameObject.AddComponent<Rigidbody2D>();
		fruit.frontPart.isKinematic = fruit.backPart.isKinematic = true;
		return fruit;
	}

	static Item Item(string tag, Transform holder) {
		var item = Picture(tag, holder).gameObject.AddComponent<Item>();
		item.tag = tag;
		// Only ItemLeaf and ItemLightning get index 1; every other tag gets 0.
		item.index = tag == "ItemLeaf" || tag == "ItemLightning" ? 1 : 0;
		item.gameObject.layer = LayerMask.NameToLayer("Item");
		item.gameObject.AddComponent<CircleCollider2D>().radius = 0.8f;
		return item;
	}
}
