using System.Collections.Generic;
using Xunit;

// The shipped _Data tables (Resources/_Data), read the way main.loadInitData and dungeonController read them.
public class DataTablesTests
{
    static T Read<T>(string path)
    {
        return new MsgPack.ObjectPacker().Unpack<T>(new Crypt.AES().DecryptAES(new localData().load(path)));
    }

    [Fact]
    public void TablesUnpackAndEveryTilePartHasItsRow()
    {
        GM.LANGUAGE = "简体中文";
        Read<string[]>("_Data/message/" + GM.LANGUAGE_FILENAME);

        List<mapTable> table = Read<List<mapTable>>("_Data/partsTable/1");
        IOSHelper.FixMaptable(table);
        Assert.Equal(53, table[52].id);
        foreach (parts p in new mapparts().partsList)
        {
            if (p.mode == 0)
            {
                // dungeonController reads the row of a chip at index chip - 1.
                Assert.Equal(p.originalID, table[p.originalID - 1].id);
            }
        }

        List<monsterLibrary> monsters = Read<List<monsterLibrary>>("_Data/monster/Japanese");
        Assert.Equal(2, monsters[1].objectID);
    }
}
