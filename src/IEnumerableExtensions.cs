/*
 * Finds where a sequence occurs as a contiguous run inside another by comparing a window the size
 * of the target at every position. IndexOf takes the first position found, or -1 if there is none.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EmAnalyze
{
    public static class IEnumerableExtensions
    {
        //---------------------------------------------------------------------------
        //  IEnumerable<T>型のオブジェクトのIndexOf()拡張メソッドの実装
        //  引数で指定されたリストがstringのListの場合にはstringの
        //  標準IndexOfと同じふるまいをする
        //--------------------------------------------------------------------------- 
        public static IEnumerable<int> IndicesOf<T>(this IEnumerable<T> source, IList<T> target)
        {
            if (target == null || target.Count == 0)
            {
                return Enumerable.Empty<int>();
            }
            // Example: source a,b,c,a,b with target a,b yields 0 and 3. Windows near the end are
            // shorter than the target, so they never match.
            return source.Select((x, i) => new { index = i, value = source.Skip(i).Take(target.Count) })
               .Where(x => x.value.SequenceEqual(target))
               .Select(x => x.index);
        }
        public static int IndexOf<T>(this IEnumerable<T> source, IList<T> target)
        {
            return source.IndicesOf(target).DefaultIfEmpty(-1).First();
        }
    }
}
