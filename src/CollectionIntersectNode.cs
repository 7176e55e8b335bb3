/*
 * Keeps only the items present in every Collection input. Each connected input is evaluated
 * separately and its repeats are dropped. A map counts how many inputs hold each item, and items
 * whose count matches Inputs.Count are appended to the caller's list.
 */
using System;
using System.Collections.Generic;
using Lunar.Script.Runtime;
using UnityEngine;

[Node("Lunar/Collections/Intersect")]
public class CollectionIntersectNode : Node
{
	public override void Init (Vector2 pos)
	{
		CreateOutput ("Collection", ConnectionKind.Collection);
		InitBox ("Intersect", pos, 0);
		AllowInputExpansion (9999, "Collection", ConnectionKind.Collection);
	}

	public override void EvaluateCollection (List<string> values)
	{
		var map = new Dictionary<string, int> ();
		foreach (var input in Inputs) {
			if (input.connection != null) {
				var collection = new List<string> ();
				input.connection.body.EvaluateCollection (collection);
				HashSet<string> nodups = new HashSet<string> ();
				// Dropping repeats within one input stops an item listed twice in one collection
				// from counting as two inputs.
				collection.RemoveAll (x => {
					return !nodups.Add (x);
				});
				foreach (var item in collection) {
					int count = 0;
					if (map.ContainsKey (item))
						count = map [item];
					else {
						map.Add (item, 0);
					}
					count++;
					map [item] = count;
				}
			}
		}

		foreach (var pair in map) {
			// With inputs [a, b, b] and [b, c], only b reaches 2 and is kept.
			if (pair.Value == Inputs.Count) {
				values.Add (pair.Key);
			}
		}
	}

	public override ConnectionKind GetCollectionKind ()
	{
		foreach (var input in Inputs) {
			if (input.connection != null)
				return input.connection.body.GetCollectionKind ();
		}
		return ConnectionKind.Object;
	}
}
