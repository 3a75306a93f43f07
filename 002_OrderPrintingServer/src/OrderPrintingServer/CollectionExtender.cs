/*
 * Copies COM persistence collections into typed lists, item by item. Both collections use
 * one-based indexes, so list position i holds COM item i+1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRESISTENTCOMLib;

namespace OrderPrintingServer
{
    public static class CollectionExtender
    {
        public static List<T> ToList<T>(this IPsetItemCol collection)
        {
            List<T> list = new List<T>();
            for (int i = 0; i != collection.Count(); i++)
            {
                // Count() is called again on each pass; an item that is not a T throws
                // InvalidCastException.
                list.Add((T)collection.Item(i + 1));
            }
            return list;
        }

        public static List<T> ToList<T>(this ObjectSet collection)
        {
            List<T> list = new List<T>();
            for (short i = 0; i != collection.Count; i++)
            {
                list.Add((T)collection.GetAt((short)(i+1)));
            }
            return list;
        }
    }
}
