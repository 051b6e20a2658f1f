/*
 * Keeps a list of weighted items and picks one at random, with a probability proportional to its
 * weight. RandomElement draws a number between zero and the weight sum. It then walks the entries
 * in order, subtracting each weight until the draw falls below the current one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Tools.Extensions
{
    [Serializable]
    public class WeightedRandomizer<T> : IEnumerable
    {
        [Serializable]
        public class Entry
        {
            public double Weight { get; set; }
            public T Item { get; set; }

            public Entry(double weight, T item)
            {
                Weight = weight;
                Item = item;
            }
        }

        [SerializeField] private List<Entry> pool = new List<Entry>();

        public WeightedRandomizer()
        {
        }

        public WeightedRandomizer(double weight, T item)
        {
            Add(weight, item);
        }

        public WeightedRandomizer(Entry entry)
        {
            Add(entry);
        }

        /// <summary>
        /// Yields the Entry objects rather than bare items, so callers see each weight together
        /// with its item.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            foreach (var poolEntry in this.pool)
            {
                yield return poolEntry;
            }
        }

        public T RandomElement()
        {
            if(pool.Count == 0)
                throw new Exception("Cannot call next on a empty pool !");
                
            // For weights 1 and 3 the sum is 4. A draw of 2.5 is not below 1, so it becomes 1.5,
            // which is below 3, and the second item is chosen. Draws from 1 to 4 all pick it,
            // three times out of four.
            // Random.value can be 1: % 1 keeps the draw below the sum.
            double draw = UnityEngine.Random.value % 1 * GetWeightsSum();

            foreach (var entry in pool)
            {
                if(draw < entry.Weight)
                    return entry.Item;
                draw -= entry.Weight;
            }
            throw new Exception("This code is unreachable");
        }

        public void Normalize()
        {
            // Divides each weight by the sum so the weights add to one; the odds RandomElement
            // gives stay the same.
            double weightsSum = GetWeightsSum();

            foreach (var entry in pool)
            {
                entry.Weight /= weightsSum;
            }
        }
        
        private double GetWeightsSum()
        {
            double sum = 0;
            foreach (var entry in pool)
            {
                sum += entry.Weight;
            }
            return sum;
        }

        public void Add(double weight, T item)
        {
            pool.Add(new Entry(weight, item));
        }

        public void Add(Entry entry)
        {
            pool.Add(entry);
        }

        public void AddRange(IEnumerable<Entry> range)
        {
            pool.AddRange(range);
        }
    }
}
