using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBNOREX.CADNETCommon.ExtensionMethod
{
    /// <summary>
    /// <para>集合扩展方法类</para>
    /// </summary>
    public static class JtCADCollection
    {
        /// <summary>
        /// 将ObjectId集合转换为ObjectIdCollection
        /// </summary>
        /// <param name="ids">ObjectId集合</param>
        /// <returns>ObjectIdCollection</returns>
        public static ObjectIdCollection ToCollection(this IEnumerable<ObjectId> ids)
        {
            // ToArray enumerates a lazy sequence exactly once, here.
            return new ObjectIdCollection(ids.ToArray());
        }

        /// <summary>
        /// 将DBObject集合转换为DBObjectCollection
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="objs"></param>
        /// <returns></returns>
        public static DBObjectCollection ToCollection<T>(this IEnumerable<T> objs) where T : DBObject
        {
            DBObjectCollection dBObjectCollection = new DBObjectCollection();
            // The collection holds the same instances, in enumeration order.
            foreach (T item in objs)
                dBObjectCollection.Add(item);
            return dBObjectCollection;
        }

        /// <summary>
        /// 将IEnumerable<double>集合转换为DoubleCollection
        /// </summary>
        /// <param name="doubles">IEnumerable<double>集合</param>
        public static DoubleCollection ToCollection(this IEnumerable<double> doubles)
        {
            return new DoubleCollection(doubles.ToArray());
        }

        /// <summary>
        /// 将IEnumerable<Point2d>集合转换为Point2dCollection
        /// </summary>
        /// <param name="pts">IEnumerable<Point2d>集合</param>
        public static Point2dCollection ToCollection(this IEnumerable<Point2d> pts)
        {
            return new Point2dCollection(pts.ToArray());
        }

        /// <summary>
        /// 将IEnumerable<Point3d>集合转换为Point3dCollection
        /// </summary>
        /// <param name="pts">IEnumerable<Point3d>集合</param>
        public static Point3dCollection ToCollection(this IEnumerable<Point3d> pts)
        {
            return new Point3dCollection(pts.ToArray());
        }

        /// <summary>
        /// 将ObjectIdCollection集合转换为List<ObjectId>
        /// </summary>
        /// <param name="ids">ObjectIdCollection集合</param>
        /// <returns>List<ObjectId></returns>
        public static List<ObjectId> ToList(this ObjectIdCollection ids)
        {
            return ids.Cast<ObjectId>().ToList();
        }

        /// <summary>
        /// <para>多个集合合并</para>
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="idss">需要合并的集合</param>
        /// <returns>合并后的集合</returns>
        public static List<T> MergeCollection<T>(this List<List<T>> idss)
        {
            // Inner lists are appended in order. A null outer or inner list throws.
            var merged = new List<T>();
            foreach (List<T> list in idss)
            {
                merged.AddRange(list);
            }
            return merged;
        }
        /// <summary>Performs the specified action on each element of the <see cref="T:System.Collections.Generic.IEnumerable`1" />.</summary>
        /// <param name="source">An <see cref="T:System.Collections.Generic.IEnumerable`1" /> instance.</param>
        /// <param name="action">The <see cref="T:System.Action`1" /> delegate to perform on each element of the <see cref="T:System.Collections.Generic.IEnumerable`1" />.</param>
        /// <typeparam name="T">The type of the elements of source.</typeparam>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            // For a List<T> receiver, the instance method List<T>.ForEach is chosen over this
            // extension. With a null action, the source is still enumerated but nothing is
            // invoked.
            foreach (T arg in source)
            {
                if (action != null)
                    action.Invoke(arg);
            }
        }

        /// <summary>Performs the specified action on each element of the <see cref="T:System.Collections.Generic.IEnumerable`1" />.</summary>
        /// <param name="source">An <see cref="T:System.Collections.Generic.IEnumerable`1" /> instance.</param>
        /// <param name="action">The <see cref="T:System.Action`2" /> delegate to perform on each element of the <see cref="T:System.Collections.Generic.IEnumerable`1" />.
        /// The first parameter of the action represents the index of the source element.
        /// The second parameter of the action represents the source element.</param>
        /// <typeparam name="T">The type of the elements of source.</typeparam>
        public static void ForEach<T>(this IEnumerable<T> source, Action<int, T> action)
        {
            int index = 0;
            foreach (T arg1 in source)
            {
                if (action != null)
                    action(index, arg1);

                // The index advances for every element, even when the action is null.
                ++index;
            }
        }
    }
}
