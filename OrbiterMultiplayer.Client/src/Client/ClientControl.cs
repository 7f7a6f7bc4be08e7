using System;
using System.Drawing;
using System.Windows.Forms;

namespace Orbiter.Multiplayer.Client {
	/// <summary>
	/// The status control: draws the values of its database as a row of tiles (clock, system,
	/// pulse) followed by the MJD and skew figures, and redraws whenever the database changes.
	/// </summary>
	public class ClientControl : Control {
		private Database database;
		private Bitmap background;
		private Bitmap clock;
		private Bitmap fadingClock;
		private Bitmap clockPulse;
		private Bitmap system;
		private Bitmap[] pulses;

		public void SetDatabase ( Database database ) {
			this.database = database;
			database.Changed += database_Changed;
		}

		/// <summary>
		/// Takes the large tiles or the small ones, and sizes the control to a row of sixteen.
		/// </summary>
		public void Init ( bool large ) {
			background = large ? EmbeddedRessources.tile_l : EmbeddedRessources.tile_s;
			clock = large ? EmbeddedRessources.tile_lc : EmbeddedRessources.tile_sc;
			fadingClock = large ? EmbeddedRessources.tile_lfc : EmbeddedRessources.tile_sfc;
			clockPulse = large ? EmbeddedRessources.tile_lp : EmbeddedRessources.tile_sp;
			system = large ? EmbeddedRessources.tile_ls1 : EmbeddedRessources.tile_ss1;
			pulses = new Bitmap[] { EmbeddedRessources.tile_p1, EmbeddedRessources.tile_p2, EmbeddedRessources.tile_p3 };
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
			Size = new Size(background.Width * 16, background.Height);
		}

		private void database_Changed ( object sender, EventArgs e ) {
			// Changes come from other threads; the redraw is left to the control's own thread.
			if ( IsHandleCreated )
				BeginInvoke(new MethodInvoker(Invalidate));
		}

		protected override void OnPaint ( PaintEventArgs e ) {
			int size = background.Height;
			for ( int x = 0; x < Width; x += background.Width )
				e.Graphics.DrawImage(background, x, 0, background.Width, size);
			string text;
			database.FreezeStatusData();
			try {
				if ( database.ClockVisibility != ClockVisibility.Hidden )
					e.Graphics.DrawImage(database.ClockVisibility == ClockVisibility.Visible ? clock : fadingClock, 0, 0, size, size);
				if ( database.ClockPulseVisible )
					e.Graphics.DrawImage(clockPulse, 0, 0, size, size);
				if ( database.SystemVisible )
					e.Graphics.DrawImage(system, size, 0, size, size);
				// The pulse counter steps through the three pulse tiles.
				e.Graphics.DrawImage(pulses[Math.Abs(database.Pulse % 3)], 2 * size, 0, size, size);
				text = String.Format("MJD {0} [{1}, {2}]   skew {3} [{4}, {5}]", database.Mjd, database.MjdMin, database.MjdMax,
					database.Skew, database.SkewMin, database.SkewMax);
			} finally {
				database.ThawStatusData();
			}
			TextRenderer.DrawText(e.Graphics, text, Font, new Rectangle(3 * size, 0, Width - 3 * size, size), ForeColor,
				TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
			base.OnPaint(e);
		}
	}
}
