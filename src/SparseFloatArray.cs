/*
 * Stores a float list sparsely as a serializable list of value/index pairs. Size is the logical
 * length, and DefaultValue is returned for any index that has no pair. SparseFloatArray implements
 * IList<float> by scanning Array linearly, and SparseFloatArrayEnumerator walks indices 0 to
 * Size-1 through the indexer. Add appends at Size and grows it, while the indexer setter, Insert,
 * RemoveAt and Remove edit pairs without changing Size.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FloatIndexPair
{
    public float Value;
    public int Index;

    public FloatIndexPair(float val, int index)
    {
        Value = val;
        Index = index;
    }
}

[Serializable]
public class SparseFloatArray : IList<float>
{
    /// <summary>
    /// Pairs are kept in the order they were added, not in index order, so every lookup scans the
    /// whole list.
    /// </summary>
    public List<FloatIndexPair> Array;
    /// <summary>
    /// Count reports this logical length. Only Add and Clear change it.
    /// </summary>
    public int Size;
    public float DefaultValue = 0;

    public SparseFloatArray()
    {
        Array = new List<FloatIndexPair>();
        Size = 0;
        DefaultValue = 0;
    }


    System.Collections.Generic.IEnumerator<float> System.Collections.Generic.IEnumerable<float>.GetEnumerator()
    {
        return new SparseFloatArrayEnumerator(this);
    }

    /// <summary>
    /// Returns the logical index of the first pair in list order whose value equals item, which
    /// need not be the lowest such index. A value present only as DefaultValue in a gap is not
    /// found, so the result is -1.
    /// </summary>
    public int IndexOf(float item)
    {
        foreach (FloatIndexPair pair in Array)
        {
            if (pair.Value == item)
            {
                return pair.Index;
            }
        }

        return -1;
    }

    /// <summary>
    /// Adds a pair at index. If a pair already held that index, every other pair at or above index
    /// moves up by one. Example: with pairs at 2 and 3, Insert(2, x) leaves x at 2 and the old
    /// pairs at 3 and 4. Size is unchanged.
    /// </summary>
    public void Insert(int index, float item)
    {
        bool replace = false;
        foreach (FloatIndexPair pair in Array)
        {
            if (pair.Index == index)
            {
                replace = true;
            }
        }

        FloatIndexPair newPair = new FloatIndexPair(item, index);
        Array.Add(newPair);
        if (replace == false)
        {
            return;
        }
        
        foreach (FloatIndexPair pair in Array)
        {
            if (pair.Index >= index && pair != newPair)
            {
                pair.Index++;
            }
        }
    }

    /// <summary>
    /// Removes the pair at index, if there is one, without shifting other indices or changing Size,
    /// so that slot then reads as DefaultValue.
    /// </summary>
    public void RemoveAt(int index)
    {
        if (index > Size)
        {
            throw new IndexOutOfRangeException();
        }

        foreach (FloatIndexPair pair in Array)
        {
            if (pair.Index == index)
            {
                // Returning right after Remove stops the foreach from continuing over the list it
                // just modified.
                Array.Remove(pair);
                return;
            }
        }
    }

    /// <summary>
    /// Loop counter for the getter, held in a static field that every instance shares.
    /// </summary>
    static int statInd = 0;
    public float this[int index]
    {
        get
        {
            if (index > Size)
            {
                throw new IndexOutOfRangeException();
            }
            
            statInd = 0;
            while (statInd < Array.Count)
            {
                if (Array[statInd].Index == index)
                {
                    return Array[statInd].Value;
                }
                statInd += 1;
            }
            // An index with no pair reads as DefaultValue. For example, with Size 5 and pairs only
            // at 1 and 3, this[2] returns DefaultValue.
            return DefaultValue;
        }

        set
        {
            if (index > Size)
            {
                throw new IndexOutOfRangeException();
            }

            // Updates the existing pair for index in place, or else appends a new pair. Size stays
            // the same.
            foreach (FloatIndexPair pair in Array)
            {
                if (pair.Index == index)
                {
                    pair.Value = value;
                    return;
                }
            }

            Array.Add(new FloatIndexPair(value, index));
        }
    }

    public IEnumerator GetEnumerator()
    {
        return new SparseFloatArrayEnumerator(this);
    }

    /// <summary>
    /// Appends at the current Size, so after Clear the indices start again at 0.
    /// </summary>
    public void Add(float item)
    {
        Array.Add(new FloatIndexPair(item, Size));
        Size += 1;
    }

    public void Clear()
    {
        Size = 0;
        Array.Clear();
    }

    public bool Contains(float item)
    {
        foreach (FloatIndexPair pair in Array)
        {
            if (pair.Value == item)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Goes through the indexer, so gaps are written as DefaultValue. The target array needs room
    /// for Size elements starting at arrayIndex.
    /// </summary>
    public void CopyTo(float[] array, int arrayIndex)
    {
        for (int i = 0; i < Size; i++)
        {
            array[arrayIndex + i] = this[i];
        }
    }

    public int Count
    {
        get { return Size; }
    }

    public bool IsReadOnly
    {
        get { return false; }
    }

    /// <summary>
    /// Removes the first pair in list order that has this value. The other pairs keep their indices
    /// and Size is unchanged.
    /// </summary>
    public bool Remove(float item)
    {
        foreach (FloatIndexPair pair in Array)
        {
            if (pair.Value == item)
            {
                Array.Remove(pair);
                return true;
            }
        }

        return false;
    }
}
