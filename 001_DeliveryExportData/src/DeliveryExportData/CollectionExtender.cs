/*
 * Copies the host's COM collections into typed Lists, so LINQ and foreach can be used on them.
 * Each element is cast through object to T, so an element that is not a T makes the cast throw.
 */
using PRESISTENTCOMLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DeliveryExportData
{
    public static class CollectionExtender
    {

        public static List<T> ToList<T>(this IPsetItemCol collection)
        {
            List<T> resultCollection = new List<T>();
            for (int i = 0; i != collection.Count(); i++)
            {
                // The COM collection is 1-based, so for Count 3 the loop reads Item(1), Item(2)
                // and Item(3).
                resultCollection.Add((T)(object)collection.Item(i + 1));
            }
            return resultCollection;
        }
        public static List<T> ToList<T>(this ObjectSet collection)
        {
            List<T> resultCollection = new List<T>();

            for (short i = 0; i != collection.Count; i++)
            {
                resultCollection.Add((T)(object)collection.GetAt((short)(i + 1)));
            }
            return resultCollection;
        }
    }
}
