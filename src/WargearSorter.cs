/*
 * Sorts wargear lists in place through List.Sort, using one of four comparers picked by SortType
 * from a static table. The two value orders pick which price to compare from the first item's
 * first nonzero price, checked in loot, premium, cash order. The level order compares level alone.
 * The random order returns a random -1 or 0 for each comparison.
 */
using System.Collections.Generic;

public class WargearSorter
{
    public enum SortType
    {
        AscendingValue,
        DescendingValue,
        Level,
        Random
    }

    /// <summary>
    /// Every SortType value has an entry, so Sort's lookup finds a comparer for any defined value;
    /// each comparer instance is shared by all calls.
    /// </summary>
    public static readonly Dictionary<SortType, IComparer<Rules.Wargear>> SORT_FUNCTIONS = new Dictionary<SortType, IComparer<Rules.Wargear>>
    {
        { SortType.AscendingValue, new AscendingValue() },
        { SortType.DescendingValue, new DescendingValue() },
        { SortType.Level, new Level() },
        { SortType.Random, new Random() }
    };

    /// <summary>
    /// Reorders the given list itself rather than returning a sorted copy.
    /// </summary>
    public static void Sort( List<Rules.Wargear> wargearList, SortType sortType )
    {
        wargearList.Sort( SORT_FUNCTIONS[sortType] );
    }

    public class AscendingValue : IComparer<Rules.Wargear>
    {
        /// <summary>
        /// Picks which price to compare from wg1 alone: loot, then premium, then cash. Equal prices
        /// return -1, not 0, so equal items may come out in any order; an item is equal to itself,
        /// or the sort fails.
        /// </summary>
        public int Compare( Rules.Wargear wg1, Rules.Wargear wg2 )
        {
            if( wg1 == wg2 )
            {
                return 0;
            }
            if( wg1.lootprice != 0 )
            {
                return wg1.lootprice > wg2.lootprice ? 1 : -1;
            }
            else if( wg1.premiumprice != 0 )
            {
                return wg1.premiumprice > wg2.premiumprice ? 1 : -1;
            }
            else if( wg1.cashprice != 0 )
            {
                return wg1.cashprice > wg2.cashprice ? 1 : -1;
            }
            return 0;
        }
    }

    public class DescendingValue : IComparer<Rules.Wargear>
    {
        /// <summary>
        /// Reverses AscendingValue's comparisons. With wg1 lootprice 10 against 20 it returns 1, so
        /// the 20 item sorts first; when all three prices of wg1 are zero it returns 0.
        /// </summary>
        public int Compare( Rules.Wargear wg1, Rules.Wargear wg2 )
        {
            if( wg1.lootprice != 0 )
            {
                return wg1.lootprice < wg2.lootprice ? 1 : -1;
            }
            else if( wg1.premiumprice != 0 )
            {
                return wg1.premiumprice < wg2.premiumprice ? 1 : -1;
            }
            else if( wg1.cashprice != 0 )
            {
                return wg1.cashprice < wg2.cashprice ? 1 : -1;
            }
            return 0;
        }
    }

    public class Level : IComparer<Rules.Wargear>
    {
        public int Compare( Rules.Wargear wg1, Rules.Wargear wg2 )
        {
            // Returns 1 only when wg1's level is higher; equal levels give -1.
            return wg1.level > wg2.level ? 1 : -1;
        }
    }

    public class Random : IComparer<Rules.Wargear>
    {
        public int Compare( Rules.Wargear wg1, Rules.Wargear wg2 )
        {
            // Range with int bounds excludes the upper bound, so each call returns -1 or 0, never
            // 1.
            return UnityEngine.Random.Range( -1, 1 );
        }
    }
} // end of WargearSorter
