/*
 * RankRow holds one leaderboard line's text fields. Ranks, on enable, recycles its existing rows
 * and places one pooled row per Global.it.ranks entry, starting at y 5.5 and 1.8 units apart; OK
 * or Cancel hides it and sends OnRanksClose to owner.
 */
using UnityEngine;

public class RankRow : MonoBehaviour {
	public TextMesh order, name, score;
}

public class Ranks : MonoBehaviour {
	public RankRow rankRow;
	internal Transform owner;
	
	void OnEnable() {
		InputStack.Push("Ranks");

		var rows = GetComponentsInChildren<RankRow>();
		foreach (var i in rows) {
			ObjectPool.Recycle(i);
		}
		for (int i = 0; i < Global.it.ranks.Length; ++i) {
			var it = ObjectPool.Allocate(rankRow);
			it.order.text = (i + 1).ToString();
			it.name.text = Global.it.ranks[i].name;
			it.score.text = Global.it.ranks[i].score.ToString();
			it.transform.parent = transform;
			it.transform.localPosition = new Vector3(0, 5.5f - i * 1.8f, 0);
		}
		
		
	}

	void OnDisable() {
		InputStack.Pop();
	}

	void Update () {
		if (!InputStack.Check("Ranks")) {
			return;
		}

		if (Global.it.keyOk.Down() || Global.it.keyCancel.Down()) {
			gameObject.SetActive(false);
			owner.SendMessage("OnRanksClose");
		}
	}
}
