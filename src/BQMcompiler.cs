/*
 * Converts an edited dungeon map into the game's map format and saves it. compileAndSave unpacks
 * the locally stored map with MsgPack, creates the target map for the same card, then runs
 * copyMapChip followed by buildEventData. That order matters because copyMapChip zeroes the event
 * layers that buildEventData then fills. buildEventData turns each local event into an entry of
 * the target event table and writes the entry's 1-based number into the cell's event slot. It also
 * stores that number back in the local event's color, which its later passes for paired placements
 * and link groups use to find the entry again.
 */
using System.Collections.Generic;
using UnityEngine;

public class BQMcompiler
{
    /// <summary>
    /// Passed on to both map objects, so the source map and the target map load and save for the
    /// same dungeon.
    /// </summary>
    dungeonCard card;
    /// <summary>
    /// Editor-side map, replaced in compileAndSave by the contents unpacked from its own load()
    /// data; every build pass reads its mapchip and eventData.
    /// </summary>
    mapDataLocal map;
    /// <summary>
    /// Target map that receives tiles, rotations and the event table, and is saved at the end of
    /// compileAndSave.
    /// </summary>
    mapData BQmapData;

    List<eventTable> eventTableData;
    public BQMcompiler(dungeonCard card)
    {
        this.card = card;
    }

    /// <summary>
    /// Returns false only when the target map's save fails, because the build steps have no failure
    /// result of their own. Both map fields are replaced on each call, so a second call starts from
    /// freshly loaded data.
    /// </summary>
    public bool compileAndSave()
    {


        MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker();
        map = new mapDataLocal(card);
        // The mapDataLocal made from the card only supplies the stored bytes; the object used from
        // here on is the one deserialized from them.
        map =packer.Unpack<mapDataLocal>(map.load());
        BQmapData = new mapData(card);


        Debug.Log("COMPILE START ****");

        // Must run before buildEventData, since it resets events and rotateEv to 0 for every
        // copied cell and would erase events written earlier.
        copyMapChip();
        buildEventData();



        Debug.Log("COMPILE END ****");

        if (!BQmapData.save())
        {
            return false;
        }
        return true;
    }



    /// <summary>
    /// Replaces each linked event's linkTarget with the element of map.eventData that has the same
    /// mapid and id, so that afterwards the target refers to an element of the list itself. Events
    /// without the link flag or with a null target are left as they are. If several list entries
    /// match, the last one in list order wins.
    /// </summary>
    void relink()
    {
        //再リンク
        foreach (localEvent ev in map.eventData)
        {
            if (ev.link)
            {
                foreach (localEvent ev1 in map.eventData)
                {
                    if (ev.linkTarget != null)
                        if (ev.linkTarget.mapid == ev1.mapid && ev.linkTarget.id == ev1.id)
                        {
                            ev.linkTarget = ev1;
                        }
                }
            }
        }

    }



    /// <summary>
    /// Copies the tile id at each cell index and clears the rotation, event number and event
    /// rotation at that index. The loop runs over the length of the local mapchip, so the target
    /// arrays must be at least that long.
    /// </summary>
    public void copyMapChip()
    {
        Debug.Log(map.mapchip.Length + ", " + BQmapData.mapchip.Length);
        for (int i = 0; i < map.mapchip.Length; i++)
        {
            BQmapData.mapchip[i] = map.mapchip[i];
            BQmapData.rotate[i] = 0;
            BQmapData.events[i] = 0;
            BQmapData.rotateEv[i] = 0;
        }
    }

