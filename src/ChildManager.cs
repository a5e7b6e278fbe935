/*
 * Keeps the children that have saves, loading up to four save slots when the singleton wakes, and
 * exposes the current child through a static property that reads as null when no instance exists.
 * Callers index children by list position and ask for the lowest unused id before adding one.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

public class ChildManager : AppMonoSingleton<ChildManager>
{
	private const int MAX_CHILDREN = 4;
	
	private Child currentChild;
	
	private List<Child> children;

	public List<Sprite> imageSpriteList;

	public static Child CurrentChild
	{
		set { if (HasInstance) Instance.currentChild = value; }
		get { return HasInstance ? Instance.currentChild : null; }
	}

	protected override void Awake()
	{
		base.Awake();
		LoadChildren();
	}

	private void LoadChildren()
	{
		this.children = new List<Child>();
		
		for (int i = 0; i < MAX_CHILDREN; i++)
		{
			// Only slots with a save are added, so if slot 1 is empty the child from slot 2 sits
			// at list index 1.
			if (Child.HasSave(i))
			{
				Child child = new Child(i);
				this.children.Add(child);
			}
		}
	}


	public void AddChild(Child child)
	{
		this.children.Add(child);
	}
	
	public void DeleteChild(int index)
	{
		if (index >= MAX_CHILDREN || this.children.Count <= index)
			return;
		
		this.children[index].Delete();
		this.children.RemoveAt(index);
	}
	
	public Child GetChild(int index)
	{
		if (index >= MAX_CHILDREN || this.children.Count <= index)
			return null;
		
		return this.children[index];
	}
	
	/// <summary>
	/// Rescans the whole list after each clash and returns the lowest IdNum not in use: with ids 0,
	/// 1 and 3 it returns 2.
	/// </summary>
	public int GetNextAvailableId()
	{
		int availableId = 0;
		bool found;
		do
		{
			found = true;
			foreach (var child in children)
			{
				if (child.IdNum == availableId)
				{
					found = false;
					availableId++;
					break;
				}
			}
		} while (!found);

		return availableId;
	}
}
