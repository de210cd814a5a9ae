/*
 * Loads a TextAsset from Resources by name and returns its raw bytes.
 */
using UnityEngine;

public class localData {
    public byte[] load(string flname){
        byte[] data = (Resources.Load(flname) as TextAsset).bytes;
        return data;
    }
}
