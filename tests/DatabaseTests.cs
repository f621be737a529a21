/*
 * Runs the Cynelio.Database helpers directly against the site's database. An updater saved twice
 * inserts its new row only once, and a scalar aggregate over no rows comes back as 0.
 */
using System.Data;
using Cynelio.Database;
using Xunit;

namespace AdMentorNET.Tests
{
	/// <summary>The Cynelio.Database helpers that the screens save and count through, on the site's kind of connection.</summary>
	public class DatabaseTests
	{
		[Fact]
		public void AnUpdaterSavedTwiceAddsItsNewRowOnce()
		{
			string strName = Db.Unique("zone");
			using (IDbConnection oConn = Db.Open())
			{
				// No zone has id -1, so the updater starts as a new record.
				MentorDBUpdater oUpdater = new MentorDBUpdater(oConn, "select * from a_zone where zoneid=-1");
				oUpdater.Row["zonename"] = strName;
				oUpdater.Save();
				// After the first save the row is no longer new, so the second Save updates it and
				// inserts nothing.
				Assert.False(oUpdater.IsNewRecord);
				oUpdater.Save();
			}
			Assert.Equal(1, Db.Int("select count(*) from a_zone where zonename=?", strName));
		}

		[Fact]
		public void ScalarOfAnAggregateOverNoRowsIsZero()
		{
			using (IDbConnection oConn = Db.Open())
			{
				// max over no rows is expected as 0 of type long, not a null value.
				Assert.Equal(0L, MentorDBExecutor.GetScalar(oConn, "select max(zoneid) from a_zone where zoneid=-1"));
			}
		}
	}
}
