/*
 * Keeps a serializable array of image IDs, each added once, and grows it by copying into a new
 * array on every add. Apply then marks each listed image found in an ImagesInfo as free.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityCoreExtensions;
using System;

[Serializable]
public class AccessImages
{
	public string[] accesses;

	public void Add(string value)
	{
		if(accesses == null)
		{
			accesses = new string[]{value};
		}
		else
		{
			string[] newArray = new string[accesses.Length + 1];

			for (int i = 0; i < accesses.Length; i++)
			{
				newArray[i] = accesses[i];

				// On a repeat the method returns before the new array is assigned, so the list
				// stays unchanged.
				if(newArray[i].Equals(value))
					return;
			}

			newArray[accesses.Length] = value;

			accesses = newArray;
		}
	}

	public void Add(List<string> value)
	{
		if(accesses == null)
		{
			// A first add copies the list as given, repeats included.
			accesses = value.ToArray();
		}
		else
		{
			// Entries already held are removed from the caller's list itself, so the passed list
			// is changed.
			foreach (var access in accesses)
			{
				if (value.Contains(access))
				{
					value.RemoveAll((a) => a.Equals(access));
				}
			}

			if (value.Count == 0)
				return;

			string[] newArray = new string[accesses.Length + value.Count];

			for (int i = 0; i < accesses.Length; i++)
			{
				newArray[i] = accesses[i];
			}

			for(int i = 0; i < value.Count; i++)
				newArray[accesses.Length + i] = value[i];

			accesses = newArray;
		}
	}

	public void Apply(ImagesInfo images)
	{
		if(accesses == null)
		{
			DDebug.Log("NotFound access list");
		}
		else
		{
			foreach (var access in accesses)
			{
				ImageInfo info = images.GetImageInfoByID(access);

				if(info != null)
				{
					info.AccessStatus = AccessStatus.Free;
				}
			}
		}
	}
}
