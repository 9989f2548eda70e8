/*
 * On a bird hit, shows a pooled bonus hint when index is 1, passes tag to SetItem, then recycles
 * itself.
 */
using UnityEngine;

public class Item : FlowObject {
	protected override void OnHitBird()
	{
		if (index == 1) {
			var text = ObjectPool.Allocate(Global.it.bonusHint);
			text.sprite = Global.it.bonusHints[4];
			text.transform.position = transform.position;
		}

		Global.it.SetItem(tag);
		ObjectPool.Recycle(this);
	}
}
