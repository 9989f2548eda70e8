/*
 * Switches the cover screen between the title and its ranks, help and exit panels. Enabling shows
 * only the title and disabling hides all four. Each On handler turns on the panel it names or
 * brings the title back; no handler hides a panel.
 */
using UnityEngine;

public class Cover : MonoBehaviour {
	public Title title;
	public Ranks ranks;
	public Help help;
	public ExitConfirm exit;
	
	void Awake () {
		title.owner = transform;
		ranks.owner = transform;
		help.owner = transform;
		exit.owner = transform;
	}
	
	void OnEnable () {
		title.gameObject.SetActive(true);
		ranks.gameObject.SetActive(false);
		help.gameObject.SetActive(false);
		exit.gameObject.SetActive(false);
	}
	
	void OnDisable () {
		title.gameObject.SetActive(false);
		ranks.gameObject.SetActive(false);
		help.gameObject.SetActive(false);
		exit.gameObject.SetActive(false);
	}
	
	void OnTitleStart () {
		Global.it.StartPlaying();
	}
	
	void OnTitleHelp () {
		help.gameObject.SetActive(true);
	}
	
	void OnTitleRanks () {
		ranks.gameObject.SetActive(true);
	}
	
	void OnTitleExit () {
		exit.gameObject.SetActive(true);
	}
	
	void OnRanksClose () {
		title.gameObject.SetActive(true);
	}
	
	void OnHelpClose () {
		title.gameObject.SetActive(true);
	}
	
	void OnExitNo () {
		title.gameObject.SetActive(true);
	}
}
