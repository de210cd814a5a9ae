/*
 * Calls connectFavDB, connectDB and connectRecordDB directly, each test starting from a world
 * reset by TestWorld.Fresh, so no earlier rows remain. Favourites are added under the same limit
 * check the dungeon detail uses, then listed, removed and counted. Play and clear counts and best
 * times are written and read back per dungeon id.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using static TestWorld;

// The SQLite files in persistentDataPath: favourites, play/clear counts and best times.
public class DatabaseTests
{

    [Fact]
    public void FavouritesUpToTheLimitAreAddedListedAndRemoved()
    {
        TestWorld.Fresh("dbtest");
        connectFavDB fav = new connectFavDB();
        // Twelve tries against the favourite limit, which leaves ten rows here (asserted below),
        // so the last two tries add nothing.
        for (int i = 0; i < 12; i++)
        {
            // the rule of playWinCardDetail.clickFavDungeon
            if (fav.countFavorit(1) < GM.MyData.getFavoritMax()) fav.setFavorit(100 + i, "maker's", "dungeon " + i, 1);
        }
        // A row in list 0 must not count towards list 1's limit or count.
        fav.setFavorit(7, "builder", "", 0);

        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "favorit.db")));
        DataTable list = fav.getFavorit(1);
        Assert.Equal(10, list.Rows.Count);
        Assert.Equal("maker's", (string)list.Rows[0]["bname"]);
        fav.removeFavorit(103, 1);
        Assert.False(fav.isFavorit(103, 1));
        // Ten rows less the one removed leaves 9.
        Assert.Equal(9, fav.countFavorit(1));
        Assert.Equal(7, (int)fav.getFavorit(0).Rows[0]["id"]);
    }

    [Fact]
    public void PlayAndClearCountsAndBestTimeAreKeptPerDungeon()
    {
        TestWorld.Fresh("dbtest");
        connectDB db = new connectDB();
        Assert.Equal(-1, db.getClear(5));
        db.addPlay(5);
        db.addPlayClear(5);
        db.addPlay(6);

        // addPlayClear counts a play as well: one addPlay plus one addPlayClear gives 2 plays and
        // 1 clear.
        Assert.Equal(2, db.getPlay(5));
        Assert.Equal(1, db.getClear(5));
        Assert.True(db.isClear(5));
        Assert.False(db.isClear(6));
        // These count dungeons, not plays: ids 5 and 6 were played and only 5 was cleared.
        Assert.Equal(2, db.countPlay());
        Assert.Equal(1, db.countClear());

        connectRecordDB records = new connectRecordDB();
        Assert.Equal(-1, records.getFastest(5));
        records.setFastest(5, 1234);
        records.setFastest(5, 987);
        Assert.Equal(987, records.getFastest(5));
    }
}
