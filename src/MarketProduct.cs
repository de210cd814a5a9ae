/*
 * Describes one market item as returned by the server and turns it into a locally saved avatar.
 * GenerateLocalData first reuses a copy saved under GM.getPath() plus Productid. Otherwise it
 * creates and saves a card and avatar, then downloads the model file and thumbnail through
 * MarketRequest in parallel to fill them in. The avatar object is returned at once and completed
 * later, so callers should wait for DownloadOK before relying on its voxel data.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MarketProduct {
    public string Productid;
    public string ProductName;
    public int Sales;
    public int SalePrice;
    public string ImgAddress;
    public string FileAddress;
    public string Filename;
    public string ModelDetail;

    public string CategoryName;
    public DiyEquipCommunication Attribute;

    public bool isBadData = false;

    // 这是个在下载完成之前就要被创建出来的模型，切记初始化它
    // 说白了就是因为待下载的原始模型是readonly的；所以才这么复杂。
    public avatarDataLocal avatar;
    public avatarCard card;
    public Texture2D img;

    /// <summary>
    /// Replaced wholesale by MarketRequest each time the gamer's product list loads, keyed by
    /// Productid.
    /// </summary>
    public static Dictionary<string, MarketProduct> purchasedProduct = new Dictionary<string, MarketProduct>();

    [System.Obsolete("不应该一次性下载列表内所有资源")]

    public static List<avatarDataLocal> GenerateProductList(MarketProduct[] data) {
        List<avatarDataLocal> resultList = new List<avatarDataLocal>();
        foreach (MarketProduct market in data) {
            resultList.Add(market.GenerateLocalData((ok) => {
                Debug.Log("请初始化商品界面图标");
            }));
        }
        return resultList;
    }

    public avatarDataLocal GenerateLocalData(System.Action<bool> DownloadOK) {
        // Productid becomes a folder name, so anything that is not a single plain name is marked
        // bad and reported as failed. The returned avatar is whatever the field held before.
        if (!IsSingleFolderName(Productid)) {
            isBadData = true;
            DownloadOK(false);
            return avatar;
        }

        if (DuplicateChecking()) {
            DownloadOK(true);
            return avatar;
        }

        bool request_failed = false;

        bool another_request_complete = false;
        // Counts the two downloads. The first success only sets the flag and the second fires
        // DownloadOK(true), so success is reported once both the model and the thumbnail are
        // handled.
        System.Action SyncRequest = () => {
            if (another_request_complete) {
                DownloadOK(true);
            } else {
                another_request_complete = true;
            }
        };

        card = new avatarCard(ProductName, "", 0);
        card.productID = Productid;
        card.active = true;
        card.dateMake = 0;
        card.prefix = Productid;


        avatar = new avatarDataLocal(card);
        avatar.prefix = card.prefix;
        avatar.dateMake = card.dateMake;
        card.save(false);
        MarketRequest.Instance.GetModeFile(FileAddress, (productdata) => {

            // 如果模型文件无效将视为损坏
            if (productdata == null) {
                request_failed = true;
                isBadData = true;
                DownloadOK(false);
            } else {

                card.avatarType = productdata.avatar_type;
                card.playCount = Sales;

                avatar.data = productdata.data;

                avatar.normal_arm_data = productdata.normal_arm_data;
                avatar.shield_arm_data = productdata.shield_arm_data;
                avatar.left_arm_offseet = productdata.left_arm_offseet;
                avatar.right_arm_offseet = productdata.right_arm_offseet;
                // 下载之后再保存，如果放到下载之前，将会出现数据不全的情况
                avatar.save(false);
                card.save(false);
                SyncRequest();
            }
        });

        MarketRequest.Instance.GetImage(ImgAddress, (Texture2D img) => {
            // This skip only takes effect when the model reply has already failed. If the image
            // arrives first, it is still written and counted.
            if (request_failed) {
                return;
            }

            this.img = img;
            byte[] bytes = img.EncodeToPNG();
            System.IO.File.WriteAllBytes(GM.getPath() + card.getName() + "/" + "thumb.png", bytes);
            SyncRequest();
        });


        return avatar;
    }

    /// <summary>
    /// Example: "a/b", "a\b", ".." and null are rejected. "abc" passes as long as it has no
    /// characters invalid in a file name.
    /// </summary>
    static bool IsSingleFolderName(string name) {
        if (name == null) {
            return false;
        }
        if (name == "." || name == "..") {
            return false;
        }
        if (name.IndexOf('/') >= 0 || name.IndexOf('\\') >= 0) {
            return false;
        }
        return name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) < 0;
    }

    /// <summary>
    /// Counts as already downloaded only when avatarcard.bin, avatar.bin and thumb.png all exist.
    /// The .bin files are AES-decrypted and MsgPack-unpacked into avatar and card, replacing the
    /// current ones. Read, decrypt or unpack errors are not caught here.
    /// </summary>
    bool DuplicateChecking() {
        string save_path = GM.getPath();
        Crypt.AES aes = new Crypt.AES();


        MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker();
        byte[] buffer = null;
        string savefolder = save_path + Productid;
        if (System.IO.File.Exists(savefolder + "/avatarcard.bin") && System.IO.File.Exists(savefolder + "/avatar.bin") && System.IO.File.Exists(savefolder + "/" + "thumb.png")) {
            buffer = System.IO.File.ReadAllBytes(savefolder + "/avatarcard.bin");
            byte[] avatardata_byte = aes.DecryptAESLocal(buffer);
            buffer = System.IO.File.ReadAllBytes(savefolder + "/avatar.bin");
            avatardata_byte = aes.DecryptAESLocal(buffer);
            this.avatar = packer.Unpack<avatarDataLocal>(avatardata_byte);
            buffer = System.IO.File.ReadAllBytes(savefolder + "/avatarcard.bin");
            avatardata_byte = aes.DecryptAESLocal(buffer);
            this.card = packer.Unpack<avatarCard>(avatardata_byte);

            byte[] texbyte = System.IO.File.ReadAllBytes(savefolder + "/thumb.png");
            // LoadImage resizes the texture to the image's own size, so 256x256 is only a starting
            // size.
            this.img = new Texture2D(256, 256);
            this.img.LoadImage(texbyte);
            return true;
        }
        return false;

    }



}
