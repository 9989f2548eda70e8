/*
 * End-of-game results panel. SetContents picks the banner, inserts the run into Global.it.ranks,
 * saving only when it placed, and fills the score, rank and time texts. Enabling pushes the
 * "Score" input layer and fades and slides the panel in; Left and Right choose restart or title,
 * OK hides the panel and runs the choice, and Cancel hides it and calls ResetGame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScorePanel : MonoBehaviour {
	public SpriteRenderer[] banners;
	public SpriteRenderer score, rank, time;
	public TextMesh scoreNum, rankNum, timeNum;
	public int[] thresholds;

	public SpriteRenderer restart, title;
	public Sprite restartNormal, restartHover, titleNormal, titleHover;

	private int col;

	private SpriteRenderer renderer;

	// Use this for initialization
	void Awake () {
		renderer = (SpriteRenderer)base.renderer;
	}

	public void SetContents(int score, int time) {
		bool inrange = true;
		// Activates only the highest-index banner whose threshold the score meets: thresholds
		// {100, 500, 1000} and score 600 show only banners[1].
		for (int i = thresholds.Length - 1; i >= 0; --i) {
			if (inrange && score >= thresholds[i]) {
				banners[i].gameObject.SetActive(true);
				inrange = false;
			} else {
				banners[i].gameObject.SetActive(false);
			}
		}

		var curRank = new Rank { name = "TV", score = score, time = time };
		int inserter = RanksData.UpdateRanks(curRank, ref Global.it.ranks, Global.it.ranksRows);
		// A negative index means the run didn't place, so nothing is saved.
		if (inserter >= 0) {
			RanksData.SetRanks(Global.it.ranks);
		}

		scoreNum.text = score.ToString();
		// Placement is shown 1-based, and -1 shows the off-board text instead.
		rankNum.text = inserter < 0 ? "未上榜" : (inserter + 1).ToString();
		// Minutes and seconds, two digits each: 125 formats as 02:05.
		timeNum.text = string.Format("{0:00}:{1:00}", time / 60, time % 60);
	}
	
	IEnumerator EnterProc () {
		var clr = Color.white;
		var textClr = scoreNum.color;
		var it = Utilities.Animate(0.5f, p => {
			// Moves from y 1 down to 0 while every panel sprite and text fades in on the same
			// progress.
			transform.position = new Vector3(0, 1f - p, 0);
			
			clr.a = p;
			textClr.a = p;
			
			renderer.color = clr;
			score.color = clr;
			rank.color = clr;
			time.color = clr;
			restart.color = clr;
			title.color = clr;

			scoreNum.color = textClr;
			rankNum.color = textClr;
			timeNum.color = textClr;
			
			foreach (var i in banners) {
				i.color = clr;
			}
			
		});
		while (it.MoveNext()) {
			yield return null;
		}
	}

	void OnEnable() {
		InputStack.Push("Score");
		// Every opening starts on restart.
		col = 0;
		RefreshButtons();
		StartCoroutine(EnterProc());
	}

	void OnDisable() {
		InputStack.Pop();
	}

	void RefreshButtons() {
		restart.sprite = col == 0 ? restartHover : restartNormal;
		title.sprite = col == 1 ? titleHover : titleNormal;
	}

	void Update () {
		if (!InputStack.Check("Score")) {
			return;
		}
		
		int oldCol = col;
		if (Global.it.keyLeft.Down() && col == 1) {
			col = 0;
		}
		if (Global.it.keyRight.Down() && col == 0) {
			col = 1;
		}
		
		if (col != oldCol) {
			RefreshButtons();
		}

		if (Global.it.keyOk.Down()) {
			if (col == 0) {
				gameObject.SetActive(false);
				Global.it.RestartGame();
			} else if (col == 1) {
				gameObject.SetActive(false);
				Global.it.ResetGame();
			}
		}

		if (Global.it.keyCancel.Down()) {
			gameObject.SetActive(false);
			Global.it.ResetGame();
		}
	}
}
