using System.Collections.Generic;

namespace Orbiter.Multiplayer.Client {
	/// <summary>
	/// A command line's history. Up steps to older entries and stays at the oldest; Down steps to
	/// newer ones and gives the empty value past the newest. Adding an entry drops the oldest one
	/// beyond the capacity, and the next Up starts again from the newest.
	/// </summary>
	public class History<T> {
		private readonly List<T> entries = new List<T>();
		private readonly int capacity;
		private readonly T empty;
		// The entry given last; entries.Count stands for the empty line past the newest.
		private int position;

		public History ( int capacity, T empty ) {
			this.capacity = capacity;
			this.empty = empty;
		}

		public void Add ( T entry ) {
			entries.Add(entry);
			if ( entries.Count > capacity )
				entries.RemoveAt(0);
			position = entries.Count;
		}

		public T Up ( ) {
			if ( position > 0 )
				position--;
			return Current();
		}

		public T Down ( ) {
			if ( position < entries.Count )
				position++;
			return Current();
		}

		private T Current ( ) {
			return position < entries.Count ? entries[position] : empty;
		}
	}
}
