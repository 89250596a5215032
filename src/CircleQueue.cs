/*
 * Fixed-capacity ring buffer. Push writes at tail and, once full, overwrites the oldest item by
 * moving head along with tail. Pop, the indexer and FrontValue read from head, and NextIndex and
 * PrevIndex wrap indices around the backing array.
 */
using UnityEngine;
using System.Text;

/// <summary>
/// 非线程安全的环形队列
/// </summary>
public class CircleQueue<T> 
{
    /// <summary>
    /// head is the oldest item's slot and tail the next write slot; when size equals capacity the
    /// two are equal.
    /// </summary>
    private T [] data;
    private int head = 0;
    private int tail = 0;
    private int size = 0;

    public CircleQueue(int cap) 
    {
        data = new T[cap];
        head = 0;
        tail = 0;
        size = 0;
    }

    public int Count { get { return size; } }

    public void Push(T val) 
    {
        data[tail] = val;
        tail = NextIndex(tail);
        // Example with capacity 3 holding A,B,C: pushing D writes slot 0, tail becomes 1 and head
        // follows to 1, so B is now oldest and size stays 3.
        if (size == data.Length)
        {
            head = tail;
        }
        else
        {
            size++;
        }
    }

    public bool Pop(out T val)
    {
        val = default(T);
        if (size == 0)
        {
            return false;
        }
        val = data[head];
        // Clearing the slot drops the reference so the array does not keep popped objects alive.
        data[head] = default(T);
        head = NextIndex(head);
        size--;
        return true;
    }

    /// <summary>
    /// On an empty queue this returns default(T), which looks the same as a stored default value;
    /// the out overload tells the two apart.
    /// </summary>
    public T Pop()
    {
        T val;
        Pop(out val);
        return val;
    }

    /// <summary>
    /// idx is [0 .. Count - 1]
    /// </summary>
    public T this[int idx]
    {
        get
        {
            // Offsets from head wrap modulo capacity, e.g. capacity 4, head 3, idx 2 reads slot 1.
            return data[(head + idx) % data.Length];
        }
    }

    private int NextIndex(int idx)
    {
        if (idx + 1 >= data.Length)
        {
            return 0;
        }
        return idx + 1;
    }

    private int PrevIndex(int idx)
    {
        if (idx == 0)
        {
            return data.Length - 1;
        }
        return idx = idx - 1;
    }

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(base.ToString());
        sb.Append("{ ");
        // Lists every array slot in storage order, not queue order, including cleared slots.
        for (int i = 0; i < data.Length; ++i)
        {
            if (i != 0)
            {
                sb.Append(", ");
            }
            T t = data[i];
            sb.Append(t);
        }
        sb.Append(" }");
        return sb.ToString();
    }

    public T TailValue
    {
        get
        {
            if (size == 0)
            {
                return default(T);
            }
            // tail points past the newest item, so the newest is one slot back, wrapping to the
            // last slot when tail is 0.
            return data[PrevIndex(tail)];
        }
    }

    public T FrontValue
    {
        get
        {
            if (size == 0)
            {
                return default(T);
            }
            return data[head];
        }
    }
}
