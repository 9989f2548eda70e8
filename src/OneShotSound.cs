/*
 * Plays a clip on a pooled copy of the template set by Init, which must run before Play. Each
 * instance stays in all until Finish, scheduled at clip length or forced by Cancel, recycles it;
 * PauseAll, ResumeAll and ClearAll act on every tracked instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class OneShotSound : MonoBehaviour {
	static private OneShotSound template;
	static private HashSet<OneShotSound> all = new HashSet<OneShotSound>();

	private void Finish() {
		all.Remove(this);
		ObjectPool.Recycle(this);
	}

	public void Cancel() {
		audio.Stop();
		CancelInvoke("Finish");
		Finish();
	}

	static public void Init(OneShotSound tpl) {
		template = tpl;
	}

	static public OneShotSound Play(AudioClip clip, float volume = 1f) {
		var ret = ObjectPool.Allocate(template);
		ret.audio.clip = clip;
		ret.audio.volume = volume;
		ret.audio.Play();
		ret.Invoke("Finish", clip.length);
		all.Add(ret);
		return ret;
	}

	static public void PauseAll() {
		foreach (var i in all) {
			i.audio.Pause();
		}
	}

	static public void ResumeAll() {
		foreach (var i in all) {
			i.audio.Play();
		}
	}

	static public void ClearAll() {
		// Copied first because Cancel removes entries from all.
		foreach (var i in all.ToArray()) {
			i.Cancel();
		}
	}

}
