/*
 * Checks when Database raises Changed: writes made between FreezeStatusData and ThawStatusData
 * count once, at the thaw, and repeating a value counts nothing.
 */
using Orbiter.Multiplayer.Client;
using Xunit;

namespace Tests.Client
{
	public class DatabaseTests
	{
		[Fact]
		public void FreezeAndThawMakeOneChangeOfAGroupOfWrites ()
		{
			Database database = new Database ();
			int changes = 0;
			database.Changed += (sender, e) => changes++;
			database.FreezeStatusData ();
			database.Mjd = 60000;
			database.Skew = 12;
			database.ClockVisibility = ClockVisibility.Visible;
			Assert.Equal (0, changes);
			database.ThawStatusData ();
			Assert.Equal (1, changes);

			// The count goes from 1 to 2, so only the first Pulse write raises Changed, and the
			// frozen SystemVisible write then raises none.
			database.Pulse = 1;
			database.Pulse = 1;
			Assert.Equal (2, changes);
			database.FreezeStatusData ();
			database.SystemVisible = false;
			database.ThawStatusData ();
			Assert.Equal (2, changes);
		}
	}
}
