// Stand-in for the Protein engine's Ringbuffer<T>.
using System;

namespace Protein {
/// <summary>Keeps the last <c>capacity</c> items added; index 0 is the newest, Count - 1 the oldest.</summary>
public partial class Ringbuffer<T> {
	readonly T[] _items;
	int _head;

	public Ringbuffer(int capacity) { _items = new T[capacity]; }

	public int Count { get; private set; }

	public T this[int i] {
		get {
			if ((uint)i >= (uint)Count) throw new ArgumentOutOfRangeException(nameof(i));
			return _items[(_head - 1 - i + _items.Length) % _items.Length];
		}
	}

	public void Add(T item) {
		_items[_head] = item;
		_head = (_head + 1) % _items.Length;
		if (Count < _items.Length) Count++;
	}

	public void Clear() {
		Array.Clear(_items);
		_head = Count = 0;
	}
}
}
