/*
 * Keeps a scene-held list of item uid and name pairs, with lookups in both directions. GetObject
 * finds the instance in the scene or creates one on a new "_Items" object. The static lookups
 * return an empty string when no instance exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemsClass : MonoBehaviour
{
	[Serializable] public class ItemClass
	{
		public string Uid;
		public string Name;
	}
	
	public List<ItemClass> Items;

	public static ItemsClass GetObject()
	{
		ItemsClass itemsClassObject = FindObjectOfType(typeof(ItemsClass)) as ItemsClass;
		if(itemsClassObject == null)
		{
			GameObject itemsObject = new GameObject("_Items");
			itemsClassObject = itemsObject.AddComponent<ItemsClass>();
			itemsClassObject.Items = new List<ItemClass>();
		}
		return itemsClassObject;
	}
	
	public string[] GetItemNames()
	{
		string[] itemNames = new string[Items.Count];
		for(int i = 0; i < itemNames.Length; i++)
		{
			itemNames[i] = Items[i].Name;
		}
		return itemNames;
	}

	public string[] GetItemNamesWithNone()
	{
		// Slot 0 holds "[none]", so item i sits at i + 1; with two items the array is "[none]",
		// first name, second name.
		string[] itemNames = new string[Items.Count + 1];
		itemNames[0] = "[none]";
		for(int i = 0; i < Items.Count; i++)
		{
			itemNames[i + 1] = Items[i].Name;
		}
		return itemNames;
	}

	public string ItemName(string itemUid)
	{
		string name = string.Empty;
		// Find returns the first match, so duplicate uids resolve to the earliest entry; no match
		// yields an empty string.
		ItemClass item = Items.Find(itemClass => itemClass.Uid == itemUid);
		if(item != null)
		{
			name = item.Name;
		}
		return name;
	}

	public string ItemUid(string itemName)
	{
		string uid = string.Empty;
		ItemClass item = Items.Find(itemClass => itemClass.Name == itemName);
		if(item != null)
		{
			uid = item.Uid;
		}
		return uid;
	}

	public static string GetItemName(string itemUid)
	{
		ItemsClass itemsClassObject = FindObjectOfType(typeof(ItemsClass)) as ItemsClass;
		// Unlike GetObject, this never creates an instance.
		return itemsClassObject != null ? itemsClassObject.ItemName(itemUid) : string.Empty;
	}

	public static string GetItemUid(string itemName)
	{
		ItemsClass itemsClassObject = FindObjectOfType(typeof(ItemsClass)) as ItemsClass;
		return itemsClassObject != null ? itemsClassObject.ItemUid(itemName) : string.Empty;
	}


}
