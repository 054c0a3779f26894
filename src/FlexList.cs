using System.Collections;

/// <summary>
/// Non-generic list of objects; callers cast the elements back.
/// </summary>
public class FlexList : IEnumerable {
	/// <summary>
	/// Order for Sort: true when a may stand before b.
	/// </summary>
	public delegate bool DelegateLeq(object a, object b);

	protected ArrayList items = new ArrayList();

	public FlexList() {
	}

	public int Count {
		get { return items.Count; }
	}

	public object this[int index] {
		get { return items[index]; }
	}

	public object Get(int index) {
		return items[index];
	}

	public Char GetChar(int index) {
		return (Char)items[index];
	}

	/// <summary>
	/// In a list of units: the first one with that first name, or null.
	/// </summary>
	public Char GetCharByName(string name) {
		foreach (Char chr in items) {
			if (chr.GetFirstName().Equals(name)) {
				return chr;
			}
		}
		return null;
	}

	public int GetSize() {
		return items.Count;
	}

	public void Add(object o) {
		items.Add(o);
	}

	public void Insert(int index, object o) {
		items.Insert(index, o);
	}

	public void Remove(object o) {
		items.Remove(o);
	}

	public void RemoveAt(int index) {
		items.RemoveAt(index);
	}

	public bool Contains(object o) {
		return items.Contains(o);
	}

	public void Clear() {
		items.Clear();
	}

	public IEnumerator GetEnumerator() {
		return items.GetEnumerator();
	}

	/// <summary>
	/// Stable insertion sort: an element moves in front of another only when leq allows it and not
	/// the other way round, so equal elements keep their order.
	/// </summary>
	public void Sort(DelegateLeq leq) {
		for (int i = 1; i < items.Count; i++) {
			object o = items[i];
			int j = i - 1;
			while (j >= 0 && !leq(items[j], o)) {
				items[j + 1] = items[j];
				j--;
			}
			items[j + 1] = o;
		}
	}
}
