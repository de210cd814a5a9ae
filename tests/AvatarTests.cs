/*
 * Tests for the avatar editor, its saved files, the avatar market's fetch and upload, purchase
 * syncing and the closet. Each test starts from a fresh world, through Fresh or StartTests.Scene,
 * and builds by hand only the objects and child paths the tested code looks up. Network work is
 * answered by a local Listener whose address replaces the request class's URLPrefix. FrameLoop
 * then steps frames until a callback or a state change is seen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestWorld;

// Editing an avatar (the voxel model, its undo, its files), the avatar market's purchases and equipping them.
public class AvatarTests
{
    /// <summary>
    /// Every test that calls this also gets a new Avatardata.Instance, so avatar state left by an
    /// earlier test in the shared world is not seen.
    /// </summary>
    static void Fresh()
    {
        TestWorld.Fresh("avatartest");
        Avatardata.Instance = new Avatardata();
    }

    /// <summary>
    /// The BoxCollider gives the part the Collider that Hit puts into its ray hits. The renderer is
    /// also stored in vRender, so the part holds a reference to it.
    /// </summary>
    static VoxelEditData Part(Transform parent, Vector3 position)
    {
        GameObject go = new GameObject("part");
        go.transform.SetParent(parent);
        go.transform.localPosition = position;
        go.AddComponent<BoxCollider>();
        VoxelEditData part = go.AddComponent<VoxelEditData>();
        part.vRender = go.AddComponent<VoxelRenderer>();
        return part;
    }


    // The editor's parts are wired before it wakes, as in the scene.
    static VoxelEditor Editor()
    {
        GameObject root = new GameObject("voxelEditor");
        root.SetActive(false);
        VoxelEditor editor = root.AddComponent<VoxelEditor>();
        editor.partBody = Part(root.transform, Vector3.zero);
        // The arms sit 20 units either side of the body; AlignParts(false) in the save test is
        // expected to put the left arm back at (20, 0, 0).
        editor.partRightArm = Part(root.transform, new Vector3(-20, 0, 0));
        editor.partLeftArm = Part(root.transform, new Vector3(20, 0, 0));
        // Switching the root on only now runs the editor's wake with all three parts already
        // assigned.
        root.SetActive(true);
        return editor;
    }

    // A ray hit on the given face of a cell of the part.
    static RaycastHit Hit(VoxelEditData part, Vector3 cell, Vector3 face)
    {
        // The point is the cell centre moved half a cell along the face, turned into world space.
        // For example, cell (0,0,0) with face back gives local (0,0,-0.5), and its normal points
        // away from the cell.
        return new RaycastHit { collider = part.GetComponent<Collider>(), point = part.transform.TransformPoint(cell + face * 0.5f), normal = face };
    }

    [Fact]
    public void CellsAreAddedRecolouredErasedAndUndoneAsOneStep()
    {
        Fresh();
        VoxelEditor editor = Editor();
        avatarDataLocal sword = editor.LoadDefaultSwordData();
        editor.SetData(sword);
        editor.Init();
        int before = sword.data.cell.Count;

        // One undo snapshot is taken before every edit below, so a single Undo has to reverse all
        // of them.
        editor.SaveUndo();
        // Brushing on the back face of the origin cell adds the neighbour (0,0,-1) in colour 3,
        // which is checked below.
        editor.BrushAtPos(Hit(editor.partBody, Vector3.zero, Vector3.back), 3);
        editor.SetColorAtPos(Hit(editor.partBody, Vector3.zero, Vector3.up), 2);
        // With mirroring on, adding at (2,3,0) must also add (-2,3,0).
        editor.SetMirrorState(true);
        editor.partBody.AddCell(new Vector3(2, 3, 0), 1);
        editor.partBody.AddCell(new Vector3(0, 9, 0), 1);

        Assert.Equal(3, sword.data.cell.Find(c => c.position == new Vector3(0, 0, -1)).color);
        Assert.Equal(2, sword.data.baseColor[0]);
        Assert.NotNull(sword.data.cell.Find(c => c.position == new Vector3(-2, 3, 0)));
        Assert.Equal(before + 3, sword.data.cell.Count);

        // Erasing the mirrored cell takes the count from before+3 to before+1, so its mirror twin
        // goes with it.
        editor.EraseAtPos(Hit(editor.partBody, new Vector3(-2, 3, 0), Vector3.right));
        Assert.Equal(before + 1, sword.data.cell.Count);

        avatarDataLocal undone = editor.Undo();
        Assert.Equal(before, undone.data.cell.Count);
        // The base colour set at 621 also returns to 0, and no undo step is left after that.
        Assert.Equal(0, undone.data.baseColor[0]);
        Assert.False(editor.CanUndo());
    }

    [Fact]
    public void NewBodyIsSavedAndLoadsBackWithItsArms()
    {
        Fresh();
        VoxelEditor editor = Editor();
        GameObject panel = new GameObject("editAvatar");
        panel.SetActive(false);
        editAvatarController controller = panel.AddComponent<editAvatarController>();
        controller.voxelEditor = editor;

        avatarDataLocal avatar = controller.newFile("knight", "", AvatarType.BODY);
        avatar.left_arm_offseet = new Vector3(6, -4, 1);
        avatar.right_arm_offseet = new Vector3(-4, -3, 0);
        avatar.normal_arm_data.cell.Add(new VCell { position = new Vector3(1, -3, 0), color = 2 });
        // card.save writes avatarcard.bin and saveData writes avatar.bin, both into the card's
        // folder under GM.getPath(), as the next asserts check.
        Assert.True(controller.card.save(true));
        Assert.True(avatar.saveData());

        string folder = GM.getPath() + controller.card.getName() + "/";
        Assert.True(File.Exists(folder + "avatarcard.bin") && File.Exists(folder + "avatar.bin"));
        avatarDataLocal loaded = avatarDataLocal.LoadDataByName(controller.card.getName());
        Assert.Equal(AvatarType.BODY, loaded.avatar_type);
        Assert.Equal(avatar.data.cell.Count, loaded.data.cell.Count);
        // The one arm cell added above must come back as the arm's downward frontier, which shows
        // the arm data round-tripped.
        Assert.Equal(new Vector3(1, -3, 0), loaded.normal_arm_data.FindFrontier(Vector3.down));
        Assert.Equal(new Vector3(6, -4, 1), avatarDataLocal.FixArmOffset(loaded.left_arm_offseet, false));
        // The left offset survives FixArmOffset unchanged, but the saved right offset (-4,-3,0)
        // comes back as SWORD_ARM_OFFSET.
        Assert.Equal(avatarDataLocal.SWORD_ARM_OFFSET, avatarDataLocal.FixArmOffset(loaded.right_arm_offseet, true));

        editor.SetData(loaded);
        editor.AlignParts(true);
        Assert.Equal(new Vector3(6, -4, 1), editor.partLeftArm.transform.localPosition);
        editor.AlignParts(false);
        Assert.Equal(new Vector3(20, 0, 0), editor.partLeftArm.transform.localPosition);
    }

    // An avatar that already has its thumbnail is edited (cleared) and quit: the editor asks whether to save it.
    [Fact]
    public void QuittingAnEditedAvatarAsksToSaveIt()
    {
        // loadMessage fills the messages, so GM.Message(154) has text to compare the dialog with.
        main m = StartTests.Scene();
        m.loadMessage();
        Avatardata.Instance = new Avatardata();
        Dialog(m);
        VoxelEditor editor = Editor();
        GameObject panel = new GameObject("editAvatar");
        panel.SetActive(false);
        // The undo button's Image is put at this path before the controller is added.
        Child(panel, "toppanel/toolList/GridGroup/undo").AddComponent<Image>();
        editAvatarController controller = panel.AddComponent<editAvatarController>();
        controller.voxelEditor = editor;
        controller.mainController = m;
        editor.SetData(controller.newFile("knight", "", AvatarType.BODY));
        // A thumb key makes this count as an avatar that already has its thumbnail.
        controller.card.thumbKey = "thumb";

        controller.ClickCleanAll();
        controller.quit();

        // Clearing the whole avatar counts as an edit, so quitting opens the main dialog with
        // message 154 instead of leaving.
        Assert.True(m.mainDialog.gameObject.activeSelf);
        Assert.Equal(GM.Message(154), m.mainDialog.comment.text);
    }

    // A listener on 127.0.0.1 that answers each request with the bytes kept for its path; its address goes to URLPrefix.
    static Listener Serve<T>(Dictionary<string, byte[]> files) where T : RequestBase<T>
    {
        // Answers come from the dictionary keyed by request path.
        Listener server = new Listener(r => files.TryGetValue(r.path, out byte[] b) ? b : null);
        // URLPrefix is static per request type, so every request T makes goes to this listener
        // until another test sets it.
        RequestBase<T>.URLPrefix = server.Prefix;
        // Adding the component creates the request object; the upload test then reaches it through
        // MarketRequest.Instance.
        new GameObject(typeof(T).Name).AddComponent<T>();
        return server;
    }

    // The market fetches a product's model and thumbnail into a folder named after it, where the avatar is then loaded from.
    [Fact]
    public void MarketProductIsFetchedIntoItsFolderWithTheBodysArmOffsets()
    {
        Fresh();
        avatarDataLocal body = new avatarDataLocal(new avatarCard("knight", "", AvatarType.BODY));
        body.left_arm_offseet = new Vector3(6, -4, 1);
        body.right_arm_offseet = new Vector3(-6, -2, 0);
        body.normal_arm_data.cell.Add(new VCell { position = new Vector3(0, -2, 0), color = 1 });
        using Listener server = Serve<MarketRequest>(new Dictionary<string, byte[]>
        {
            ["/m/knight.bin"] = new Crypt.AES().EncryptAESLocal(new MsgPack.ObjectPacker().Pack(body)),
            ["/m/knight.png"] = new Texture2D(8, 8).EncodeToPNG(),
        });
        // FileAddress and ImgAddress are the paths keyed in the listener's dictionary. The product
        // id, not its name, names the local folder.
        MarketProduct product = new MarketProduct { Productid = "P0000007", ProductName = "knight", FileAddress = "/m/knight.bin", ImgAddress = "/m/knight.png" };
        bool? ok = null;

        product.GenerateLocalData(r => ok = r);

        // The fetch runs over frames, so they are stepped until the callback has set ok, up to the
        // limit of 10.
        Assert.True(FrameLoop.RunUntil(() => ok != null, 10));
        Assert.True(ok);
        Assert.True(File.Exists(GM.getPath() + "P0000007/thumb.png"));
        Assert.Equal(AvatarType.BODY, makeAvatarListPanel.loadLocalFile("P0000007").avatarType);
        avatarDataLocal saved = avatarDataLocal.LoadDataByName("P0000007");
        Assert.Equal(new Vector3(0, -2, 0), saved.normal_arm_data.FindFrontier(Vector3.down));
        Assert.Equal(new Vector3(6, -4, 1), avatarDataLocal.FixArmOffset(saved.left_arm_offseet, false));
        // Unlike the right offset saved at 652, (-6,-2,0) comes back through FixArmOffset(…, true)
        // unchanged.
        Assert.Equal(new Vector3(-6, -2, 0), avatarDataLocal.FixArmOffset(saved.right_arm_offseet, true));
    }

    // A costume in a published slot is put on sale: its avatar.bin goes up, and the slot then shows the card on sale under the product id.
    [Fact]
    public void PublishedCostumeIsUploadedAndItsSlotShowsItOnSale()
    {
        Fresh();
        GM.MyData.userName = "tester";
        GM.NOSTEAM = true;
        // The upload goes out as this signed-in gamer with this name, and with NOSTEAM set.
        GM.tokenMSDK = "gamer-token";
        avatarCard card = new avatarCard("blade", "sharp", AvatarType.SWORD);
        Assert.True(card.save(true) && new avatarDataLocal(card).saveData());
        File.WriteAllBytes(GM.getPath() + card.getName() + "/thumb.png", new Texture2D(4, 4).EncodeToPNG());
        GM.MyData.avatarData.publishedAvatar[0] = card.getName(); // as makeAvatarWinDetail.movePublic leaves it
        using Listener server = Serve<MarketRequest>(new Dictionary<string, byte[]> { ["/Api/UploadProduct"] = System.Text.Encoding.UTF8.GetBytes("{\"State\":200,\"productid\":\"P0000042\"}") });
        GameObject screen = new GameObject("blackScreen");
        screen.AddComponent<Image>();
        Child(screen, "connect");
        GameObject gc = new GameObject("gameController");
        // The controller stays inactive, so it never starts; only its blackScreen reference is
        // used, with a connect child and a CanvasGroup.
        gc.SetActive(false);
        MarketRequest.Instance.GC = gc.AddComponent<gameController>();
        MarketRequest.Instance.GC.blackScreen = screen.AddComponent<blackScreen>();
        MarketRequest.Instance.GC.blackScreen.enabled = false;
        MarketRequest.Instance.GC.blackScreen.screen = screen.AddComponent<CanvasGroup>();
        new GameObject("cloud").AddComponent<CloudSave>();
        GameObject canvas = new GameObject("canvas"); // the screens are not started, only called
        canvas.SetActive(false);
        GameObject panel = Child(canvas, "makeAvatar");
        // The list panel redraws slot card0 through these children: its Image colour, name text
        // and thumbnail RawImage.
        GameObject slot = Child(panel, "filebox/GridGroup/card0");
        slot.AddComponent<Image>();
        Child(slot, "name").AddComponent<Text>();
        Child(slot, "white");
        Child(slot, "Imagebase");
        Child(slot, "image").AddComponent<RawImage>();
        Child(panel, "tablist/GridGroup/btn1/tx").AddComponent<Text>();
        Child(panel, "tablist/GridGroup/btn2/tx").AddComponent<Text>();
        makeAvatarListPanel list = panel.AddComponent<makeAvatarListPanel>();
        list.nowSelectedTab = 1;
        makeAvatarWinPublished win = Child(canvas, "winPublished").AddComponent<makeAvatarWinPublished>();
        win.mainController = Child(canvas, "main").AddComponent<main>();
        win.makeListPanelRef = list;
        win.TxtName = win.gameObject.AddComponent<InputField>();
        win.TxtIntro = Child(win.gameObject, "intro").AddComponent<InputField>();
        win.TxtPrice = Child(win.gameObject, "price").AddComponent<Text>();
        win.ImgThumb = Child(win.gameObject, "thumb").AddComponent<RawImage>();
        win.nodeActive = Child(win.gameObject, "onSale");
        win.nodeNonactive = Child(win.gameObject, "notOnSale");
        // card is private; setting it by reflection stands in for the window having been opened on
        // this card.
        typeof(makeAvatarWinPublished).GetField("card", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(win, card); // as showStart keeps it

        win.clickPost();

        // The published slot's entry is replaced by the product id once the upload has answered.
        Assert.True(FrameLoop.RunUntil(() => GM.MyData.avatarData.publishedAvatar[0] == "P0000042", 10));
        avatarCard onSale = makeAvatarListPanel.loadLocalFile("P0000042");
        Assert.True(onSale.active);
        // The card is saved as active under the product id, with price 0.
        Assert.Equal(0, onSale.price);
        Assert.Equal(GM.COL_YELLOW, slot.GetComponent<Image>().color);
        Assert.NotNull(slot.transform.Find("image").GetComponent<RawImage>().texture);
        Assert.True(win.nodeActive.activeSelf && !win.nodeNonactive.activeSelf);
    }

    [Fact]
    public void OwnedProductsAreKeptAndWhatIsNotBoughtIsTakenOff()
    {
        Fresh();
        GM.MyData.avatarData.AddPurchasedItem("P0000001");
        GM.MyData.avatarData.AddPurchasedItem("P0000002");
        Idledata.allMyEquip.Clear();
        foreach (string id in new[] { "P0000001", "P0000002", "1001" })
        {
            Idledata.allMyEquip.Add(new IdleEquipData { productID = id });
        }
        MarketProduct[] owned = { new MarketProduct { Productid = "P0000001" }, new MarketProduct { Productid = "P0000003" } };

        // The owned list replaces what counts as bought: P0000003 is added and P0000002, not
        // owned, is dropped.
        AvatarCloset.SyncPurchasedItem(owned);
        Idledata.ClearUnpurchasedEquip(owned);

        string[] purchased = GM.MyData.avatarData.purchasedAvatar;
        Assert.Contains("P0000001", purchased);
        Assert.Contains("P0000003", purchased);
        Assert.DoesNotContain("P0000002", purchased);
        // Only the P0000002 equip goes; P0000001 and 1001 stay, in their first order, although
        // 1001 is not in the owned list.
        Assert.Equal(new[] { "P0000001", "1001" }, Idledata.allMyEquip.Select(e => e.productID));
    }

    [Fact]
    public void BoughtCostumeIsWornFromTheCloset()
    {
        Fresh();
        avatarCard card = new avatarCard("blade", "", AvatarType.SWORD);
        card.productID = "P0000001";
        card.active = true;
        card.prefix = "P0000001";
        card.dateMake = 0;
        // The card is saved with active, product id and prefix set, as the closet lists a bought
        // costume.
        card.save(false);
        GM.MyData.avatarData.AddPurchasedItem("P0000001");
        // A shop sword index is worn before dressing, so the test can see it replaced.
        GM.MyData.sword = 3;

        GameObject item = new GameObject("purchasedAvatar");
        PurchasedAvatar prefab = item.AddComponent<PurchasedAvatar>();
        prefab.imageBase = item.AddComponent<Image>();
        prefab.imgAvatarThumb = Child(item, "thumb").AddComponent<RawImage>();
        prefab.Name = Child(item, "name").AddComponent<Text>();
        GameObject shelf = new GameObject("closet");
        shelf.SetActive(false);
        AvatarCloset closet = shelf.AddComponent<AvatarCloset>();
        closet.purchasedAvatar = prefab;
        closet.nodeCloset = new GameObject("list").transform;

        // Activating the shelf fills nodeCloset with one copy of the prefab for each bought card;
        // gray marks it as not worn.
        shelf.SetActive(true); // the equip panel opens
        PurchasedAvatar shown = closet.nodeCloset.GetChild(0).GetComponent<PurchasedAvatar>();
        Assert.Equal("blade", shown.Name.text);
        Assert.Equal(GM.COL_GRAY, shown.imageBase.color);

        shown.ClickDress();
        // One frame is stepped after the click before the worn sword id, the cleared shop sword
        // (-1) and the orange redrawn entry are checked.
        FrameLoop.Step();
        Assert.Equal("P0000001", GM.MyData.avatarData.EquiptingSword);
        Assert.Equal(-1, GM.MyData.sword);
        Assert.Equal(GM.COL_ORANGE, closet.nodeCloset.GetChild(0).GetComponent<PurchasedAvatar>().imageBase.color);
    }

    // equipPanel.clickEquipBody on a plain body while a bought costume body is worn: the costume comes off and the chosen
    // body is lit and named.
    [Fact]
    public void APlainBodyChosenOverACostumeIsShownWorn()
    {
        main m = StartTests.Scene();
        m.loadMessage();
        GameObject go = new GameObject("equipPanel");
        foreach (string grid in new[] { "eq1", "eq2" })
        {
            // Each of the two equip grids gets twelve slots with an "on" Image, and each section
            // title gets a Text.
            for (int i = 0; i < 12; i++) Child(go, "mask/group/" + grid + "/Grid/eq" + i + "/on").AddComponent<Image>();
        }
        foreach (string part in new[] { "eq1/Text", "eq2/Text", "eq3/Text" }) Child(go, "mask/group/" + part).AddComponent<Text>();
        Image body1 = Child(go, "mask/group/eq3/Grid/body1/on").AddComponent<Image>();
        Child(go, "mask/group/eq3/Grid/body0/on").AddComponent<Image>();
        equipPanel panel = go.AddComponent<equipPanel>();
        panel.mainController = m;
        panel.GC = m.GC;
        panel.avatarCloset = new GameObject("closet").AddComponent<AvatarCloset>();
        panel.avatarCloset.nodeCloset = new GameObject("list").transform;
        var bodies = new List<bodyData> { new GameObject("p0").AddComponent<bodyData>(), new GameObject("p1").AddComponent<bodyData>() };
        bodies[1].ID = 1;
        // shopBody is private and set by reflection; the second body has ID 1, the body chosen
        // below.
        Set(panel, "shopBody", bodies);
        // The player is given body 1 while the bought costume body P0000002 is still worn.
        GM.MyData.getBody(1);
        GM.MyData.avatarData.EquiptingBody = "P0000002";

        panel.clickEquipBody(1);

        Assert.Equal("", GM.MyData.avatarData.EquiptingBody);
        Assert.Equal(GM.CARDCOLOR[0], body1.color);
        // Message 346 followed by ": " begins the body section's title.
        Assert.StartsWith(GM.message[346] + ": ", go.transform.Find("mask/group/eq3/Text").GetComponent<Text>().text);
    }
}
