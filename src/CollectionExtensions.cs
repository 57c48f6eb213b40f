/*
 * Extension helpers for merging dictionaries, adding Vector3 values to a list from three floats,
 * and returning a shuffled copy of a list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public static class CollectionExtensions
{
    private static readonly System.Random rng = new System.Random();  

     public static void AddAll<T, S>(this Dictionary<T,S> source, Dictionary<T,S> collection)
     {
         foreach (var item in collection)
         {
             // Throws if source already holds the key.
             source.Add(item.Key, item.Value);
         }
     }

     public static void Add(this List<Vector3> l, float x, float y, float z)
     {
         l.Add(new Vector3(x, y, z));
     }

     public static List<T> Shuffle<T>(this IList<T> list)
     {
         var res = new List<T>(list);  
         int n = res.Count;
         while (n > 1)
         {  
             n--;  
             // k ranges from 0 to n inclusive, so an element may keep its slot.
             var k = rng.Next(n + 1);  
             var value = res[k];  
             res[k] = res[n];  
             res[n] = value;  
         }
         return res;
     }
}
