/*
 * Runs a side-scrolling bird game and its self-playing demo from one MonoBehaviour reached through
 * the static it field. Start calls ResetGame, which waits in the Ready state while DemoProc idles.
 * StartPlaying, or the demo timing out, leads to a fade and the start of FlowProc, SpawnProc and a
 * bird coroutine. SpawnProc puts pooled enemies and items into the shared flow set, and FlowProc
 * moves and recycles them. Collision callbacks and SetItem change points, hearts, speed and the
 * enemy set, and BirdDieProc stops the named coroutines and shows the score. Play and install
 * records are posted as JSON with an appended SHA-1 checksum.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;

public class Global : MonoBehaviour {

    /// <summary>
    /// A vertical opening the bird could fly through, with center as its target y and width as its
    /// height; PassPoint stores NaN in center when the opening is too narrow.
    /// </summary>
    private struct Gap {
        public float center;
        public float width;

        public Gap(float center, float width) {
            this.center = center;
            this.width = width;
        }
    }

    /// <summary>
    /// Update only reads input in Playing and Demo, so None is set during fades and deaths to
    /// ignore keys until the next stage sets a state.
    /// </summary>
    private enum OperationState {
        None,
        Demo,
        Ready,
        Playing
    }

	public static Global it;

    public OneShotSound oneShotSound;
    public BgSuite[] bgSuites;
    public Sprite[] nightTops;
	public Sprite[] bottoms;
    public Sprite dayFixedBg;
    public Sprite nightFixedBg;
	public Scroll background;
    public Scroll top;
	public Scroll bottom;
    public SpriteRenderer fixedBg;
    public Fader fader;
    public Transform cover;
    public Bird bird;
    public Transform cutting;
    public ScorePanel scorePanel;
    public PausePanel pausePanel;
	public TextMesh scoreHint;
    public Transform updatePrompt;
	public FlowObject[] cloudEnemies;
	public FlowObject[] fruitEnemies;
	public FlowObject[] items;
    public float flowSpeedNormal;
    public float flowSpeedFast;
    public float enemyInterval;
    public float itemInterval;
    public float itemDuration;
	public float birdSpeed;
    public float birdArch;
	public float birdTop;
	public float birdBottom;
    public float birdPos;
    public int maxRevivals;
	public float sceneDuration;
	public float fadeDuration;
	public float switchDuration;
    public float bgmVolumeNormal;
    public float bgmVolumeLow;
    public float faderTime;
    public int ranksRows;
    public Sprite[] bonusHints;
    public SpriteRenderer bonusHint;
    public AudioClip[] bgms;
    public AudioClip[] songs;
    public AudioClip[] notes;
    public AudioClip birdCough;
    public AudioClip birdCheer;
    public AudioClip birdGotHeart;
    public AudioClip birdGotLeaf;
    public AudioClip birdGotLightning;
    public AudioClip birdGotFruit;
    public AudioClip birdHit;
    public AudioClip birdDie;
    public AudioClip fruitCut;
    public AudioClip cloudStruck;
    public AudioClip sceneSwitch;
    public AudioClip gameOver;
    public InputKey keyUp;
    public InputKey keyDown;
    public InputKey keyLeft;
    public InputKey keyRight;
    public InputKey keyOk;
    public InputKey keyCancel;
    public string updateUrl;
    public string gameName;
    public string gameVersion;
    public string statUrl;
    public string verifKey;

	/// <summary>
	/// Hearts left. A cloud hit with zero revivals is fatal.
	/// </summary>
	internal int revivals;
    internal float flowSpeed;
    internal Rank[] ranks;
    internal bool demoEnabled;

	/// <summary>
	/// Points at cloudEnemies or fruitEnemies. Code compares the array reference to tell which set
	/// is live.
	/// </summary>
	private FlowObject[] enemies;
	/// <summary>
	/// Every pooled enemy and item on screen. FlowProc moves and recycles only objects in this set,
	/// so anything allocated for play must be added here.
	/// </summary>
	private HashSet<FlowObject> flow = new HashSet<FlowObject>();
    /// <summary>
    /// World units scrolled since the run began. FlowProc advances it and SpawnProc spaces enemies
    /// by it.
    /// </summary>
    private float distance;
    private int noteIndex;
    private int switches;
    private float startTime;
    private int points;
    /// <summary>
    /// Serial of the last cloud repelled in fast mode. Runs set it to -10, so the first repel
    /// always restarts the note chain.
    /// </summary>
    private int repelledSerial;
    /// <summary>
    /// True while a leaf, flower, lightning or fruit effect is active. CalcTarget then aims at
    /// enemies instead of the gaps between them.
    /// </summary>
    private bool birdSafe;
    private OperationState state;

	private int ChooseEnemy() {
		// The range of enemy prefab indexes grows with scene switches. With 4 cloud enemies and
		// switches = 0, s = 1 and Range(0, 1) gives only index 0. With switches = 2, s = 3 and
		// Range(0, 3) gives 0..2. The int Range excludes its upper end, so from switches = 3 on
		// the last prefab index is in range too.
		int s = this.switches + 1;
		// The lower bound rises once s passes the prefab count. With 4 cloud enemies and switches
		// = 5, s = 6 gives Range(2, 4), that is 2..3. From switches = 7 on, only index 3 remains.
		return UnityEngine.Random.Range(Mathf.Clamp(s - this.cloudEnemies.Length, 0, this.cloudEnemies.Length - 1), Mathf.Min(s, this.cloudEnemies.Length));
	}

    /// <summary>
    /// Measures the three openings around a pair: above the upper circle, between the circles, and
    /// below the lower one. It uses the same birdArch + 0.2 threshold as PassPoint. When none is
    /// wide enough, it moves one or both circles to widen one opening by d. For example, with a =
    /// 0.5 and d = 1.2, case 0 lowers the upper circle and a becomes 1.7.
    /// </summary>
    private void AdjustGaps(CircleCollider2D upper, CircleCollider2D lower) {
        float a = this.birdTop - (upper.transform.position.y + upper.radius);
        float b = upper.transform.position.y - upper.radius - (lower.transform.position.y + lower.radius);
        float c = lower.transform.position.y - lower.radius - this.birdBottom;
        float d = this.birdArch + 0.2f;
        if (a < d && b < d && c < d) {
            switch(UnityEngine.Random.Range(0, 3)) {
            case 0:
                upper.transform.Translate(0f, -d, 0f);
                break;
            case 1:
                upper.transform.Translate(0f, d * 0.5f, 0f);
                lower.transform.Translate(0f, -d * 0.5f, 0f);
                break;
            case 2:
                lower.transform.Translate(0f, d, 0f);
                break;
            }
        }
    }
    
    private IEnumerator SpawnProc() {
        // Half the camera width plus 2, so objects appear beyond the right edge of the screen.
        float border = Camera.main.orthographicSize * Camera.main.aspect + 2.0f;
        float nextEnemy = 6f;
        float nextItem = Time.time;
        int enemySerial = 0;
        while(true) {
            // Enemies are spaced by scrolled distance, not time. The first one comes after 6
            // units, then one every enemyInterval, so a faster flowSpeed spawns them sooner.
            if (this.distance - nextEnemy > 0f) {
                nextEnemy += this.enemyInterval;
                // After 20 seconds of play, 10% of spawns are a pair sharing one serial, one
                // circle in each half of the screen. CalcTarget recognises the pair by that shared
                // serial.
                if (Time.time - this.startTime > 20f && UnityEngine.Random.value < 0.1f) {
                	FlowObject upper = ObjectPool.Allocate(this.enemies[ChooseEnemy()]);
                	upper.transform.position = new Vector3(border, UnityEngine.Random.Range(0.5f, 8f), 0f);
                    upper.serial = enemySerial;
                	this.flow.Add(upper);
                    FlowObject lower = ObjectPool.Allocate(this.enemies[ChooseEnemy()]);
                    lower.transform.position = new Vector3(border, UnityEngine.Random.Range(-8f, -0.5f), 0f);
                    lower.serial = enemySerial;
                    this.flow.Add(lower);
                    (UnityEngine.Random.value > 0.5f? upper : lower).SendMessage("Raise");
                    AdjustGaps(upper.collider2D as CircleCollider2D, lower.collider2D as CircleCollider2D);
                } else {
                	FlowObject enemy = ObjectPool.Allocate(this.enemies[ChooseEnemy()]);
                	enemy.transform.position = new Vector3(border, UnityEngine.Random.Range(-8.0f, 8.0f), 0f);
                    enemy.serial = enemySerial;
                	this.flow.Add(enemy);
                }
                enemySerial++;
            }
            if (Time.time > nextItem) {
                // Items are timed by the clock: itemInterval plus 0.2 s per scene switch, plus or
                // minus up to 3 s. For example, itemInterval 10 with 2 switches gives 7.4 to 13.4
                // s.
                nextItem = Time.time + this.itemInterval + this.switches * 0.2f + UnityEngine.Random.Range(-3f, 3f);
                FlowObject item = ObjectPool.Allocate(this.items[UnityEngine.Random.Range(0, this.items.Length)]);
                // Shifted right by half the sprite width so the whole item starts off screen.
                // Items get no serial and are left out of CalcTarget.
                item.transform.position = new Vector3(border + item.renderer.bounds.extents.x, UnityEngine.Random.Range(-7f, 7f), 0f);
            	this.flow.Add(item);
            }
            yield return null;
        }
	}

	private IEnumerator FlowProc() {
        // Coroutines can be stopped without clearing flow, so objects left from the last run are
        // recycled here before scrolling starts again.
        foreach(FlowObject i in this.flow) {
            ObjectPool.Recycle(i);
        }
        this.flow.Clear();

		float border = Camera.main.orthographicSize * Camera.main.aspect + 2.0f;

		while(true) {
            float diff = this.flowSpeed * Time.deltaTime;
            this.distance += diff;
            // Removals are collected and applied after the loop, because removing from a HashSet
            // while enumerating it throws.
            List<FlowObject> passed = new List<FlowObject>();
			foreach(FlowObject i in this.flow) {
                if (!i.paused) {
                    if (i is Item) {
        				// Items drift 15% faster than enemies.
        				i.transform.Translate(-diff * 1.15f, 0f, 0f);
                    } else {
                        i.transform.Translate(-diff, 0f, 0f);
                    }
                }
				// Paused objects stop moving but are still recycled once they are far enough left,
				// at 1.5 times the border.
				if (i.transform.position.x < -border * 1.5f) {
					passed.Add(i);
				}
			}
			foreach(FlowObject i in passed) {
				this.flow.Remove(i);
				ObjectPool.Recycle(i);
			}
			yield return null;
		}
	}

	private IEnumerator BirdEnterProc() {
		this.scoreHint.gameObject.SetActive(false);
		this.bird.Reset();
        this.bird.SetRandomCostume();
        this.bird.SetHearts(this.revivals);
        this.bird.SetFlutter(true);
        float z = this.bird.transform.position.z;
        // The bird slides from just past the left edge to birdPos times the half-width left of
        // center.
        Vector3 from = new Vector3(-Camera.main.orthographicSize * Camera.main.aspect - 1f, 0f, z);
        Vector3 to = new Vector3(-Camera.main.orthographicSize * Camera.main.aspect * this.birdPos, 0f, z);
        IEnumerator<YieldInstruction> it = Utilities.Animate(1f, delegate(float p) {
            this.bird.transform.position = Vector3.Lerp(from, to, p);
            this.bird.ArrangeHearts();
        });
        while(it.MoveNext()) {
            yield return it.Current;
        }
        this.bird.SetFlutter(false);
		// If the key is already held when the slide ends, the bird starts climbing right away
		// instead of hopping.
		StartCoroutine("BirdMoveProc", this.keyOk.Active() && InputStack.Check(null));
		// Set here, not when the run starts, so the time part of the score excludes the fade and
		// the entry slide.
		this.startTime = Time.time;
        this.scoreHint.gameObject.SetActive(true);
        this.state = OperationState.Playing;
	}

	public void OnBirdCriticalHit() {
		StartCoroutine(BirdDieProc());
	}

    private void SubmitPlay(int score, int time) {
        JSONObject packet = new JSONObject(JSONObject.Type.OBJECT);
        packet.AddField("game", this.gameName);
        packet.AddField("version", this.gameVersion);
        packet.AddField("terminal", this.GetTerminal());
        packet.AddField("score", score);
        packet.AddField("time", time);
        // The request is not awaited and its response is never read.
        new WWW(this.statUrl + "/play", this.JsonToPacket(packet));
    }

	private IEnumerator BirdDieProc() {
        // Read before state is cleared, so a death during the demo skips submission and the score
        // panel. StartCoroutine runs this method up to its first yield at once, so state is None
        // before the next Update and cannot start a second death.
        bool playing = this.state == OperationState.Playing;
        this.state = OperationState.None;
		// These stops match by name, so they only halt coroutines started with the string
		// overload, as these were.
		StopCoroutine("BirdMoveProc");
		StopCoroutine("SpawnProc");
		StopCoroutine("FlowProc");
		StopCoroutine("BackgroundProc");
        this.audio.Stop();
		CancelItem();
		this.bird.Die();
        this.flowSpeed = 0f;
        OneShotSound.Play(this.birdDie, 1f);
        // Score and time are taken before the wait, so they stay frozen at the moment of death.
        int score = this.CalcScore();
        int time = (int)(Time.time - this.startTime);
        this.scorePanel.SetContents(score, time);
        yield return new WaitForSeconds(this.birdDie.length * 0.8f);
        OneShotSound.Play(this.gameOver, 1f);
        if (playing) {
            SubmitPlay(score, time);
            this.scorePanel.gameObject.SetActive(true);
            yield return new WaitForSeconds(this.gameOver.length);
        }
	}

    /// <summary>
    /// Swaps each replaceable object for the prefab at the same index in the current enemies array.
    /// It keeps position and serial so CalcTarget pairing survives. A new set is built because flow
    /// cannot be changed while it is being enumerated.
    /// </summary>
    private void ReplaceEnemies() {
        HashSet<FlowObject> newFlow = new HashSet<FlowObject>();
        foreach(FlowObject i in this.flow) {
            if (i.replaceable) {
                FlowObject enemy = ObjectPool.Allocate(this.enemies[i.index]);
                enemy.transform.position = i.transform.position;
                enemy.serial = i.serial;
                newFlow.Add(enemy);
                ObjectPool.Recycle(i);
            } else {
                newFlow.Add(i);
            }
        }
        this.flow.Clear();
        this.flow = newFlow;
    }

	/// <summary>
	/// Undoes every item effect: cloud enemies, normal speed, note chain reset and bird effects
	/// cleared.
	/// </summary>
	private void ClearItem() {
        if (this.enemies != this.cloudEnemies) {
            this.enemies = this.cloudEnemies;
            ReplaceEnemies();
        }
        this.flowSpeed = this.flowSpeedNormal;
        this.noteIndex = 0;
		this.bird.ClearEffects();
        this.birdSafe = false;
	}

    /// <summary>
    /// Leaves an EndSudden invoke pending for 0.8 s. While it is pending, OnBirdHitCloud ignores
    /// cloud hits, which gives a short grace period after an effect ends.
    /// </summary>
    private void OnItemExpire() {
        ClearItem();
        CancelInvoke("OnItemExpire");
        Invoke("EndSudden", 0.8f);
    }

    private void EndSudden() {
    }

	private void CancelItem() {
        CancelInvoke("OnItemExpire");
		ClearItem();
	}

	private void EnableFruitEnemies() {
        // Each enabler cancels any pending expiry before scheduling its own, so only one
        // OnItemExpire is queued and a new item restarts the full itemDuration.
        if (this.enemies != this.fruitEnemies) {
            this.enemies = this.fruitEnemies;
            ReplaceEnemies();
        }
        CancelInvoke("OnItemExpire");
        Invoke("OnItemExpire", this.itemDuration);
	}

    private void EnableStealth() {
	    this.bird.SetStealthEffect();
        CancelInvoke("OnItemExpire");
        Invoke("OnItemExpire", this.itemDuration);
    }

    private void EnableLightning() {
        this.bird.SetLightningEffect();
        CancelInvoke("OnItemExpire");
        Invoke("OnItemExpire", this.itemDuration);
    }

    private void EnableFlower() {
        this.bird.SetFlowerEffect();
        this.flowSpeed = this.flowSpeedFast;
        CancelInvoke("OnItemExpire");
        Invoke("OnItemExpire", this.itemDuration);
    }

	/// <summary>
	/// Unknown item names fall through and change nothing.
	/// </summary>
	public void SetItem(string item) {
		switch(item) {
			case "ItemHeart":
		        // Going past maxRevivals keeps the hearts full and pays a 3000-point bonus.
		        if (++this.revivals > this.maxRevivals) {
		            this.revivals = this.maxRevivals;
                    this.points += 3000;
                    this.bird.ShowTip(5);
		        }
                this.bird.CryOnce();
                OneShotSound.Play(this.birdGotHeart, 1f);
                this.bird.SetHearts(this.revivals);
				break;
			case "ItemMusic":
                // Background music stays quiet until OnBirdFinishSong reports a complete song.
                this.audio.volume = this.bgmVolumeLow;
				this.bird.Sing();
				break;
			case "ItemLeaf":
            	// Effect items first call CancelItem, so at most one effect is active at a time.
            	CancelItem();
                EnableStealth();
                this.points += 500;
                this.birdSafe = true;
                OneShotSound.Play(this.birdGotLeaf, 1f);
				break;
			case "ItemFlower":
				CancelItem();
                EnableFlower();
                this.birdSafe = true;
                OneShotSound.Play(this.birdCheer, 1f);
				break;
			case "ItemLightning":
            	CancelItem();
                EnableLightning();
                this.points += 500;
                this.birdSafe = true;
                OneShotSound.Play(this.birdGotLightning, 1f);
				break;
			case "ItemFruit":
				CancelItem();
                EnableFruitEnemies();
                this.birdSafe = true;
                OneShotSound.Play(this.birdGotFruit, 1f);
				break;
		}
	}

    public void OnBirdFinishSong(bool complete) {
        if (complete) {
            this.audio.volume = this.bgmVolumeNormal;
        }
        // The 500 points are paid whether or not the song completed.
        this.points += 500;
    }

	public void OnBirdHitCloud(EnemyCloud enemy) {
        // A pending EndSudden marks the grace period after an item expires.
        if (IsInvoking("EndSudden")) {
            return;
        }
        // Only the flower sets flowSpeedFast, so this branch is the flower effect.
        if (this.flowSpeed == this.flowSpeedFast) {
            enemy.Repel();
            // The chain grows when this serial is at most one above the last repelled serial, and
            // a pair's shared serial also counts. For example, repelling 4 then 5 advances the
            // chain, while 4 then 7 restarts it at note 0.
            if (enemy.serial - this.repelledSerial <= 1) {
                this.noteIndex = (this.noteIndex + 1) % 7;
            } else {
                this.noteIndex = 0;
            }
            OneShotSound.Play(this.notes[this.noteIndex], 1f);
            this.points += 100;
            this.repelledSerial = enemy.serial;
            // The seventh note in a row pays 3000 extra. The next consecutive repel wraps back to
            // note 0.
            if (this.noteIndex == 6) {
                this.points += 3000;
                this.bird.ShowTip(5);
                OneShotSound.Play(this.birdCheer, 1f);
            }
        } else {
            if (this.revivals > 0) {
                --this.revivals;
                this.bird.SetHearts(this.revivals);
                enemy.Jerk();
                this.bird.CryOnce();
                OneShotSound.Play(this.birdHit, 1f);
            } else {
			    OnBirdCriticalHit();
		    }
        }
	}

    public void OnBirdHitFruit(EnemyFruit enemy) {
        enemy.Cut();
        Transform cut = ObjectPool.Allocate(this.cutting);
        cut.parent = enemy.transform;
        cut.localPosition = Vector3.zero;
        // The cut effect grows with the fruit's index. With 4 fruit enemies, index 2 gives
        // Lerp(1.5, 3, 2/3) = 2.5.
        cut.localScale = Mathf.Lerp(1.5f, 3f, (float)enemy.index / (this.fruitEnemies.Length - 1)) * Vector3.one;
        this.points += 100;
        OneShotSound.Play(this.fruitCut, 1f);
    }

    public void OnLightningHitCloud(EnemyCloud enemy) {
        enemy.Burn();
        OneShotSound.Play(this.cloudStruck, 1f);
    }

	/// <summary>
	/// Each loop runs one day scene and one night scene, and each lasts exactly sceneDuration. Day
	/// is switchDuration plus the middle wait plus fadeDuration. Night is fadeDuration plus its
	/// wait plus switchDuration. The waits are non-negative only when sceneDuration is at least
	/// switchDuration plus fadeDuration.
	/// </summary>
	private IEnumerator BackgroundProc() {
        this.top.Reset();
        this.bottom.Reset();
		this.background.Reset();
        // Multiplying scales alpha too, so alpha is set back to 1.
        Color dark = Color.white * 0.4f;
        dark.a = 1f;
        int bgIdx = 0;
        int bgmIdx = 0;
        this.background.speedFactor = 0.5f;
        BgSuite suite = this.bgSuites[bgIdx];
        while (true) {
            this.audio.clip = this.bgms[bgmIdx];
            this.audio.Play();
            this.background.SetSprites(suite.dayBgs);
            this.top.SetSprites(suite.dayTops);
            this.fixedBg.sprite = this.dayFixedBg;
            this.top.SetColor(Color.white);
            this.background.SetColor(Color.white);
            this.fixedBg.color = Color.white;
            yield return new WaitForSeconds(this.switchDuration);
            // Restores normal scrolling after the -30 speed used during the scene switch.
            this.background.speedFactor = 0.5f;
            // Every day scene after the first pays 500 points for surviving a switch.
            if (this.switches > 0) {
                this.points += 500;
                this.bird.ShowTip(3);
            }
            yield return new WaitForSeconds(this.sceneDuration - this.switchDuration - this.fadeDuration);
            {
                IEnumerator<YieldInstruction> it = Utilities.Animate(this.fadeDuration, delegate(float p) {
                    Color t = Color.Lerp(Color.white, dark, p);
                    this.top.SetColor(t);
                    this.background.SetColor(t);
                    this.fixedBg.color = t;
                });
                while (it.MoveNext()) {
                    yield return null;
                }
            }
            this.background.SetSprites(suite.nightBgs);
            this.top.SetSprites(this.nightTops);
            this.fixedBg.sprite = this.nightFixedBg;
            // Top and background change to night sprites at full color. Only the fixed background
            // fades back from dark.
            this.top.SetColor(Color.white);
            this.background.SetColor(Color.white);
            // The next suite is picked now but only shown when the next day scene begins.
            bgIdx = (bgIdx + 1) % this.bgSuites.Length;
            suite = this.bgSuites[bgIdx];
            {
                IEnumerator<YieldInstruction> it = Utilities.Animate(this.fadeDuration, delegate(float p) {
                    Color t = Color.Lerp(dark, Color.white, p);
                    this.fixedBg.color = t;
                });
                while (it.MoveNext()) {
                    yield return null;
                }
            }
            yield return new WaitForSeconds(this.sceneDuration - this.fadeDuration - this.switchDuration);
            OneShotSound.Play(this.sceneSwitch, 1f);
            // A large negative speedFactor plays the fast scroll that marks a scene switch.
            this.background.speedFactor = -30f;
            yield return new WaitForSeconds(this.switchDuration);
            bgmIdx = (bgmIdx + 1) % this.bgms.Length;
            ++this.switches;
        }
	}

	private void Awake() {
		// Set in Awake so other objects can use Global.it from their Start.
		it = this;
        OneShotSound.Init(this.oneShotSound);
        this.ranks = RanksData.GetRanks();
	}

	private void Start () {
        this.bottom.SetSprites(this.bottoms);
        ResetGame();
        SubmitInstall();
        StartCoroutine(CheckUpdateProc());
	}

    private IEnumerator CheckUpdateProc() {
        // The latest version sits beside the .apk that UpdateConfirm opens.
        WWW request = new WWW(this.updateUrl + "/" + this.gameName + "/version");
        yield return request;
        // Any difference from gameVersion shows the prompt. A failed request shows nothing.
        if (string.IsNullOrEmpty(request.error) && request.text.Trim() != this.gameVersion) {
            this.updatePrompt.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Appends verifKey to the JSON and hashes the result with SHA-1. The 20-byte hash then
    /// overwrites the last 20 bytes of that buffer, so the packet length stays that of the JSON
    /// plus the key.
    /// </summary>
    private byte[] JsonToPacket(JSONObject obj) {
        byte[] body = Encoding.UTF8.GetBytes(obj.ToString() + this.verifKey);
	    SHA1 sha1 = new SHA1CryptoServiceProvider();
	    byte[] checksum = sha1.ComputeHash(body);
        Array.Copy(checksum, 0, body, body.Length - checksum.Length, checksum.Length);
        return body;
    }

    private string GetTerminal() {
        // Tries the Android ID through JNI. Any exception falls back to Unity's device identifier.
        try {
            AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject cur = up.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject resolver = cur.Call<AndroidJavaObject>("getContentResolver");
            AndroidJavaClass settings = new AndroidJavaClass("android.provider.Settings$Secure");
            return settings.CallStatic<string>("getString", resolver, "android_id");
        } catch(System.Exception) {
        }
        return SystemInfo.deviceUniqueIdentifier;
    }

    private void SubmitInstall() {
        // Sent once per game version per device. The version is saved before the send, so a failed
        // send is not retried.
        string version = PlayerPrefs.GetString("Version", string.Empty);
        if (version == this.gameVersion) {
            return;
        }
        PlayerPrefs.SetString("Version", this.gameVersion);
        PlayerPrefs.Save();
        JSONObject packet = new JSONObject(JSONObject.Type.OBJECT);
        packet.AddField("game", this.gameName);
        packet.AddField("version", this.gameVersion);
        packet.AddField("terminal", GetTerminal());
        new WWW(this.statUrl + "/install", JsonToPacket(packet));
    }

    private IEnumerator ResetGameProc() {
        // None keeps Update from starting another reset while the fade-out runs.
        this.state = OperationState.None;
        IEnumerator it = this.fader.FadeOut(this.faderTime);
        while(it.MoveNext()) {
            yield return null;
        }
        ResetGame();
    }

    public void ResetGame() {
        // Resume the game in case it was paused
        Time.timeScale = 1f;
        OneShotSound.ClearAll();
        // Stops every coroutine, including demo, flow, spawn and bird movement. Objects still in
        // flow are recycled when FlowProc next starts.
        StopAllCoroutines();
        this.bird.CancelVoice();
        StartCoroutine(this.fader.FadeIn(this.faderTime));
        this.audio.Stop();
        this.audio.volume = this.bgmVolumeNormal;
        this.audio.clip = this.bgms[0];
        this.audio.Play();
        this.flowSpeed = 0f;
		this.state = OperationState.Ready;
		this.scorePanel.gameObject.SetActive(false);
        this.cover.gameObject.SetActive(true);
        this.pausePanel.gameObject.SetActive(false);
        this.scoreHint.gameObject.SetActive(false);
        this.demoEnabled = false;
        // Started by name so StartPlaying can stop it with StopCoroutine.
        StartCoroutine("DemoProc");
    }

    /// <summary>
    /// Skips the title cover and music setup and goes straight to a new run. State must be Ready
    /// first, or StartPlaying does nothing.
    /// </summary>
    public void RestartGame() {
        // Resume the game in case it was paused
        Time.timeScale = 1f;
        OneShotSound.ClearAll();
        StopAllCoroutines();
        this.bird.CancelVoice();
        StartCoroutine(this.fader.FadeIn(this.faderTime));
        this.audio.Stop();
        this.state = OperationState.Ready;
		this.scorePanel.gameObject.SetActive(false);
        this.pausePanel.gameObject.SetActive(false);
        this.scoreHint.gameObject.SetActive(false);
        StartPlaying();
    }

    private IEnumerator DemoProc() {
        // Day or night and the suite are chosen once. Without BackgroundProc the demo scene never
        // changes and switches stays 0.
        BgSuite suite = this.bgSuites[UnityEngine.Random.Range(0, this.bgSuites.Length)];
        bool day = UnityEngine.Random.value < 0.5f;
        // Waits until demoEnabled is set. ResetGame clears it.
        while (!this.demoEnabled) {
            yield return null;
        }
        this.state = OperationState.Demo;
        {
            IEnumerator it = this.fader.FadeOut(this.faderTime);
            while(it.MoveNext()) {
                yield return null;
            }
        }
        this.cover.gameObject.SetActive(false);
        // The same per-run resets as StartGameProc, so the two lists must change together.
        this.enemies = this.cloudEnemies;
        this.revivals = 1;
        this.switches = 0;
        this.points = 0;
        this.distance = 0f;
        this.repelledSerial = -10;
        this.noteIndex = 0;
        this.flowSpeed = this.flowSpeedNormal;
        this.birdSafe = false;
        this.background.Reset();
        this.top.Reset();
        this.bottom.Reset();
        this.fixedBg.color = Color.white;
        if (day) {
            this.background.SetSprites(suite.dayBgs);
            this.top.SetSprites(suite.dayTops);
            this.fixedBg.sprite = this.dayFixedBg;
        } else {
            this.background.SetSprites(suite.nightBgs);
            this.top.SetSprites(this.nightTops);
            this.fixedBg.sprite = this.nightFixedBg;
        }
        StartCoroutine("FlowProc");
        StartCoroutine("SpawnProc");
        StartCoroutine("BirdDemoProc");
        StartCoroutine(this.fader.FadeIn(this.faderTime));
        yield return new WaitForSeconds(15f);
        {
            IEnumerator it = this.fader.FadeOut(this.faderTime);
            while(it.MoveNext()) {
                yield return null;
            }
        }
        // ResetGame starts DemoProc again, so the title screen and demo alternate until play
        // begins.
        ResetGame();
    }

    /// <summary>
    /// The center sits half a wall below the midpoint of the opening. For example, with top 5,
    /// bottom 1 and birdArch 1, the wall is 1.2 and the range is 4, so the center is (6 - 1.2) / 2
    /// = 2.4 and the width is 4. A range of the wall or less gives a NaN center.
    /// </summary>
    private Gap PassPoint(float top, float bottom) {
        float wall = this.birdArch + 0.2f;
        float range = top - bottom;
        return new Gap(
            range > wall ? (top + bottom - wall) * 0.5f : float.NaN,
            range
        );
    }

    private float CalcTarget() {
        List<Gap> gaps = new List<Gap>();
        // The enemies still ahead of the bird, nearest (oldest serial) first and upper before
        // lower, so left[0] and left[1] only count as a pair when their serials match.
        FlowObject[] left = flow.Where(o => !(o is Item) && o.transform.position.x - bird.transform.position.x > -0.5f).OrderBy(o => o.serial).ThenByDescending(o => o.transform.position.y).ToArray();
        if (left.Length == 0) {
            // With no enemies ahead, the target is the middle of the flying range.
            gaps.Add(new Gap((this.birdTop + this.birdBottom) * 0.5f, 1f));
        } else if (left.Length >= 2 && left[0].serial == left[1].serial) {
            if (this.birdSafe) {
                // When safe, the bird aims straight at an enemy's y.
                gaps.Add(new Gap(left[0].transform.position.y, 1f));
                gaps.Add(new Gap(left[1].transform.position.y, 1f));
            } else {
                float tmid = left[0].transform.position.y;
                // Each circle's radius is padded by half the hop height so the hop clears it.
                float trad = (left[0].collider2D as CircleCollider2D).radius + this.birdArch * 0.5f;
                float bmid = left[1].transform.position.y;
                float brad = (left[1].collider2D as CircleCollider2D).radius + this.birdArch * 0.5f;
                Gap g = PassPoint(this.birdTop, tmid + trad);
                if (!float.IsNaN(g.center)) {
                    gaps.Add(g);
                }
                g = PassPoint(tmid - trad, bmid + brad);
                if (!float.IsNaN(g.center)) {
                    gaps.Add(g);
                }
                g = PassPoint(bmid - brad, this.birdBottom);
                if (!float.IsNaN(g.center)) {
                    gaps.Add(g);
                }
            }
        } else {
            if (this.birdSafe) {
                gaps.Add(new Gap(left[0].transform.position.y, 1f));
            } else {
                float mid = left[0].transform.position.y;
                float rad = (left[0].collider2D as CircleCollider2D).radius + this.birdArch * 0.5f;
                Gap g = PassPoint(this.birdTop, mid + rad);
                if (!float.IsNaN(g.center)) {
                    gaps.Add(g);
                }
                g = PassPoint(mid - rad, this.birdBottom);
                if (!float.IsNaN(g.center)) {
                    gaps.Add(g);
                }
            }
        }
        // If every opening is too narrow, the target falls back to y = 0.
        if (gaps.Count == 0) {
            return 0f;
        }
        // Takes the center of the widest opening.
        return gaps.OrderByDescending(t => t.width).Select(t => t.center).First();
    }

    private IEnumerator BirdDemoProc() {
        this.bird.Reset();
        this.bird.SetRandomCostume();
        this.bird.SetHearts(this.revivals);
        float z = this.bird.transform.position.z;
        this.bird.transform.position = new Vector3(-Camera.main.orthographicSize * Camera.main.aspect * this.birdPos, 0f, z);
        this.bird.ArrangeHearts();
        StartCoroutine("BirdMoveProc", false);
        bool oldBoost = false;
        while (bird.rigidbody2D.isKinematic) {
            float altitude = bird.transform.position.y;
            if (altitude < this.birdBottom || altitude > this.birdTop) {
                OnBirdCriticalHit();
                break;
            }
            // A simple autopilot: climb while below the target, otherwise hop and fall.
            bool boost = bird.transform.position.y < CalcTarget();
            // BirdMoveProc restarts only when the choice changes. Restarting the non-boost branch
            // every frame would keep restarting its hop.
            if (boost != oldBoost) {
                StopCoroutine("BirdMoveProc");
                StartCoroutine("BirdMoveProc", boost);
                bird.SetFlutter(boost);
                oldBoost = boost;
            }
            yield return null;
        }
    }

	private IEnumerator StartGameProc() {
        // None blocks input and a second start during the fade. BirdEnterProc later sets Playing.
        this.state = OperationState.None;
        this.audio.volume = this.bgmVolumeNormal;
        this.enemies = this.cloudEnemies;
        this.revivals = 1;
        this.switches = 0;
        this.points = 0;
        this.distance = 0f;
        this.repelledSerial = -10;
        this.noteIndex = 0;
        this.flowSpeed = this.flowSpeedNormal;
        this.birdSafe = false;
        {
            IEnumerator it = this.fader.FadeOut(this.faderTime);
            while(it.MoveNext()) {
                yield return null;
            }
        }
        this.cover.gameObject.SetActive(false);
        StartCoroutine("BackgroundProc");
        StartCoroutine("FlowProc");
        StartCoroutine("SpawnProc");
        StartCoroutine("BirdEnterProc");
        StartCoroutine(this.fader.FadeIn(this.faderTime));
	}

	private int CalcScore() {
		// Ten points per second of play plus collected points, never below 0. For example, 500
		// points after 12.5 s gives 625.
		return Mathf.Max(0, this.points + (int)((Time.time - this.startTime) * 10f));
	}

	private IEnumerator BirdMoveProc(bool boost) {
        if (boost) {
            while(true) {
                // Yielding before moving means the frame that starts the climb does not move the
                // bird.
                yield return null;
                this.bird.transform.Translate(0f, this.birdSpeed * Time.deltaTime, 0f);
            }
		} else {
            Vector3 pos = bird.transform.position;
            float origin = pos.y;
            // The hop lasts 4 * birdArch / birdSpeed seconds, so birdArch 1 and birdSpeed 4 give 1
            // s.
            IEnumerator<YieldInstruction> it = Utilities.Animate(4f * this.birdArch / this.birdSpeed, delegate(float p) {
                // The mapping sends p = 0 and p = 1 to 0 and p = 0.5 to 1, so the bird rises
                // birdArch and returns to its starting y before falling steadily.
                p = 1f - Mathf.Pow(p * 2f - 1f, 2f);
                pos.y = origin + p * this.birdArch;
                bird.transform.position = pos;
            });
            while(it.MoveNext()) {
                yield return null;
            }
            while(true) {
                yield return null;
                this.bird.transform.Translate(0f, -this.birdSpeed * Time.deltaTime, 0f);
            }
        }
	}

    public void StartPlaying() {
        // Only works from Ready. Once DemoProc has switched to Demo, the OK key resets instead.
        if (this.state == OperationState.Ready) {
            StopCoroutine("DemoProc");
            StartCoroutine(StartGameProc());
        }
    }

	private void Update() {
        switch(this.state) {
        case OperationState.Playing:
            // Refreshed every frame with the live score from CalcScore.
            this.scoreHint.text = "分数：" + CalcScore().ToString();
            float altitude = this.bird.transform.position.y;
            if (altitude < this.birdBottom || altitude > this.birdTop) {
                OnBirdCriticalHit();
            } else {
                if (InputStack.Check(null)) {
                    // Key down starts the climb and key up starts a hop then a fall.
                    if (this.keyOk.Down()) {
                        StopCoroutine("BirdMoveProc");
                        StartCoroutine("BirdMoveProc", true);
                        bird.SetFlutter(true);
                    } else if (this.keyOk.Up()) {
                        StopCoroutine("BirdMoveProc");
                        StartCoroutine("BirdMoveProc", false);
                        bird.SetFlutter(false);
                    }
                    if (this.keyCancel.Down()) {
                        // Pausing sets timeScale to 0. ResumeGame checks for that value.
                        Time.timeScale = 0f;
                        OneShotSound.PauseAll();
                        this.audio.Pause();
                        this.pausePanel.gameObject.SetActive(true);
                    }
                }
            }
            break;
        case OperationState.Demo:
            if (this.keyOk.Down() && InputStack.Check(null)) {
                StartCoroutine(ResetGameProc());
            }
            break;
        }
	}

    public void ResumeGame() {
        // Does nothing unless the game is paused.
        if (Time.timeScale == 0f) {
            Time.timeScale = 1f;
            OneShotSound.ResumeAll();
            this.audio.Play();
        }
    }

    public static int RewardValueByIndex(int index) {
        // For example, index 3 gives 3000.
        return index * 1000;
    }

    private void OnApplicationQuit() {
    }

    public void OnDataReset() {
    }
}