    /// <summary>
    /// Three stages share one event list. First, the switch creates one table entry per recognised
    /// event. Next, paired placements copy one event's entry number and rotation into another
    /// event's options. Last, link groups are numbered. The later stages find entries by color - 1,
    /// which works because the first stage overwrote color with the entry number.
    /// </summary>
    public void buildEventData()
    {

        // Parts catalogue used by cases 2 and 65 to fetch the op value for the event's id.
        mapparts EventBlockData = new mapparts();
        // Starts an empty table for this build; makeEvent numbers entries by their position in it.
        BQmapData.eventTableData = new List<eventTable>();


        ushort temp;
        int i = 0;
        // Link group numbers start at 1 and rise only when a link source actually has receivers.
        int linkDeviceCount = 1;
        int tempLinkCount;
        foreach (localEvent ev in map.eventData)
        {
            // 0 means no entry was created. IDs without a case, and case 11 with an id outside its
            // inner switch, leave it at 0, so the cell keeps the 0 set by copyMapChip.
            temp = 0;
            // Each case fills the option array its event type expects, with unused slots at 0. A
            // single empty message string is passed unless the event carries text. initposition
            // selects either a different event type or a different option value.
            switch(ev.originalID)
            {
                case 17:
                    // With initposition the event keeps type 17; otherwise it is emitted as type
                    // 30 with the same options.
                    if (ev.initposition)
                    {
                        temp = makeEvent(new eventAction(ev.originalID, new int[] { 0, 0, 0, ev.color, 0, 0, 0, 0 }, new string[] { "" }));
                    }
                    else
                    {
                        temp = makeEvent(new eventAction(30, new int[] { 0, 0, 0, ev.color, 0, 0, 0, 0 }, new string[] { "" }));
                    }
                    break;
                case 42:
                        temp = makeEvent(new eventAction(ev.originalID, new int[] { 10, ev.initposition?0:20, ev.color, 0, 0, 0, 0, 0 }, new string[] { "" }));
                    break;
                case 20:
                    temp = makeEvent(new eventAction(ev.originalID, new int[] { 10, 10, ev.initposition?0:1, ev.color, 0, 0, 0, 0 }, new string[] { "" }));
                    break;
                case 1:
                    temp = makeEvent(new eventAction(ev.originalID, new int[] { 0 }, new string[] { "" }));
                    break;
                case 49:
                    temp = makeEvent(new eventAction(ev.originalID, new int[] { ev.color }, new string[] { "" }));
                    break;
                case 35:
                    temp = makeEvent(new eventAction(ev.originalID, new int[] { 0, 0, 0, 0, 0, ev.color }, new string[] { "" }));
                    break;
                case 34:
                    // Ids 1002 and 1003 get fixed option layouts. Any other id stores color + 1 in
                    // slot 1, so color 2 gives 3.
                    if (ev.id == 1002)
                    {
                        temp = makeEvent(new eventAction(ev.originalID, new int[] { 0, 0, 0, 2, 1, ev.color, 0, 0 }, new string[] { "" }));
                    }else if (ev.id == 1003)
                    {
                        temp = makeEvent(new eventAction(ev.originalID, new int[] { 0, 0, 0, 0, 1, 4, 0, 0 }, new string[] { "" }));
                    }
                    else
                    {
                        temp = makeEvent(new eventAction(ev.originalID, new int[] { 0, ev.color + 1, 0, 2, 1, 0, 0, 0 }, new string[] { "" }));
                    }
                    break;
                case 9:
                    // Slot 3 takes the color, except for id 1075, which forces 1000. initposition
                    // chooses type 10 instead of 9.
                    int doorType = ev.color;
                    if (ev.id == 1075)
                    {
                        doorType = 1000;
                    }
                    if (!ev.initposition) {
                        temp = makeEvent(new eventAction(ev.originalID, new int[] { 0, 0, 0, doorType, 0, 0 }, new string[] { "" }));
                    }
                    else
                    {
                        temp = makeEvent(new eventAction(10, new int[] { 0, 0, 0, doorType, 0, 0 }, new string[] { "" }));
                    }
                    break;
                case 11:
                    // Only the four listed ids create an entry. 1047 and 1010 differ in slot 1,
                    // and both carry content in slot 2.
                    switch (ev.id)
                    {
                        case 1014:
                            temp = makeEvent(new eventAction(ev.originalID, new int[] { 0, 0, 0, 0, 0, 0 }, new string[] { "" }));

                            break;
                        case 1047:
                            temp = makeEvent(new eventAction(ev.originalID, new int[] { 0, 1, ev.content, 1, 0, 0 }, new string[] { "" }));

                            break;
                        case 1010:
                            temp = makeEvent(new eventAction(ev.originalID, new int[] { 0, 2, ev.content, 1, 0, 0 }, new string[] { "" }));

                            break;
                        case 1073:
                            temp = makeEvent(new eventAction(ev.originalID, new int[] { 0, 4, 0, 0, 0, 0 }, new string[] { "" }));

                            break;
                    }
                    break;
                case 38:
                    temp = makeEvent(new eventAction(ev.originalID, new int[] { 1 }, new string[] { "" }));
                    break;
                case 37:
                case 1170:
                    temp = makeEvent(new eventAction(ev.originalID, new int[] { 1 }, new string[] { "" }));
                    break;
                case 88:
                    temp = makeEvent(new eventAction(ev.originalID, new int[] { 1 }, new string[] { "" }));
                    break;
                case 39:
                    temp = makeEvent(new eventAction(ev.originalID, new int[] { 1 }, new string[] { "" }));
                    break;
                case 40:
                    temp = makeEvent(new eventAction(ev.originalID, new int[] { 1 }, new string[] { "" }));
                    break;

                case 52:
                    temp = makeEvent(new eventAction(ev.originalID, new int[] { ev.content, 0, 0, 0 }, new string[] { "" }));
                    break;
                case 118:
                    temp = makeEvent(new eventAction(ev.originalID, new int[] { 0, 0, 0, 0, 0, ev.initposition ? 1 : 0 }, new string[] { "" }));
                    break;
                case 41:
                    temp = makeEvent(new eventAction(ev.originalID, new int[] { 0, 0 }, new string[] { "" }));
                    break;
                case 135:
                    temp = makeEvent(new eventAction(ev.originalID, new int[] { 0, 0, 0, ev.targetx, ev.targety }, new string[] { "" }));
                    break;
                case 78:
                    // Target coordinates are stored shifted by one, so targetx 4 and targety 7
                    // become 5 and 8.
                    temp = makeEvent(new eventAction(ev.originalID, new int[] { ev.targetx + 1, ev.targety + 1, 0, 1, 0 }, new string[] { "" }));
                    break;
                case 13:
                    temp = makeEvent(new eventAction(ev.originalID, new int[] { 0, 0, 0, ev.color }, new string[] { "" }));
                    break;
                case 19:
                    temp = makeEvent(new eventAction(ev.originalID, new int[] { 10, ev.initposition?0:1, 0 }, new string[] { "" }));
                    break;
                case 12:
                    temp = makeEvent(new eventAction(ev.originalID, new int[] { 25, 0, 0, 0, 0, 0 }, new string[] { "" }));
                    break;
                case 138:
                    temp = makeEvent(new eventAction(ev.originalID, new int[] { }, new string[] { "" }));
                    break;
                case 26:
                    // Slot 3 grows with color as 10 + color * 10, so color 3 gives 40. Slot 4 is 0
                    // at the initial position and 25 otherwise.
                    temp = makeEvent(new eventAction(ev.originalID, new int[] { 0, 0, 0, 10 + (ev.color * 10), ev.initposition?0:25, ev.color, 0 }, new string[] { "" }));
                    break;
                case 131:
                    temp = makeEvent(new eventAction(ev.originalID, new int[8] { 0, 0, 0, 0, 0, 0, 0, 0 }, new string[] { "" }));
                    break;
                case 132:
                    temp = makeEvent(new eventAction(ev.originalID, new int[8] { 0, 0, 0, 0, 0, 0, 0, 0 }, new string[] { "" }));
                    break;
                case 133:
                    temp = makeEvent(new eventAction(ev.originalID, new int[8] { 0, 0, 0, 0, 0, 0, 0, 0 }, new string[] { "" }));
                    break;
                case 134:
                    temp = makeEvent(new eventAction(ev.originalID, new int[] { 0, 0, 0, 0, 0, ev.color, ev.initposition?0:1 }, new string[] { "" }));
                    break;
                case 51:
                    temp = makeEvent(new eventAction(ev.originalID, new int[] { 30, 40, 20, 0, 0, ev.initposition ? 1 : 0, 0 }, new string[] { "" }));
                    break;
                case 2:
                    // Slot 1 comes from the parts entry for this event's id.
                    temp = makeEvent(new eventAction(ev.originalID, new int[] { 0, EventBlockData.getPartsByID(ev.id).op, 0, ev.content, 1, 0, ev.initposition ? 1 : 0 }, new string[] { "" }));
                    break;
                case 65:
                    temp = makeEvent(new eventAction(ev.originalID, new int[] { EventBlockData.getPartsByID(ev.id).op, 0, 0 }, new string[] { "" }));
                    break;
                case 3:
                    // Cases 3, 44 and 28 pass the event's two message strings in place of the
                    // single empty one.
                    temp = makeEvent(new eventAction(ev.originalID, new int[] { 0, 0, 0, 0, 0, ev.color }, new string[] { ev.message, ev.messageE }));
                    break;
                case 44:
                    temp = makeEvent(new eventAction(ev.originalID, new int[] { 0, 0, ev.color, 0 }, new string[] { ev.message, ev.messageE }));
                    break;
                case 28:
                    temp = makeEvent(new eventAction(ev.originalID, new int[] { 0, 0, 0, 0, ev.initposition ? 1 : 0, 0, ev.color }, new string[] { ev.message, ev.message2 }));
                    break;
                case 141:
                    temp = makeEvent(new eventAction(ev.originalID, new int[] { 0, 0, 0, ev.color, ev.initposition ? 1 : 0, 0 }, new string[] { "" }));
                    break;
                case 142:
                    temp = makeEvent(new eventAction(ev.originalID, new int[] { 0, 0, 0, ev.color, ev.initposition ? 1 : 0, 0 }, new string[] { "" }));
                    break;
                case 143:
                    temp = makeEvent(new eventAction(ev.originalID, new int[] { 0, 0, 0, ev.color, ev.initposition ? 0 : 1, 0 }, new string[] { "" }));
                    break;
                case 144:
                    temp = makeEvent(new eventAction(ev.originalID, new int[] { 0, 0, 0, ev.color, ev.initposition ? 0 : 1, 0 }, new string[] { "" }));
                    break;
                case 145:
                    temp = makeEvent(new eventAction(ev.originalID, new int[] { 0, 0, 0, ev.color, 0, 0 }, new string[] { "" }));
                    break;
                case 146:
                    temp = makeEvent(new eventAction(ev.originalID, new int[] { ev.color }, new string[] { "" }));
                    break;
                case 147:
                    temp = makeEvent(new eventAction(ev.originalID, new int[] { 0, 0, 0, ev.initposition ? 1 : 0, 0, 0, 0 }, new string[] { "" }));
                    break;
                case 148:
                    temp = makeEvent(new eventAction(ev.originalID, new int[] { 0, 0, 0, 0, 0, 0 }, new string[] { "" }));
                    break;
                case 149:
                    temp = makeEvent(new eventAction(ev.originalID, new int[] { ev.initposition?1: 0, 0, 0 }, new string[] { "" }));
                    break;
            }

            if (temp != 0)
            {
                // Cells are indexed by mapid, so a later event with the same mapid overwrites the
                // earlier one's number and rotation, although both entries stay in the table.
                BQmapData.events[ev.mapid] = temp;
                BQmapData.rotateEv[ev.mapid] = (byte)ev.rotation;
                // color now holds the 1-based entry number; the passes below subtract 1 from it to
                // reach the entry.
                ev.color = temp;
            }

            i++;
        }

        //雷石設置
        foreach (localEvent ev in map.eventData)
        {
            // A dualput 1 event takes in the dualput 2 event at the same x and y. That event's
            // color, by now its own entry number if it created one, goes into slot 6 of the first
            // event's entry, and its rotation into slot 7. The cell is rewritten with the first
            // event's number and rotation.
            if (ev.dualput == 1)
            {
                foreach (localEvent ev1 in map.eventData)
                {
                    if (ev1.dualput == 2 && ev.x == ev1.x && ev.y == ev1.y) {
                        BQmapData.eventTableData[ev.color - 1].eventActions[0].option[6] = ev1.color;
                        BQmapData.eventTableData[ev.color - 1].eventActions[0].option[7] = ev1.rotation;
                        BQmapData.events[ev.mapid] = (ushort)ev.color;
                        BQmapData.rotateEv[ev.mapid] = (byte)ev.rotation;
                    }
                }
            }
        }

        //イカダ設置
        foreach (localEvent ev in map.eventData)
        {
            // A raftput 1 event records the raftput 2 event at the same x and y in slots 3 to 5:
            // its original type, its color and its rotation. If several partners share the
            // position, the last one in list order wins, here and in the pass above.
            if (ev.raftput == 1)
            {
                foreach (localEvent ev1 in map.eventData)
                {
                    if (ev1.raftput == 2 && ev.x == ev1.x && ev.y == ev1.y)
                    {
                        BQmapData.eventTableData[ev.color - 1].eventActions[0].option[3] = ev1.originalID;
                        BQmapData.eventTableData[ev.color - 1].eventActions[0].option[4] = ev1.color;
                        BQmapData.eventTableData[ev.color - 1].eventActions[0].option[5] = ev1.rotation;
                        BQmapData.events[ev.mapid] = (ushort)ev.color;
                        BQmapData.rotateEv[ev.mapid] = (byte)ev.rotation;
                    }
                }
            }
        }
        // Numbers link groups. Each linkhole event is a source, and every link event whose
        // linkTarget has the source's mapid and id is a receiver. Matching compares keys, not
        // references, so it does not depend on relink. For example, the first source with two
        // receivers writes 1 into both receivers' entries and into its own group slot, with the
        // count 2 beside it. A next source without receivers takes no number, so the one after it
        // gets 2.
        foreach (localEvent ev in map.eventData)
        {
            if (ev.linkhole)
            {
                tempLinkCount = 0;
                foreach (localEvent ev1 in map.eventData)
                {
                    if (ev1.linkTarget != null)
                        if (ev1.link && ev.mapid == ev1.linkTarget.mapid && ev.id == ev1.linkTarget.id)
                        {
                            //  reciver check
                            if (ev1.originalID == 147 || ev1.originalID == 9 || ev1.originalID == 17 || ev1.originalID == 11 || ev1.originalID == 28 || ev1.originalID == 141 || ev1.originalID == 142 || ev1.originalID == 143 || ev1.originalID == 144 || ev1.originalID == 145)
                            {
                                // Receiver types 147, 9, 17, 11, 28 and 141 to 145 keep the group
                                // number in slot 5. Types 26 and 51 use slot 6 below, and every
                                // other type uses slot 0.
                                BQmapData.eventTableData[ev1.color - 1].eventActions[0].option[5] = linkDeviceCount;
                            }
                            else if (ev1.originalID == 26 || ev1.originalID == 51)
                            {
                                BQmapData.eventTableData[ev1.color - 1].eventActions[0].option[6] = linkDeviceCount;
                            }
                            else
                            {
                                BQmapData.eventTableData[ev1.color - 1].eventActions[0].option[0] = linkDeviceCount;
                            }
                            tempLinkCount++;
                        }
                }
                if (tempLinkCount > 0)
                {
                    // A type 51 source stores the group number in slot 3 and the receiver count in
                    // slot 4; other sources use slots 0 and 2.
                    switch (ev.originalID)
                    {
                        case 51:
                            BQmapData.eventTableData[ev.color - 1].eventActions[0].option[3] = linkDeviceCount;
                            BQmapData.eventTableData[ev.color - 1].eventActions[0].option[4] = tempLinkCount;
                            break;
                        default:
                            BQmapData.eventTableData[ev.color - 1].eventActions[0].option[0] = linkDeviceCount;
                            BQmapData.eventTableData[ev.color - 1].eventActions[0].option[2] = tempLinkCount;
                            break;
                    }
                    linkDeviceCount++;
                }
            }
        }
    }

    /// <summary>
    /// Appends a table entry for the action, initializes it and returns the table's new count,
    /// which is the entry's 1-based number. The first entry returns 1, which leaves 0 free to mean
    /// an empty cell. The result is cast to ushort, so counts above 65535 wrap.
    /// </summary>
    ushort makeEvent(eventAction ev)
    {
        BQmapData.eventTableData.Add(new eventTable(BQmapData.eventTableData.Count - 1, ev));
        BQmapData.eventTableData[BQmapData.eventTableData.Count - 1].initialize();
        return (ushort)(BQmapData.eventTableData.Count);
    }


}
