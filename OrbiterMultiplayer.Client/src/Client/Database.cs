using System;
using System.Collections.Generic;
using System.Threading;

namespace Orbiter.Multiplayer.Client {
	/// <summary>
	/// The status values that the status control shows. A write that changes a value raises
	/// Changed, except between FreezeStatusData and ThawStatusData: there the writes of one thread
	/// are gathered while other threads wait, and the thaw raises Changed once for the group.
	/// Readers bracket their reads the same way to see the values of one group together.
	/// </summary>
	public class Database {
		private readonly object sync = new object();
		private bool frozen;
		private bool changed;
		private ClockVisibility clockVisibility;
		private bool clockPulseVisible;
		private int skew;
		private int skewMin;
		private int skewMax;
		private int mjd;
		private int mjdMin;
		private int mjdMax;
		private bool systemVisible;
		private int pulse;

		public event EventHandler Changed;

		public ClockVisibility ClockVisibility {
			get { return clockVisibility; }
			set { Set(ref clockVisibility, value); }
		}

		public bool ClockPulseVisible {
			get { return clockPulseVisible; }
			set { Set(ref clockPulseVisible, value); }
		}

		/// <summary>
		/// The skew and its extremes, in millionths.
		/// </summary>
		public int Skew {
			get { return skew; }
			set { Set(ref skew, value); }
		}

		public int SkewMin {
			get { return skewMin; }
			set { Set(ref skewMin, value); }
		}

		public int SkewMax {
			get { return skewMax; }
			set { Set(ref skewMax, value); }
		}

		public int Mjd {
			get { return mjd; }
			set { Set(ref mjd, value); }
		}

		public int MjdMin {
			get { return mjdMin; }
			set { Set(ref mjdMin, value); }
		}

		public int MjdMax {
			get { return mjdMax; }
			set { Set(ref mjdMax, value); }
		}

		public bool SystemVisible {
			get { return systemVisible; }
			set { Set(ref systemVisible, value); }
		}

		public int Pulse {
			get { return pulse; }
			set { Set(ref pulse, value); }
		}

		public void FreezeStatusData ( ) {
			Monitor.Enter(sync);
			frozen = true;
		}

		public void ThawStatusData ( ) {
			bool raise = changed;
			frozen = false;
			changed = false;
			Monitor.Exit(sync);
			if ( raise )
				OnChanged();
		}

		private void Set<T> ( ref T field, T value ) {
			lock ( sync ) {
				if ( EqualityComparer<T>.Default.Equals(field, value) )
					return;
				field = value;
				if ( frozen ) {
					changed = true;
					return;
				}
			}
			OnChanged();
		}

		private void OnChanged ( ) {
			EventHandler handler = Changed;
			if ( handler != null )
				handler(this, EventArgs.Empty);
		}
	}
}
