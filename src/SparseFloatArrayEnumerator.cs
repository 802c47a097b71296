/*
 * Enumerates a SparseFloatArray by logical position from 0 to Count-1, reading each position
 * through the indexer so that gaps yield DefaultValue.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class SparseFloatArrayEnumerator : IEnumerator, IDisposable, IEnumerator<float>
{
    private SparseFloatArray _array;

    /// <summary>
    /// -1 means before the first element, so MoveNext must be called before Current.
    /// </summary>
    private int _ptr = -1;

    public SparseFloatArrayEnumerator(SparseFloatArray src)
    {
        _array = src;
    }

    object IEnumerator.Current { get { return Current; } }

    public bool MoveNext()
    {
        _ptr += 1;
        return _ptr < _array.Count;
    }

    public void Reset()
    {
        _ptr = -1;
    }

    public float Current
    {
        get
        {
            try
            {
                return _array[_ptr];
            }
            catch (IndexOutOfRangeException)
            {
                // Reports the indexer's out-of-range error to callers of Current as
                // InvalidOperationException.
                throw new InvalidOperationException();
            }
        }
    }

    public void Dispose()
    {
        _array = null;
    }
}
