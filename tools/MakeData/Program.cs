using System;
using System.Collections.Generic;
using System.IO;

// Writes Resources/_Data: the message tables, the parts table and the monster library, each
// packed by MsgPack.ObjectPacker and encrypted by Crypt.AES as main.loadInitData reads them.
// Run from the repository's root: dotnet run --project tools/MakeData
class Program
{
	// Every file name GM.LANGUAGE_FILENAME can give (main.Start's language switch).
	static readonly string[] languages = { "ChineseSimplified", "ChineseTraditional", "English", "Japanese", "Korean", "Russian", "French", "German", "Spanish" };
	// GM.message is read up to index 687 (GM.messageCode) and through ids kept in data; 1000 entries cover both.
	const int messageCount = 1000;
	// The parts table holds chips 1 to 52; IOSHelper.FixMaptable adds 53, the hole.
	const int chipCount = 52;

	static void Main()
	{
		string dir = Path.Combine("Resources", "_Data");
		var messageNames = new Dictionary<int, string>();
		foreach (GM.messageCode code in Enum.GetValues(typeof(GM.messageCode)))
		{
			messageNames[(int)code] = code.ToString();
		}
		string[] message = new string[messageCount];
		for (int i = 0; i < messageCount; i++)
		{
			message[i] = messageNames.ContainsKey(i) ? messageNames[i] : "#" + i;
		}
		foreach (string language in languages)
		{
			Write(Path.Combine(dir, "message", language), message);
		}

		var table = new List<mapTable>();
		for (int id = 1; id <= chipCount; id++)
		{
			// Walls (3, 4, 35), blocks (5) and pillars (7) stop walking; water (10), poison (23) and lava (26) are pits.
			bool pit = id == 10 || id == 23 || id == 26;
			bool walkable = !pit && id != 3 && id != 4 && id != 35 && id != 5 && id != 7;
			var row = new mapTable { id = id };
			row.insert(id, 10000, walkable, pit);
			table.Add(row);
		}
		Write(Path.Combine(dir, "partsTable", "1"), table);

		// Monster numbers are indexes: the parts' op 0 and 1 (mapparts), drawn by prefabs monsters/mon1 and mon2.
		var monsters = new List<monsterLibrary>();
		for (int i = 0; i < 2; i++)
		{
			monsters.Add(new monsterLibrary { id = i, objectID = i + 1, name = "#" + i, maxhp = 10 + 10 * i, minAttack = 1 + i, maxAttack = 3 + i, minDefence = 0, maxDefence = 1 + i,
				blood = 100, sortID = i, floorMin = 1, floorMax = 99, speed = 1, score = 10 + 10 * i, goldRand = 50, minGold = 1, maxGold = 5 + 5 * i,
				moveanime = 1, movetype = 1, moveMethod = 0, attackmethod = 0, searchDistance = 5, turnWhenAttaked = true,
				interval = 2f, moveSpeed = 1f, attackWaitBefore = 0.3f, attackWaitAfter = 0.5f, attackRange = 1 });
		}
		Write(Path.Combine(dir, "monster", "Japanese"), monsters);
	}

	static void Write(string path, object data)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllBytes(path + ".bytes", new Crypt.AES().EncryptAES(new MsgPack.ObjectPacker().Pack(data)));
		Console.WriteLine(path + ".bytes");
	}
}
