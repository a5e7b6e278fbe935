/*
 * Shorthands for switching a game object on or off, reading its own active flag, and destroying
 * all its children.
 */
using UnityEngine;
using System.Collections.Generic;

public static class GameObjectExtensions {
	public static void Show(this GameObject gameObject) {
		gameObject.SetActive(true);
	}

	public static void Hide(this GameObject gameObject) {
		gameObject.SetActive(false);
	}

	public static void SetIsVisible(this GameObject gameObject, bool visible) {
		gameObject.SetActive(visible);
	}

	public static bool GetIsVisible(this GameObject gameObject) {
		// activeSelf, so this is true even while a parent is inactive.
		return gameObject.activeSelf;
	}

	public static void DeleteAllChildren(this GameObject gameObject) {
		// All children are collected before the first Destroy call, so no destroying happens
		// during the walk over the transform.
		var children = new List<GameObject>();
		foreach (Transform child in gameObject.transform) {
			children.Add(child.gameObject);
		}
		foreach (var child in children) {
			Object.Destroy(child);
		}
	}
}
