/*
 * A row showing one pack's install state. Init takes the title from the shop item with a matching
 * id, or uses the id itself, and resets the bar. MarkCompleted and MarkFailedWithAction clear the
 * other flags before showing their own.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;

public class PackProgressTracker : MonoBehaviour {
	public string PackId { get; private set; }

	public void Init(string packId) {
		PackId = packId;
		var item = CoreData.PackShopItems.FirstOrDefault(p => p.packId == packId);
		transform.Find("Title").GetComponent<Text>().text = item != null ? item.title : packId;
		ClearAllFlags();
		SetProgress(0);
	}

	public void SetProgress(float progress) {
		transform.Find("Progress").GetComponent<Image>().fillAmount = Mathf.Clamp01(progress);
	}

	public void MarkCompleted() {
		SetProgress(1);
		ClearAllFlags();
		transform.Find("Completed").gameObject.Show();
	}

	public void MarkFailedWithAction(Action retry) {
		ClearAllFlags();
		transform.Find("Failed").gameObject.Show();
		var button = transform.Find("Retry").GetComponent<Button>();
		// Drops the previous retry handler so that repeated failures do not stack callbacks.
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(() => retry());
		button.gameObject.Show();
	}

	public void ClearAllFlags() {
		transform.Find("Completed").gameObject.Hide();
		transform.Find("Failed").gameObject.Hide();
		transform.Find("Retry").gameObject.Hide();
	}
}
