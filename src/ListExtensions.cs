using System;
using System.Collections.Generic;
using UnityEngine;

public static class ListExtensions {
    
    /// <summary>
    /// Same result as RemoveAt then Insert: [a,b,c,d] moved from 0 to 2 gives [b,c,a,d].
    /// </summary>
    public static void Move<T>(this List<T> list, int oldIndex, int newIndex)
    {
        if (oldIndex == newIndex) return; 

        // Indices out of range are ignored without an error.
        if (0 > oldIndex || oldIndex >= list.Count) return;

        if (0 > newIndex || newIndex >= list.Count) return;

        int i = 0;
        T tmp = list[oldIndex];

        // Items between the two indices shift one step toward oldIndex to fill the gap.
        if (oldIndex < newIndex)
        {
            // NOTE: i < newIndex because the last
            // index will be overwritten by using i+1
            for (i = oldIndex; i < newIndex; i++)
            {
                list[i] = list[i + 1];
            }
        }
        else
        {
            // NOTE: i > newIndex to avoid A[0] = A[-1]
            for (i = oldIndex; i > newIndex; i--)
            {
                list[i] = list[i - 1];
            }
        }
        
        list[newIndex] = tmp;
    }
}
