/*
 * allItems is the full set; pool holds what this round has not yet given, and it is refilled from
 * allItems when empty, minus the round's last element so that element cannot come twice in a row.
 * Items added mid-round join at the next refill.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace AlreNor.Tools.Extensions
{
/// <summary>
/// Yields the elements in random order: an element yielded by the <see cref="Shuffler{T}.GetNext()"/> or <see cref="Shuffler{T}.GetEnumerator()"/> method is not yielded again before the rest of the pool has been yielded, and never twice in a row.
/// </summary>
/// <typeparam name="T"></typeparam>
public class Shuffler<T>: IEnumerable
{
    private readonly List<T> allItems = new List<T>();
    private readonly List<T> pool = new List<T>();

    private T last;
    private bool hasLast;
    private int PoolCount => pool.Count;
    private System.Random random = new System.Random();

    public Shuffler(System.Random random = null)
    {
        SetRandom(random);
    }

    public Shuffler(IEnumerable<T> allItems, System.Random random = null): this(random)
    {
        this.allItems.AddRange(allItems);
    }

    /// <summary>
    /// Yields only what is left of the current round, refilling first if the pool is empty, so one
    /// full loop gives one round.
    /// </summary>
    public IEnumerator GetEnumerator()
    {
        if (IsPoolEmpty())
            PopulatePool();

        while (PoolCount > 0)
            yield return PopRandomElement();
    }

    public T GetNext()
    {
        if (IsPoolEmpty())
            PopulatePool();

        // With no items at all the pool stays empty and this throws.
        return PopRandomElement();
    }

    public ReadOnlyCollection<T> GetAllPossibleValues()
    {
        return allItems.AsReadOnly();
    }

    public void Add(T element)
    {
        allItems.Add(element);
    }

    private T PopRandomElement()
    {
        if (PoolCount == 0)
            throw new ArgumentException("List of elements is empty !");

        var index = random.Next(PoolCount);
        var value = pool[index];

        pool.RemoveAt(index);

        if (IsPoolEmpty())
        {
            last = value;
            hasLast = true;
        }

        return value;
    }

    private void PopulatePool()
    {
        pool.Clear();
        pool.AddRange(allItems);
        // Items A, B, C whose round ended with A refill as B, C, and A returns in the round after;
        // with one item nothing is removed, so it repeats.
        if (PoolCount > 1 && hasLast)
            RemoveLastFromPool();
    }

    private void RemoveLastFromPool()
    {
        // Remove drops one matching element, so other copies of a duplicate stay in the round.
        pool.Remove(last);
        last = default(T);
    }

    private bool IsPoolEmpty() => PoolCount == 0;

    private void SetRandom(System.Random r)
    {
        if (r != null) random = r;
    }

    public void AddRange(IEnumerable<T> values)
    {
        allItems.AddRange(values);
    }
}
}
