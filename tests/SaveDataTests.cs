/*
 * Checks that save data round-trips through PlayerPrefs, that a save whose stored bytes are
 * altered is dropped on load and replaced by defaults, and that a dungeon card and its map written
 * as files under GM.getPath() unpack again. Each case starts with TestWorld.Fresh, so PlayerPrefs,
 * the data folder and GM.MyData are new, and each load reads only what the same case saved.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using static TestWorld;

// Save data and local files: savedata in PlayerPrefs, dungeon card and map as .bin files under GM.getPath().
public class SaveDataTests
{

    [Fact]
    public void SaveThenLoadGivesBackGoldCountersAndBoxes()
    {
        TestWorld.Fresh("savetest");
        GM.MyData.gold = 4321;
        GM.MyData.counter[3] = 77;
        GM.MyData.myBox[5] = "abcde1700000000";
        GM.MyData.save(true);

        savedata loaded = savedata.load();

        Assert.Equal(4321, loaded.gold);
        Assert.Equal(77UL, loaded.counter[3]);
        Assert.Equal("abcde1700000000", loaded.myBox[5]);
    }

    [Fact]
    public void DamagedSaveIsDeletedAndAFreshOneComesBack()
    {
        TestWorld.Fresh("savetest");
        GM.MyData.gold = 5;
        GM.MyData.save(true);
        byte[] stored = Convert.FromBase64String(PlayerPrefs.GetString(savedata.getSaveDataKey()));
        // XOR with 0x55 always changes that byte, so the middle of the stored save differs from
        // what was written.
        stored[stored.Length / 2] ^= 0x55;
        PlayerPrefs.SetString(savedata.getSaveDataKey(), Convert.ToBase64String(stored));

        savedata loaded = savedata.load();

        // The gold of a new savedata is expected rather than the 5 saved, so the load fell back to
        // defaults.
        Assert.Equal(new savedata().gold, loaded.gold);
        Assert.False(PlayerPrefs.HasKey(savedata.getSaveDataKey()));
    }

    [Fact]
    public void DungeonCardAndMapSavedAsFilesLoadAgain()
    {
        TestWorld.Fresh("savetest");
        dungeonCard card = new dungeonCard("cave", "dark", 8);
        Assert.True(card.save());
        mapDataLocal map = new mapDataLocal(card);
        map.mapchip[9] = 12;
        localEvent door = new localEvent(1, 2, 3, 0, 0, 7, 0, 1, true, false, 0);
        localEvent target = new localEvent(2, 5, 5, 0, 0, 8, 0, 2, false, false, 0);
        door.linkTarget = target;
        map.eventData.Add(door);
        map.eventData.Add(target);
        Assert.True(map.saveMapData());
        Assert.Same(target, door.linkTarget);
        Assert.True(File.Exists(GM.getPath() + card.getName() + "/map.bin"));

        MsgPack.ObjectPacker op = new MsgPack.ObjectPacker();
        dungeonCard loadedCard = op.Unpack<dungeonCard>(card.load());
        mapDataLocal loadedMap = op.Unpack<mapDataLocal>(new mapDataLocal(loadedCard).load());

        Assert.Equal("cave", loadedCard.name);
        Assert.Equal(12, loadedMap.mapchip[9]);
        Assert.Equal(8, loadedMap.eventData[0].linkTarget.mapid);
        // The loaded link is its own copy carrying mapid 8, not the list's second event, so links
        // do not come back as shared references.
        Assert.NotSame(loadedMap.eventData[1], loadedMap.eventData[0].linkTarget);
    }
}
