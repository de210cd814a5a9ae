/*
 * Wraps the game's HTTP calls to its server as Unity coroutines that report back through
 * caller-supplied callbacks instead of return values. Requests are built by getGetRequest or
 * getPostRequest, which point at the host chosen by getServerURL, apply the shared timeout and add
 * identity headers through setHeader. Those headers read the user ID, name, gold and token held in
 * GM.MyData, so most endpoints first yield on setSyncUserId to fetch an ID and token when none is
 * stored yet. Replies are either short plain-text codes such as "0", "1" or "ng_word", or
 * AES-encrypted MessagePack bodies decoded with Crypt.AES and ObjectPacker. File transfers go
 * through downloadFile, whose last yielded bool signals success. Migration, restore and dungeon
 * fetches start several downloads or uploads at once and wait until a shared success counter
 * reaches its target or an error flag is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Networking;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using MsgPack;

public class apiController : MonoBehaviour
{
    /// <summary>
    /// Scene controller used to persist GM.MyData through saveMydata and to show server error text
    /// through its mainMessage dialog in apiError.
    /// </summary>
    public main mainController;

    /// <summary>
    /// Filled by setAppType, which setHeader runs before building each request's headers.
    /// </summary>
    public string appType = "";
    /// <summary>
    /// Base URL that getServerURL returns unless both GM.DEBUG and GM.LOCAL are set. Endpoint paths
    /// beginning with "/" are appended directly to it, so it has no trailing slash.
    /// </summary>
    private static string serverUrlProd = "http://203.0.113.10:31111"; // Host For Production Environment
    /// <summary>
    /// Base URL that getServerURL returns only when both GM.DEBUG and GM.LOCAL are true.
    /// </summary>
    private static string serverUrlLocal = "http://127.0.0.1:31111"; // Host For Development Environment
    /// <summary>
    /// Timeout in seconds. It is assigned to every request built by getGetRequest, getPostRequest
    /// and downloadFile, and to the official publish request.
    /// </summary>
    public static int request_timeout = 25;

    /// <summary>
    /// Holds the last server error text shown by apiError. A reply with identical text opens no
    /// second dialog until the open one is closed, which resets this field to empty.
    /// </summary>
    private string _preConfig = "";

    /// <summary>
    /// Resets appType to "sp" and then switches it to the Chinese test type while GM.CHINESEREVIEW
    /// is set. Because setHeader calls it, the flag is re-read for each request.
    /// </summary>
    public void setAppType()
    {
        appType = "sp";
        //中国版
        if (GM.CHINESEREVIEW)
        {
            appType = "chineseTestSp";
        }
    }

    /// <summary>
    /// A non-empty GM.MyData.userId counts as registered. Endpoints that need an account check this
    /// and either skip the request or report through their callbacks when it is empty.
    /// </summary>
    public bool haveUserId()
    {
        if (!string.IsNullOrEmpty(GM.MyData.userId))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Fire-and-forget registration. The caller gets no signal of when or whether the ID arrives.
    /// Use setSyncUserId to wait for it.
    /// </summary>
    public void setUserId()
    {
        Debug.Log("<color=blue>temporaryCachePath:</color> " + Application.temporaryCachePath);
        if (this.haveUserId()) return;
        IEnumerator action = this.getUserIdAndToken();
        StartCoroutine(action);
    }

    /// <summary>
    /// Awaitable form of setUserId. It returns at once when an ID exists. If the fetch fails the ID
    /// stays empty, so callers test haveUserId again after yielding on this.
    /// </summary>
    public IEnumerator setSyncUserId()
    {
        if (this.haveUserId()) yield break;

        IEnumerator action = this.getUserIdAndToken();
        yield return StartCoroutine(action);
    }

    /// <summary>
    /// Asks the server for a new ID and token. On success it stores both in GM.MyData and saves
    /// them. On a network or HTTP error it only reports through apiError, leaving GM.MyData
    /// unchanged.
    /// </summary>
    public IEnumerator getUserIdAndToken()
    {
        UnityWebRequest request = this.getGetRequest("/Api/User/getUserIdAndToken");
        yield return request.SendWebRequest();

        // isNetworkError covers connection failures and timeouts. isHttpError covers non-2xx
        // status codes. The same pair of checks guards every request in this class.
        if (request.isNetworkError || request.isHttpError)
        {
            this.apiError(request);

            yield break;
        }

        ObjectPacker serializer = new ObjectPacker();
        Crypt.AES aes = new Crypt.AES();
        byte[] bt = request.downloadHandler.data;
        // The body is decrypted and then unpacked as a string array: index 0 is the API token and
        // index 1 is the user ID.
        string[] decData = serializer.Unpack<string[]>(aes.DecryptAES(bt));
        GM.MyData.apiToken = decData[0];
        GM.MyData.userId = decData[1];

        // Persisting right away keeps the ID across restarts, so haveUserId stays true and no
        // further registration request is sent.
        this.mainController.saveMydata();
    }

    public delegate void successCallback();

    public delegate void errorCallback();

    /// <summary>
    /// Reads the user's deposited gold into GM.MyData.depositGold. With no user ID it calls
    /// sendSuccess without contacting the server, leaving the stored value as it was.
    /// </summary>
    public IEnumerator getDepositGold(successCallback sendSuccess, errorCallback sendError)
    {
        if (!this.haveUserId())
        {
            sendSuccess();
            yield break;
        }

        UnityWebRequest request = this.getGetRequest("/Api/User/getDepositGold");
        yield return request.SendWebRequest();

        if (request.isNetworkError || request.isHttpError)
        {
            this.apiError(request);
            sendError();

            yield break;
        }

        // The body is a plain decimal integer, not encrypted. For example, a reply of "250" sets
        // depositGold to 250.
        int depositGold = System.Convert.ToInt32(request.downloadHandler.text);
        GM.MyData.depositGold = depositGold;

        sendSuccess();
    }

    /// <summary>
    /// Refreshes depositGold in the background with empty callbacks, so the caller learns neither
    /// success nor failure.
    /// </summary>
    public void setDepositGold()
    {
        if (!this.haveUserId())
        {
            return;
        }

        System.Collections.IEnumerator action = this.getDepositGold(
            () => { },
            () => { }
        );

        StartCoroutine(action);
    }

    public delegate void successGetDepositList(deposit depositList);

    /// <summary>
    /// Fetches the deposit list as an encrypted deposit object. Unlike getDepositGold, a missing
    /// user ID is reported through sendError.
    /// </summary>
    public IEnumerator getDepositList(successGetDepositList sendSuccess, errorCallback sendError)
    {
        if (!this.haveUserId())
        {
            sendError();
            yield break;
        }

        UnityWebRequest request = this.getGetRequest("/Api/User/getDepositList");
        yield return request.SendWebRequest();

        if (request.isNetworkError || request.isHttpError)
        {
            this.apiError(request);
            sendError();

            yield break;
        }

        // A decryption or unpacking failure is treated like a server error: it is logged, shown
        // through apiError and passed to sendError.
        try
        {
            ObjectPacker serializer = new ObjectPacker();
            Crypt.AES aes = new Crypt.AES();
            byte[] bt = request.downloadHandler.data;
            deposit depositList = serializer.Unpack<deposit>(aes.DecryptAES(bt));

            sendSuccess(depositList);
        }
        catch
        {
            this.apiError(request);
            sendError();
        }
    }

    /// <summary>
    /// Withdraws in two requests. The first sends last_id and receives a one-time key. The second
    /// sends that key to complete the withdrawal. With no user ID it calls sendSuccess without any
    /// request.
    /// </summary>
    public IEnumerator withdrawAll(long last_id, successCallback sendSuccess, errorCallback sendError)
    {
        if (!this.haveUserId())
        {
            sendSuccess();
            yield break;
        }

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("last_id", last_id.ToString()));

        UnityWebRequest request = this.getPostRequest("/Api/User/withdrawAllKey", formData);
        yield return request.SendWebRequest();
        if (request.isNetworkError || request.isHttpError)
        {
            this.apiError(request);
            sendError();

            yield break;
        }

        // A valid key is exactly 10 characters. Any other reply, such as an error message, stops
        // the flow before the second request and is logged and reported.
        if (request.downloadHandler.text.Length != 10)
        {
            Debug.Log("<color=red>withdraw1</color>: " + (request.downloadHandler.text ?? ""));
            this.apiError(request);
            sendError();
            yield break;
        }

        List<IMultipartFormSection> formData2 = new List<IMultipartFormSection>();
        formData2.Add(new MultipartFormDataSection("key", request.downloadHandler.text));
        // The second POST carries only the key from the first reply. last_id is not sent again.
        UnityWebRequest request2 = this.getPostRequest("/Api/User/withdrawAll", formData2);
        yield return request2.SendWebRequest();

        if (request2.isNetworkError || request2.isHttpError)
        {
            this.apiError(request2);
            sendError();

            yield break;
        }

        sendSuccess();
    }


    public delegate void publishCallback(long id, long datePublished);

    /// <summary>
    /// Uploads a locally saved map folder as a new public dungeon. On success it passes the
    /// server's new dungeon ID and publish timestamp to sendSucseed. A name rejected for banned
    /// words goes to sendNgWordError instead.
    /// </summary>
    public IEnumerator publishMap(string uploadName, publishCallback sendSucseed, errorCallback sendError, errorCallback sendNgWordError)
    {
        yield return StartCoroutine(setSyncUserId());

        if (!this.haveUserId())
        {
            sendError();
            yield break;
        }

        // uploadName is concatenated directly onto GM.getPath(), so the folder name must not begin
        // with a separator.
        string mapLocalPath = GM.getPath() + uploadName;

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        // All four files are read in full before the request. ReadAllBytes throws if any of them
        // is absent, so the folder must hold card.bin, map.bin, mapData.bin and thumb.png.
        formData.Add(new MultipartFormFileSection("card.bin", File.ReadAllBytes(mapLocalPath + "/card.bin")));
        formData.Add(new MultipartFormFileSection("map.bin", File.ReadAllBytes(mapLocalPath + "/map.bin")));
        formData.Add(new MultipartFormFileSection("mapData.bin", File.ReadAllBytes(mapLocalPath + "/mapData.bin")));
        formData.Add(new MultipartFormFileSection("thumb.png", File.ReadAllBytes(mapLocalPath + "/thumb.png")));

        UnityWebRequest request = this.getPostRequest("/Api/Dungeon/publish", formData);
        yield return request.SendWebRequest();

        if (request.isNetworkError || request.isHttpError)
        {
            this.apiError(request);
            sendError();

            yield break;
        }
        else
        {
            // "ng_word" is a plain-text reply. It is checked before decryption because it is not
            // an encrypted payload.
            if (request.downloadHandler.text == "ng_word")
            {
                sendNgWordError();
                yield break;
            }

            try
            {
                ObjectPacker serializer = new ObjectPacker();
                Crypt.AES aes = new Crypt.AES();
                byte[] bt = request.downloadHandler.data;
                string[] decData = serializer.Unpack<string[]>(aes.DecryptAES(bt));
                Debug.Log(decData[0]);
                Debug.Log(decData[1]);

                // Both array entries are numeric strings converted to long. A non-numeric value
                // throws and lands in the catch below as an error.
                sendSucseed(System.Convert.ToInt64(decData[0]), System.Convert.ToInt64(decData[1]));
            }
            catch
            {
                this.apiError(request);
                sendError();

                yield break;
            }
        }
    }

    /// <summary>
    /// Changes the name and comment of a published dungeon. The server replies "error", "ng_word"
    /// or another text, which counts as success.
    /// </summary>
    public IEnumerator modifyMap(long dungeon_id, string dungeon_name, string dungeon_comment, successCallback sendSucseed, errorCallback sendError, errorCallback sendNgWordError)
    {
        yield return StartCoroutine(setSyncUserId());

        if (!this.haveUserId())
        {
            sendError();
            yield break;
        }

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("dungeon_id", dungeon_id.ToString()));
        // The name is sent as given. Only the comment gets a fallback for being empty.
        formData.Add(new MultipartFormDataSection("name", dungeon_name));

        // コメントが無い場合は " " とする
        if ((dungeon_comment == "" || dungeon_comment == null))
        {
            dungeon_comment = " ";
        }

        formData.Add(new MultipartFormDataSection("comment", dungeon_comment));

        UnityWebRequest request = this.getPostRequest("/Api/Dungeon/modify", formData);
        yield return request.SendWebRequest();

        if (request.isNetworkError || request.isHttpError)
        {
            this.apiError(request);
            sendError();

            yield break;
        }

        // "error" is tested before "ng_word". Any other body, including an empty one, reaches
        // sendSucseed.
        if (request.downloadHandler.text == "error")
        {
            sendError();

            yield break;
        }

        if (request.downloadHandler.text == "ng_word")
        {
            sendNgWordError();
            yield break;
        }

        sendSucseed();
    }

    /// <summary>
    /// Withdraws a published dungeon by ID. Only transport and HTTP failures are reported; the body
    /// is not inspected.
    /// </summary>
    public IEnumerator terminateMap(long dungeon_id, successCallback sendSucseed, errorCallback sendError)
    {
        yield return StartCoroutine(setSyncUserId());

        if (!this.haveUserId())
        {
            sendError();
            yield break;
        }

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("dungeon_id", dungeon_id.ToString()));

        UnityWebRequest request = this.getPostRequest("/Api/Dungeon/terminate", formData);
        yield return request.SendWebRequest();

        if (request.isNetworkError || request.isHttpError)
        {
            this.apiError(request);
            sendError();

            yield break;
        }

        sendSucseed();
    }

    public delegate void cardCallback(dungeonCard c);

    /// <summary>
    /// Loads a dungeon's card record. There is no haveUserId check, so the request is still sent,
    /// with an empty user-ID header, if registration failed.
    /// </summary>
    public IEnumerator loadCard(long dungeon_id, cardCallback sendSucseed, errorCallback sendError)
    {
        yield return StartCoroutine(setSyncUserId());

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("dungeon_id", dungeon_id.ToString()));

        UnityWebRequest request = this.getPostRequest("/Api/Dungeon/load", formData);
        yield return request.SendWebRequest();
        if (request.isNetworkError || request.isHttpError)
        {
            this.apiError(request);
            sendError();

            yield break;
        }

        try
        {
            ObjectPacker serializer = new ObjectPacker();
            Crypt.AES aes = new Crypt.AES();
            byte[] bt = request.downloadHandler.data;
            dungeonCard card = serializer.Unpack<dungeonCard>(aes.DecryptAES(bt));

            sendSucseed(card);
        }
        catch
        {
            sendError();
        }
    }

    /// <summary>
    /// Reports the outcome of a play session. It sends nothing when no user ID exists and gives no
    /// callback either way.
    /// </summary>
    public IEnumerator sendPlayResult(long dungeon_id, int result_type, float play_time)
    {
        yield return StartCoroutine(setSyncUserId());

        if (!this.haveUserId())
        {
            yield break;
        }

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("dungeon_id", dungeon_id.ToString()));
        formData.Add(new MultipartFormDataSection("result_type", result_type.ToString()));
        // "F4" rounds to four decimals; for example, 12.3456789 seconds is sent as "12.3457".
        formData.Add(new MultipartFormDataSection("play_time", play_time.ToString("F4")));

        UnityWebRequest request = this.getPostRequest("/Api/Play/result", formData);
        yield return request.SendWebRequest();

        if (request.isNetworkError || request.isHttpError)
        {
            this.apiError(request);

            yield break;
        }
    }

    public delegate void cardListCallback(searchList cards);

    /// <summary>
    /// Fetches one page of dungeon search results. get_type and target pick the query and page_no
    /// the page. A "0" reply means no matches and goes to notFound, not sendError.
    /// </summary>
    public IEnumerator getDungeonList(string get_type, string target, int page_no, cardListCallback sendSucseed, errorCallback sendError, errorCallback notFound)
    {
        yield return StartCoroutine(setSyncUserId());

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("get_type", get_type));
        // world_flg is fixed at "1" for every list request made here.
        formData.Add(new MultipartFormDataSection("world_flg", "1"));
        // An empty or null target is replaced with a single space, matching the comment handling
        // in modifyMap.
        if (target == "" || target == null)
        {
            target = " ";
        }

        formData.Add(new MultipartFormDataSection("target", target));
        formData.Add(new MultipartFormDataSection("page_no", page_no.ToString()));
        // add_sp_flg mirrors GM.spData as "1" or "0".
        formData.Add(new MultipartFormDataSection("add_sp_flg", GM.spData ? "1" : "0"));

        UnityWebRequest request = this.getPostRequest("/Api/Dungeon/getList3", formData);
        yield return request.SendWebRequest();

        if (request.isNetworkError || request.isHttpError)
        {
            this.apiError(request);
            sendError();

            yield break;
        }

        // The server answers "0" in plain text when the search is empty. Only other replies are
        // decrypted as a searchList.
        if (request.downloadHandler.text == "0")
        {
            notFound();

            yield break;
        }

        try
        {
            ObjectPacker serializer = new ObjectPacker();
            Crypt.AES aes = new Crypt.AES();
            byte[] bt = request.downloadHandler.data;
            searchList cards = serializer.Unpack<searchList>(aes.DecryptAES(bt));

            sendSucseed(cards);
        }
        catch
        {
            Debug.Log("Unpack Error.");
            this.apiError(request);
            sendError();
        }
    }

    public delegate void thumbnailCallback(string d_name, GameObject temp);

    /// <summary>
    /// Supplies a thumbnail file path for a dungeon, together with the caller's temp object. A copy
    /// stored with downloaded dungeon data is used first. Otherwise the image is fetched into a
    /// thumbnail cache folder.
    /// </summary>
    public IEnumerator getThumbnail(long dungeon_id, GameObject temp, thumbnailCallback sendSucseed)
    {
        // Thumbnails saved by getDungeon live at <cash path>/<id>/thumb.png. When one exists, no
        // request is made.
        string exist_thumbnail_path = GM.getCashPath() + dungeon_id.ToString() + "/" + "thumb.png";
        if (File.Exists(exist_thumbnail_path))
        {
            sendSucseed(exist_thumbnail_path, temp); //ローカルデータからの提供
            yield break;
        }

        // Server location from getMapParentPath, e.g. id 7500 gives
        // "/up/bin/map/00000006000/7500/thumb.png".
        string thumbnailPath = this.getMapParentPath(dungeon_id) + "thumb.png";

        string cache_path = Application.temporaryCachePath + "/thumbnail/";
        if (!Directory.Exists(cache_path))
        {
            Directory.CreateDirectory(cache_path);
        }

        // Cache file name is just the dungeon ID, e.g. "7500.png". downloadFile returns true
        // without downloading when it exists, so a thumbnail is fetched once per cache lifetime.
        cache_path = cache_path + dungeon_id.ToString() + ".png";

        IEnumerator tempDownloadAction = this.downloadFile(thumbnailPath, cache_path);
        yield return StartCoroutine(tempDownloadAction);
        // downloadFile yields its bool result last, so Current holds it once the inner coroutine
        // has finished.
        if ((bool) tempDownloadAction.Current)
        {
            sendSucseed(cache_path, temp);
        }
        else
        {
            // Failure is signalled by a null path, not a separate error callback. The callback
            // must handle null.
            sendSucseed(null, temp); //sendERROR
        }
    }

    /// <summary>
    /// Downloads into the default dungeon cache folder &lt;cash path&gt;/&lt;id&gt;/.
    /// </summary>
    public IEnumerator getDungeon(long dungeon_id, bool editable, successCallback sendSucseed, errorCallback sendError)
    {
        string save_path = GM.getCashPath() + dungeon_id.ToString() + "/";

        yield return getDungeon(dungeon_id, editable, save_path, sendSucseed, sendError);
    }

    /// <summary>
    /// Downloads a dungeon's files into a scratch folder and then moves them into save_path.
    /// card.bin is always fetched again. mapData.bin and thumb.png, plus map.bin when editable, are
    /// fetched only if any of them is missing locally. If a download fails while the local copy is
    /// complete, the local copy is used.
    /// </summary>
    public IEnumerator getDungeon(long dungeon_id, bool editable, string save_path, successCallback sendSucseed, errorCallback sendError)
    {
        string source_url = this.getMapParentPath(dungeon_id);

        string cache_path = Application.temporaryCachePath + "/dungeon/";
        if (!Directory.Exists(cache_path))
        {
            Directory.CreateDirectory(cache_path);
        }
        // Each call uses a per-dungeon scratch folder under temporaryCachePath/dungeon/.
        cache_path = cache_path + dungeon_id.ToString() + "/";

        // The scratch folder is emptied first because downloadFile skips any path that already
        // exists. Leftover files would otherwise be treated as fresh downloads. Errors are
        // ignored, and the folder is removed only when it is already empty, since the delete is
        // non-recursive.
        if (Directory.Exists(cache_path))
        {
            try
            {
                foreach (string fileName in Directory.GetFiles(cache_path, "*.*"))
                {
                    File.Delete(fileName);
                }
                Directory.Delete(cache_path, false);
            }
            catch
            {

            }
        }
        // Yielding a frame before and after recreating the folder gives the file system a frame to
        // settle between the delete and the create.
        yield return null;
        Directory.CreateDirectory(cache_path);
        yield return null;

        bool have_card = true;
        bool have_content = true;

        // finish_count is the number of downloads that must succeed. It starts at 1 for card.bin
        // and grows as more files are queued.
        int finish_count = 1;
        int success_count = 0;
        bool error_flg = false;

        System.Action success_action = (() =>
        {
            success_count++;
        });
        System.Action error_action = (() => { error_flg = true; });

        // have_card records only whether a local card existed. card.bin is downloaded regardless
        // so the card data is refreshed.
        if (!File.Exists(save_path + "card.bin"))
        {
            have_card = false;
        }
        StartCoroutine(this.downloadFile(source_url + "card.bin", cache_path + "card.bin", success_action, error_action));

        // Content counts as present only when mapData.bin and thumb.png exist, plus map.bin for an
        // editable load. One missing file triggers a download of the whole set.
        if (!File.Exists(save_path + "mapData.bin") || !File.Exists(save_path + "thumb.png") || (editable && !File.Exists(save_path + "map.bin")))
        {
            have_content = false;
            // Example: an editable load with no local content gives 1 + 2 + 1 = 4 downloads to
            // wait for; a read-only one gives 3.
            finish_count += 2;

            StartCoroutine(this.downloadFile(source_url + "mapData.bin", cache_path + "mapData.bin", success_action, error_action));
            StartCoroutine(this.downloadFile(source_url + "thumb.png", cache_path + "thumb.png", success_action, error_action));

            if (editable)
            {
                finish_count += 1;
                StartCoroutine(this.downloadFile(source_url + "map.bin", cache_path + "map.bin", success_action, error_action));
            }
        }
        yield return null;

        // Waits for every queued download to succeed or for any one to fail. Other downloads may
        // still be running when the error branch is taken.
        yield return new WaitUntil(() => success_count == finish_count || error_flg);
        if (error_flg)
        {
            // Offline fallback: if both the card and the full content were already on disk, a
            // failed refresh still reports success.
            if (have_card && have_content)
            {
                sendSucseed(); //ローカルデータからの提供
                yield break;
            }
            sendError();
            yield break;
        }

        // Files are moved into save_path only after all downloads succeeded, so a partial download
        // never replaces existing local files.
        if (!Directory.Exists(save_path))
        {
            Directory.CreateDirectory(save_path);
        }

        // Card
        if (File.Exists(save_path + "card.bin"))
        {
            File.Delete(save_path + "card.bin");
        }
        // Each target file is deleted first because File.Move throws when the destination exists.
        File.Move(cache_path + "card.bin", save_path + "card.bin");

        // When have_content was true, the content files were not downloaded, so only card.bin was
        // moved.
        if (!have_content)
        {
            if (File.Exists(save_path + "mapData.bin"))
            {
                File.Delete(save_path + "mapData.bin");
            }
            File.Move(cache_path + "mapData.bin", save_path + "mapData.bin");

            if (File.Exists(save_path + "thumb.png"))
            {
                File.Delete(save_path + "thumb.png");
            }
            File.Move(cache_path + "thumb.png", save_path + "thumb.png");

            if (editable)
            {
                if (File.Exists(save_path + "map.bin"))
                {
                    File.Delete(save_path + "map.bin");
                }
                File.Move(cache_path + "map.bin", save_path + "map.bin");
            }
        }

        sendSucseed();
    }

    /// <summary>
    /// Sends a report about a dungeon. Nothing is sent without a user ID, and no result is passed
    /// back.
    /// </summary>
    public IEnumerator sendReport(long dungeon_id)
    {
        yield return StartCoroutine(setSyncUserId());

        if (!this.haveUserId())
        {
            yield break;
        }

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("dungeon_id", dungeon_id.ToString()));

        UnityWebRequest request = this.getPostRequest("/Api/Dungeon/sendReport", formData);
        yield return request.SendWebRequest();

        if (request.isNetworkError || request.isHttpError)
        {
            this.apiError(request);

            yield break;
        }
    }

    /// <summary>
    /// Submits a star rating. sendSucseed runs only after a successful request; failures and a
    /// missing user ID give no callback.
    /// </summary>
    public IEnumerator setStar(long dungeon_id, int star, successCallback sendSucseed)
    {
        yield return StartCoroutine(setSyncUserId());

        if (!this.haveUserId())
        {
            yield break;
        }

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("dungeon_id", dungeon_id.ToString()));
        formData.Add(new MultipartFormDataSection("star", star.ToString()));

        UnityWebRequest request = this.getPostRequest("/Api/Play/star", formData);
        yield return request.SendWebRequest();

        if (request.isNetworkError || request.isHttpError)
        {
            this.apiError(request);

            yield break;
        }

        sendSucseed();
    }

    public delegate void successGetStarCallback(int star);

    /// <summary>
    /// Reads the rating this user gave a dungeon. Every failure path reports 0, so callers cannot
    /// tell "not rated" from an error.
    /// </summary>
    public IEnumerator getSettingStar(long dungeon_id, successGetStarCallback sendSucseed)
    {
        yield return StartCoroutine(setSyncUserId());

        if (!this.haveUserId())
        {
            sendSucseed(0); //sendERROR
            yield break;
        }

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("dungeon_id", dungeon_id.ToString()));

        UnityWebRequest request = this.getPostRequest("/Api/Play/getSettingStar", formData);
        yield return request.SendWebRequest();

        if (request.isNetworkError || request.isHttpError)
        {
            this.apiError(request);
            sendSucseed(0); //sendERROR
            yield break;
        }

        // The body is parsed as a plain integer; a non-numeric reply throws from int.Parse inside
        // the coroutine.
        sendSucseed(int.Parse(request.downloadHandler.text));
    }
    /// <summary>
    /// Posts a message pinned to map coordinates place_x and place_y in a dungeon. The reply is
    /// only logged.
    /// </summary>
    public IEnumerator postDyingMessage(long dungeon_id, string message, int place_x, int place_y)
    {
        yield return StartCoroutine(setSyncUserId());

        if (!this.haveUserId())
        {
            yield break;
        }

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("dungeon_id", dungeon_id.ToString()));
        formData.Add(new MultipartFormDataSection("message", message));
        formData.Add(new MultipartFormDataSection("place_x", place_x.ToString()));
        formData.Add(new MultipartFormDataSection("place_y", place_y.ToString()));

        UnityWebRequest request = this.getPostRequest("/Api/Death/post", formData);
        yield return request.SendWebRequest();

        if (request.isNetworkError || request.isHttpError)
        {
            this.apiError(request);
            yield break;
        }

        Debug.Log(request.downloadHandler.text);
    }
    public delegate void successGetDyingMessageCallback(List<dyingMessageData> setDyingMessages);

    /// <summary>
    /// Fetches the dungeon's posted messages. A plain "0" reply, meaning there are none, is
    /// reported through sendError like a failure.
    /// </summary>
    public IEnumerator getDyingMessage(long dungeon_id, successGetDyingMessageCallback successCallback, errorCallback sendError)
    {
        yield return StartCoroutine(setSyncUserId());

        if (!this.haveUserId())
        {
            sendError();
            yield break;
        }

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("dungeon_id", dungeon_id.ToString()));

        UnityWebRequest request = this.getPostRequest("/Api/Death/get", formData);
        yield return request.SendWebRequest();

        if (request.isNetworkError || request.isHttpError)
        {
            this.apiError(request);
            sendError();
            yield break;
        }

        if (request.downloadHandler.text == "0")
        {

            sendError();

            yield break;
        }

        try
        {
            ObjectPacker serializer = new ObjectPacker();
            Crypt.AES aes = new Crypt.AES();
            byte[] bt = request.downloadHandler.data;
            List<dyingMessageData> getDyingMessages = serializer.Unpack<List<dyingMessageData>>(aes.DecryptAES(bt));

            successCallback(getDyingMessages);
        }
        catch
        {
            sendError();
        }

    }
    /// <summary>
    /// Fetches suggested tags. A "0" reply yields a null array, not an error. Unpacking is not
    /// wrapped in try, so a bad payload ends the coroutine with an exception.
    /// </summary>
    public IEnumerator getRecommendTagList(successGetRecommendTagListCallback successCallback, errorCallback sendError)
    {
        UnityWebRequest request = this.getGetRequest("/Api/Tag/getRecommendList");
        yield return request.SendWebRequest();

        if (request.isNetworkError || request.isHttpError)
        {
            this.apiError(request);
            sendError();

            yield break;
        }

        if (request.downloadHandler.text == "0")
        {
            successCallback(null);

            yield break;
        }

        ObjectPacker serializer = new ObjectPacker();
        Crypt.AES aes = new Crypt.AES();
        byte[] bt = request.downloadHandler.data;
        string[] decData = serializer.Unpack<string[]>(aes.DecryptAES(bt));

        successCallback(decData);
    }

    /// <summary>
    /// Fetches the IDs of official dungeons. It follows the same pattern as getRecommendTagList:
    /// "0" gives null, and other replies are decrypted as a long array.
    /// </summary>
    public IEnumerator getOfficialIdList(System.Action<long[]> successCallback, errorCallback sendError)
    {
        UnityWebRequest request = this.getGetRequest("/Api/Dungeon/getOfficialIds");
        yield return request.SendWebRequest();

        if (request.isNetworkError || request.isHttpError)
        {
            this.apiError(request);
            sendError();

            yield break;
        }

        if (request.downloadHandler.text == "0")
        {
            successCallback(null);

            yield break;
        }

        ObjectPacker serializer = new ObjectPacker();
        Crypt.AES aes = new Crypt.AES();
        byte[] bt = request.downloadHandler.data;
        long[] decData = serializer.Unpack<long[]>(aes.DecryptAES(bt));

        successCallback(decData);
    }

    public delegate void successGetRankingCallback(ranking setRankData);

    /// <summary>
    /// Fetches a ranking table. nowTab picks the ranking type and nowKind the period. Indexes
    /// outside the switches keep the defaults "gold" and "all".
    /// </summary>
    public IEnumerator getRanking(int nowTab, int nowKind, successGetRankingCallback sendSuccess, errorCallback sendError, errorCallback notFound)
    {
        yield return StartCoroutine(setSyncUserId());

        string type = "gold";
        string kind = "all";

        // Tab indexes 0–3 map to gold, clear, been_played and first.
        switch (nowTab)
        {
            case 0:
                type = "gold";
                break;
            case 1:
                type = "clear";
                break;
            case 2:
                type = "been_played";
                break;
            case 3:
                type = "first";
                break;

        }
        // Kind indexes 0–2 map to this_week, last_week and all.
        switch (nowKind)
        {
            case 0:
                kind = "this_week";
                break;
            case 1:
                kind = "last_week";
                break;
            case 2:
                kind = "all";
                break;
        }



        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("type", type));
        formData.Add(new MultipartFormDataSection("kind", kind));

        UnityWebRequest request = this.getPostRequest("/Api/Ranking/getList", formData);
        yield return request.SendWebRequest();

        if (request.isNetworkError || request.isHttpError)
        {
            this.apiError(request);
            sendError();

            yield break;
        }

        // "0" means the chosen ranking is empty and goes to notFound, separate from errors.
        if (request.downloadHandler.text == "0")
        {
            Debug.Log("Ranking: notFound");
            notFound();

            yield break;
        }
        try
        {
            ObjectPacker serializer = new ObjectPacker();
            Crypt.AES aes = new Crypt.AES();
            byte[] bt = request.downloadHandler.data;

            ranking setRank = serializer.Unpack<ranking>(aes.DecryptAES(bt));

            sendSuccess(setRank);
        }
        catch
        {
            Debug.Log("Ranking: packer or decrypt error");
            Debug.Log(request.downloadHandler.text);
            this.apiError(request);
            sendError();
        }
    }

    /// <summary>
    /// Sends a payment request tied to a dungeon ID. Its reply is only logged, and the caller gets
    /// no callback.
    /// </summary>
    public IEnumerator payFromFork(long dungeon_id)
    {
        // The empty yields around the ID sync delay the request by a frame on each side.
        yield return null;
        yield return StartCoroutine(setSyncUserId());

        yield return null;
        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("dungeon_id", dungeon_id.ToString()));

        UnityWebRequest request = this.getPostRequest("/Api/User/payFromFork", formData);
        yield return request.SendWebRequest();

        if (request.isNetworkError || request.isHttpError)
        {
            this.apiError(request);

            yield break;
        }

        Debug.Log("responce: " + request.downloadHandler.text);
    }

    /// <summary>
    /// True when baseDir + name resolves to baseDir itself or a path beneath it, after ".." and
    /// similar segments are resolved. Any exception from path resolution counts as outside.
    /// </summary>
    private static bool isInsideFolder(string baseDir, string name)
    {
        try
        {
            char[] separators = new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            // Trailing separators are stripped so "/r/" and "/r" compare equal. An empty or null
            // baseDir resolves against the working directory.
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir).TrimEnd(separators);
            // name is appended with no separator, so baseDir must end with one. Otherwise "/r" +
            // "x" becomes "/rx", which fails the check below.
            string full = Path.GetFullPath((baseDir ?? "") + name).TrimEnd(separators);
            // Ordinal prefix test with a separator appended. Example: root "/r" accepts "/r/a/b"
            // but rejects "/rx" and "/r/../x" (resolved to "/x").
            return full == root || full.StartsWith(root + Path.DirectorySeparatorChar, System.StringComparison.Ordinal);
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Deletes a file by name from persistentDataPath if present. A missing file is not an error.
    /// </summary>
    private static void removeFile(string dbName)
    {
        string filePath = Path.Combine(Application.persistentDataPath, dbName);
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }
    }

    /// <summary>
    /// Moves this device's data to the server and then wipes it locally. Saved user data and each
    /// local dungeon holding both card.bin and map.bin are uploaded in parallel. A transfer key is
    /// then requested, local dungeons and databases are deleted, and the key is passed to
    /// successCallback.
    /// </summary>
    public IEnumerator setMigration(startMigrationCallback startCallback, progressMigrationCallback progressCallback, successMigrationCallback successCallback, errorCallback sendError)
    {
        if (!this.haveUserId())
        {
            sendError();
            yield break;
        }

        // ユーザデータセーブ
        GM.MyData.save(true);

        // totalCount begins at 1 for the user-data upload and gains one per qualifying dungeon
        // folder.
        int totalCount = 0;
        totalCount++; // ユーザデータ

        string[] dirList = Directory.GetDirectories(GM.getPath());
        List<string> dungeonDirList = new List<string>();
        // The list of folder names sent with the user data begins with a single-space entry before
        // any real folder names.
        dungeonDirList.Add(" ");
        foreach (string localPath in dirList)
        {
            // Only folders with both card.bin and map.bin are counted. The upload loop below uses
            // the same test, so one upload runs for each counted folder.
            if (File.Exists(localPath + "/card.bin") && File.Exists(localPath + "/map.bin"))
            {
                totalCount++;
                dungeonDirList.Add(System.IO.Path.GetFileName(localPath));
            }
        }

        // Example: three qualifying folders give totalCount 4, so progress runs to 5, the extra
        // step being the final key request.
        startCallback(totalCount + 1); // サーバ側確認処理対策で「+1」

        int nowCount = 0;
        bool error_flg = false;

        // アップロードが終わったらカウントして進捗表示
        System.Action successAction = (() =>
        {
            // Progress is reported against totalCount + 1, so the bar stops one step short until
            // the key step finishes.
            nowCount++; progressCallback(nowCount, totalCount + 1);
        });
        System.Action errorAction = (() => { error_flg = true; });

        // ユーザーデータデータアップロード
        StartCoroutine(this.uploadMigrationUserData(dungeonDirList, successAction, errorAction));

        // ダンジョンデータアップロード
        foreach (string localPath in dirList)
        {
            // The uploads run at the same time. Their order of completion does not matter, because
            // only the counter is checked.
            if (File.Exists(localPath + "/card.bin") && File.Exists(localPath + "/map.bin"))
            {
                StartCoroutine(this.uploadDungeonData(localPath, successAction, errorAction));
            }
        }

        yield return null;
        // The wait ends when all uploads succeed or one fails. Local data is removed only after
        // full success, so a failure leaves it untouched.
        yield return new WaitUntil(() => nowCount == totalCount || error_flg);

        if (error_flg)
        {
            sendError();

            yield break;
        }

        // The key is requested only after all uploads succeeded. It is what setRestore on another
        // device needs.
        UnityWebRequest request = this.getGetRequest("/Api/Migration/getKey");
        yield return request.SendWebRequest();

        if (request.isNetworkError || request.isHttpError)
        {
            this.apiError(request);
            sendError();

            yield break;
        }

        // A valid transfer key is exactly 5 characters; any other reply is treated as an error
        // before anything is deleted.
        if (request.downloadHandler.text.Length != 5)
        {
            this.apiError(request);
            sendError();

            yield break;
        }

        // ダンジョンデータクリア
        foreach (string dirPath in Directory.GetDirectories(GM.getPath()))
        {
            // Each dungeon folder is emptied and deleted. A folder that fails with an IOException
            // is logged and skipped, so the wipe continues with the rest.
            try
            {
                foreach (string fileName in Directory.GetFiles(dirPath, "*.*"))
                {
                    File.Delete(fileName);
                }
                Directory.Delete(dirPath);
            }
            catch (IOException exception)
            {
                Debug.LogError(exception);
            }
        }

        // ユーザーデータクリア
        removeFile("playdata.db");
        // Both database files are removed next, after the dungeon folders. playdata.db is deleted
        // by the preceding call.
        removeFile("flag.db");
        // User data is replaced with a fresh savedata and saved. The old ID and token are cleared
        // along with it.
        GM.MyData = new savedata();
        this.mainController.saveMydata(true);

        // Progress is forced to its final step before the key is delivered.
        progressCallback(totalCount + 1, totalCount + 1);
        successCallback(request.downloadHandler.text);
    }

    /// <summary>
    /// Uploads the user's own data: the dungeon folder list, the PlayerPrefs save string and the
    /// two database files when present. Only a "1" reply counts as success.
    /// </summary>
    public IEnumerator uploadMigrationUserData(List<string> dungeonDirNames, System.Action successCallback, System.Action errorCallback)
    {
        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("type", "user"));
        // Folder names are joined with commas, e.g. [" ", "12", "34"] becomes " ,12,34".
        formData.Add(new MultipartFormDataSection("dungeonDirs", string.Join(",", dungeonDirNames.ToArray())));
        // The save data is read from PlayerPrefs under savedata's key, so it reflects the save
        // made just before in setMigration.
        formData.Add(new MultipartFormDataSection("prefs", PlayerPrefs.GetString(savedata.getSaveDataKey())));
        if (File.Exists(System.IO.Path.Combine(Application.persistentDataPath, "playdata.db")))
        {
            formData.Add(new MultipartFormFileSection("playdata.db", File.ReadAllBytes(System.IO.Path.Combine(Application.persistentDataPath, "playdata.db"))));
        }
        if (File.Exists(System.IO.Path.Combine(Application.persistentDataPath, "flag.db")))
        {
            formData.Add(new MultipartFormFileSection("flag.db", File.ReadAllBytes(System.IO.Path.Combine(Application.persistentDataPath, "flag.db"))));
        }

        UnityWebRequest request = this.getPostRequest("/Api/Migration/uploadFiles", formData);
        yield return request.SendWebRequest();

        if (request.isNetworkError || request.isHttpError)
        {
            this.apiError(request);
            errorCallback();

            yield break;
        }

        if (request.downloadHandler.text == "1")
        {
            successCallback();

            yield break;
        }

        this.apiError(request);
        errorCallback();
    }

    /// <summary>
    /// Uploads one dungeon folder, identified to the server by its last path segment. Each of the
    /// four files is attached only if it exists. The upload succeeds only on a "1" reply.
    /// </summary>
    public IEnumerator uploadDungeonData(string dungeonDir, System.Action successCallback, System.Action errorCallback)
    {
        Debug.Log(dungeonDir);
        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("type", "dungeon"));
        formData.Add(new MultipartFormDataSection("dungeonDir", System.IO.Path.GetFileName(dungeonDir)));
        if (File.Exists(dungeonDir + "/card.bin"))
        {
            formData.Add(new MultipartFormFileSection("card.bin", File.ReadAllBytes(dungeonDir + "/card.bin")));
        }
        if (File.Exists(dungeonDir + "/map.bin"))
        {
            formData.Add(new MultipartFormFileSection("map.bin", File.ReadAllBytes(dungeonDir + "/map.bin")));
        }
        if (File.Exists(dungeonDir + "/mapData.bin"))
        {
            formData.Add(new MultipartFormFileSection("mapData.bin", File.ReadAllBytes(dungeonDir + "/mapData.bin")));
        }
        if (File.Exists(dungeonDir + "/thumb.png"))
        {
            formData.Add(new MultipartFormFileSection("thumb.png", File.ReadAllBytes(dungeonDir + "/thumb.png")));
        }

        UnityWebRequest request = this.getPostRequest("/Api/Migration/uploadFiles", formData);
        yield return request.SendWebRequest();

        if (request.isNetworkError || request.isHttpError)
        {
            this.apiError(request);
            errorCallback();

            yield break;
        }

        if (request.downloadHandler.text == "1")
        {
            successCallback();

            yield break;
        }

        this.apiError(request);
        errorCallback();
    }

    /// <summary>
    /// Restores migrated data onto this device using an ID and password. The server returns a key,
    /// a folder list and a file list. Every file is downloaded into the restore folder, the server
    /// is told the transfer is finished, and then local data is replaced by the restored data.
    /// </summary>
    public IEnumerator setRestore(string inputId, string inputPass, startMigrationCallback startCallback, progressMigrationCallback progressCallback, successCallback successCallback, errorCallback notMatchError, errorCallback sendError)
    {
        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("id", inputId));
        formData.Add(new MultipartFormDataSection("pass", inputPass));

        UnityWebRequest requestDonwloadList = this.getPostRequest("/Api/Migration/getDownloadList", formData);
        yield return requestDonwloadList.SendWebRequest();

        if (requestDonwloadList.isNetworkError || requestDonwloadList.isHttpError)
        {
            this.apiError(requestDonwloadList);
            sendError();

            yield break;
        }

        // "0" means the ID and password did not match. This goes to notMatchError, not sendError.
        if (requestDonwloadList.downloadHandler.text == "0")
        {
            notMatchError();

            yield break;
        }

        // The reply is "key|||dir1,dir2|||dir1/file,..." and must split into exactly three parts.
        string[] innerData = requestDonwloadList.downloadHandler.text.Split(new string[] { "|||" }, System.StringSplitOptions.None);
        if (innerData.Length != 3)
        {
            this.apiError(requestDonwloadList);
            sendError();

            yield break;
        }

        // The key names the server folder the files are fetched from; see the URL built in
        // restoreDungeon.
        string downloadKey = innerData[0];
        string[] innerDirList = innerData[1].Split(new char[] { ',' });
        string[] innerFileList = innerData[2].Split(new char[] { ',' });

        foreach (string dir in innerDirList)
        {
            // Each folder name must resolve inside both the restore path and the game data path. A
            // restored folder is later moved from one to the other.
            if (!isInsideFolder(GM.getRestorePath(), dir) || !isInsideFolder(GM.getPath(), dir))
            {
                this.apiError(requestDonwloadList);
                sendError();

                yield break;
            }
        }
        // File entries only need to stay inside the restore path, where they are downloaded.
        foreach (string file in innerFileList)
        {
            if (!isInsideFolder(GM.getRestorePath(), file))
            {
                this.apiError(requestDonwloadList);
                sendError();

                yield break;
            }
        }

        // One progress step per folder. The extra step in the totals below covers the finish
        // request.
        int totalCount = innerDirList.Length;

        int nowCount = 0;
        bool error_flg = false;

        // ダウンロードが終わったらカウントして進捗表示
        System.Action successAction = (() =>
        {
            nowCount++; progressCallback(nowCount, totalCount + 1);
        });
        System.Action errorAction = (() => { error_flg = true; });

        // 進捗・キャッシュ表示
        startCallback(totalCount + 1); // サーバ側確認処理対策で「+1」

        // 復旧フォルダ作成
        string toPath = GM.getRestorePath();
        // A fresh restore folder is created. An existing one has its subfolders and their files
        // removed first so stale files do not mix in.
        if (!System.IO.Directory.Exists(toPath))
        {
            System.IO.Directory.CreateDirectory(toPath);
        }
        else
        {
            try
            {
                foreach (string dirPath in Directory.GetDirectories(toPath))
                {
                    foreach (string fileName in Directory.GetFiles(dirPath, "*.*"))
                    {
                        File.Delete(fileName);
                    }
                    // The second pattern pass deletes any files the first pass left behind before
                    // the non-recursive folder delete.
                    foreach (string fileName in Directory.GetFiles(dirPath, "*"))
                    {
                        File.Delete(fileName);
                    }
                    Directory.Delete(dirPath, false);
                }
            }
            catch (IOException exception)
            {
                Debug.LogError(exception);
            }
        }

        // ダンジョンデータ
        foreach (string dir in innerDirList)
        {
            // Collects the files that belong to this folder by prefix match on the file path.
            List<string> innerFiles = new List<string>();
            int innerCount = 0;
            foreach (string innerFile in innerFileList)
            {
                // Example: folders "user,12" with files "user/prefs,user/flag.db,12/card.bin"
                // gives "user" two files and "12" one.
                if (innerFile.IndexOf(dir) == 0)
                {
                    innerCount++;
                    innerFiles.Add(innerFile);
                }
                else if (innerCount > 0)
                {
                    // Scanning stops at the first non-matching entry after a run of matches, so
                    // the server must list each folder's files together.
                    break;
                }
            }

            // Each folder downloads in its own coroutine and reports once through successAction or
            // errorAction.
            StartCoroutine(this.restoreDungeon(downloadKey, dir, innerFiles, successAction, errorAction));
        }

        yield return null;
        // The wait ends when all folder downloads finish or any one fails. On failure nothing
        // outside the restore folder has been changed yet.
        yield return new WaitUntil(() => nowCount == totalCount || error_flg);

        if (error_flg)
        {
            sendError();

            yield break;
        }

        // The same form with ID and password is sent again to confirm completion on the server.
        UnityWebRequest requestFinish = this.getPostRequest("/Api/Migration/finish", formData);
        yield return requestFinish.SendWebRequest();

        progressCallback(totalCount + 1, totalCount + 1);

        // "0" reports a credential mismatch; only "1" lets the restore go on to replace local
        // data.
        if (requestFinish.downloadHandler.text == "0")
        {
            notMatchError();

            yield break;
        }

        if (requestFinish.downloadHandler.text != "1")
        {
            this.apiError(requestFinish);
            sendError();

            yield break;
        }

        // ユーザ・ダンジョンデータクリア
        foreach (string dirPath in Directory.GetDirectories(GM.getPath()))
        {
            // Existing local dungeon folders are deleted before restored ones are moved in.
            // Folders that fail with an IOException are logged and left in place.
            try
            {
                foreach (string fileName in Directory.GetFiles(dirPath, "*.*"))
                {
                    File.Delete(fileName);
                }
                Directory.Delete(dirPath, false);
            }
            catch (IOException exception)
            {
                Debug.LogError(exception);
            }
        }

        // The "user" entry carries the databases and prefs. Every other entry is a dungeon folder
        // moved whole into the game data path.
        foreach (string dir in innerDirList)
        {
            if (dir == "user")
            {
                removeFile("playdata.db");
                removeFile("flag.db");
                if (File.Exists(GM.getRestorePath() + "user/playdata.db"))
                {
                    File.Move(GM.getRestorePath() + "user/playdata.db", Path.Combine(Application.persistentDataPath, "playdata.db"));
                }
                if (File.Exists(GM.getRestorePath() + "user/flag.db"))
                {
                    File.Move(GM.getRestorePath() + "user/flag.db", Path.Combine(Application.persistentDataPath, "flag.db"));
                }

                // The device's current API token is kept across the restore. Every other field of
                // GM.MyData comes from the restored prefs.
                string apiToken = GM.MyData.apiToken;
                GM.MyData = savedata.loadFromString(File.ReadAllText(GM.getRestorePath() + "user/prefs"));
                GM.MyData.apiToken = apiToken;
                this.mainController.saveMydata(true);

                File.Delete(GM.getRestorePath() + "user/prefs");
                Directory.Delete(GM.getRestorePath() + "user", false);
            }
            else
            {
                // Directory.Move throws if the destination exists. The wipe above clears the game
                // data path first.
                Directory.Move(GM.getRestorePath() + dir, GM.getPath() + dir);
            }
        }

        successCallback();
    }

    public delegate void successGetFirsterListCallback(List<firster> firsterList);

    /// <summary>
    /// Fetches the list of firsters for a dungeon. "0" goes to notFoundCallback, and other replies
    /// are decrypted as a list.
    /// </summary>
    public IEnumerator getFirsterList(long dungeon_id, successGetFirsterListCallback successCallback, successCallback notFoundCallback, errorCallback sendError)
    {
        yield return StartCoroutine(setSyncUserId());
        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("dungeon_id", dungeon_id.ToString()));

        UnityWebRequest request = this.getPostRequest("/Api/Play/getFirsterList", formData);
        yield return request.SendWebRequest();

        if (request.isNetworkError || request.isHttpError)
        {
            this.apiError(request);
            sendError();

            yield break;
        }

        if (request.downloadHandler.text == "0")
        {
            notFoundCallback();

            yield break;
        }

        try
        {
            ObjectPacker serializer = new ObjectPacker();
            Crypt.AES aes = new Crypt.AES();
            byte[] bt = request.downloadHandler.data;
            List<firster> list = serializer.Unpack<List<firster>>(aes.DecryptAES(bt));

            successCallback(list);
        }
        catch
        {
            sendError();
        }
    }

    /// <summary>
    /// Downloads one restored folder's files from "/up/bin/migration/&lt;userDir&gt;/" into the
    /// restore path, and calls successCallback once when all have arrived. An empty fileList
    /// succeeds at once, since 0 equals 0.
    /// </summary>
    public IEnumerator restoreDungeon(string userDir, string baseDir, List<string> fileList, System.Action successCallback, System.Action errorCallback)
    {
        int totalCount = fileList.Count;
        int nowCount = 0;
        bool errorFlg = false;

        System.Action successAction = (() =>
        {
            nowCount++;
        });
        System.Action errorAction = (() =>
        {
            errorFlg = true;
        });

        string baseUrl = "/up/bin/migration/" + userDir + "/";
        string toPath = GM.getRestorePath();

        // The paths are checked again here, so this coroutine rejects paths outside the restore
        // folder even when called without setRestore's checks.
        if (!isInsideFolder(toPath, baseDir) || fileList.Any(file => !isInsideFolder(toPath, file)))
        {
            errorCallback();
            yield break;
        }

        // Only the top folder is created. A file entry in a deeper subfolder would fail to write
        // and report an error.
        System.IO.Directory.CreateDirectory(toPath + baseDir + "/");

        // File
        foreach (string file in fileList)
        {
            StartCoroutine(this.downloadFile(baseUrl + file, toPath + file, successAction, errorAction));
        }

        // Downloads run at the same time. The first failure ends the wait, while the others may
        // still be running.
        yield return new WaitUntil(() => (nowCount == totalCount || errorFlg));

        if (errorFlg)
        {
            errorCallback();
            yield break;
        }

        successCallback();
    }

    public delegate void successGetDeletedIds(List<long> deletedIds);

    /// <summary>
    /// Asks which of the given dungeon IDs have been removed on the server. A null or empty list, a
    /// failure, a "0" reply or a bad payload all end without calling successCallback.
    /// </summary>
    public IEnumerator getDeletedDungeon(List<long> checkIds, successGetDeletedIds successCallback)
    {
        if (checkIds == null || checkIds.Count == 0)
        {
            yield break;
        }

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        foreach (long checkId in checkIds)
        {
            // Each ID is sent as a repeated "dungeon_id[]" field, so the server receives them as
            // an array.
            formData.Add(new MultipartFormDataSection("dungeon_id[]", checkId.ToString()));
        }

        UnityWebRequest request = this.getPostRequest("/Api/Dungeon/deleted", formData);
        yield return request.SendWebRequest();

        if (request.isNetworkError || request.isHttpError)
        {
            this.apiError(request);

            yield break;
        }

        // "0" means none of the IDs were deleted. This is only logged.
        if (request.downloadHandler.text == "0")
        {
            Debug.Log("responce 0");
            yield break;
        }

        try
        {
            ObjectPacker serializer = new ObjectPacker();
            Crypt.AES aes = new Crypt.AES();
            byte[] bt = request.downloadHandler.data;
            List<long> list = serializer.Unpack<List<long>>(aes.DecryptAES(bt));

            successCallback(list);
        }
        catch
        {
            Debug.Log("unpack error");
        }
    }

    /// <summary>
    /// Saves a new user name. "0" means the name failed server validation, "1" means it was saved,
    /// and anything else is shown as an error.
    /// </summary>
    public IEnumerator saveUserName(string userName, System.Action successCallback, System.Action validateError, errorCallback sendError)
    {
        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("name", userName));

        UnityWebRequest request = this.getPostRequest("/Api/User/saveUserName", formData);
        yield return request.SendWebRequest();

        if (request.isNetworkError || request.isHttpError)
        {
            this.apiError(request);
            sendError();

            yield break;
        }

        if (request.downloadHandler.text == "0")
        {
            validateError();

            yield break;
        }

        if (request.downloadHandler.text == "1")
        {
            successCallback();

            yield break;
        }

        this.apiError(request);
        sendError();
    }

    /// <summary>
    /// Fetches news items. A missing user ID, a failure or a "0" reply all go to sendError.
    /// </summary>
    public IEnumerator getNews(System.Action<List<news>> successCallback, errorCallback sendError)
    {
        yield return StartCoroutine(setSyncUserId());

        if (!this.haveUserId())
        {
            sendError();
            yield break;
        }

        // The form is empty apart from the entry getPostRequest adds. Identity travels in the
        // headers.
        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();

        UnityWebRequest request = this.getPostRequest("/Api/News/getList", formData);
        yield return request.SendWebRequest();

        if (request.isNetworkError || request.isHttpError)
        {
            this.apiError(request);
            sendError();

            yield break;
        }

        if (request.downloadHandler.text == "0")
        {
            sendError();

            yield break;
        }

        try
        {
            ObjectPacker serializer = new ObjectPacker();
            Crypt.AES aes = new Crypt.AES();
            byte[] bt = request.downloadHandler.data;
            List<news> list = serializer.Unpack<List<news>>(aes.DecryptAES(bt));

            successCallback(list);
        }
        catch
        {
            Debug.Log("Unpack Error.");
            this.apiError(request);
            sendError();
        }
    }

    /// <summary>
    /// Fetches presents newer than the stored received marker. Decryption failures are shown and
    /// reported, like other errors.
    /// </summary>
    public IEnumerator getPresents(System.Action<List<presentData>> successCallback, errorCallback sendError)
    {
        yield return StartCoroutine(setSyncUserId());

        if (!this.haveUserId())
        {
            sendError();
            yield break;
        }

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        // The value in slot 11 of GM.MyData.counter is sent as received_id, and receievePresents
        // sends the same value.
        formData.Add(new MultipartFormDataSection("received_id", GM.MyData.counter[11].ToString()));

        UnityWebRequest request = this.getPostRequest("/Api/Present/getList", formData);
        yield return request.SendWebRequest();

        if (request.isNetworkError || request.isHttpError)
        {
            this.apiError(request);
            sendError();

            yield break;
        }

        if (request.downloadHandler.text == "0")
        {
            sendError();

            yield break;
        }

        try
        {
            ObjectPacker serializer = new ObjectPacker();
            Crypt.AES aes = new Crypt.AES();
            byte[] bt = request.downloadHandler.data;
            List<presentData> list = serializer.Unpack<List<presentData>>(aes.DecryptAES(bt));

            successCallback(list);
        }
        catch
        {
            Debug.Log("Unpack Error.");
            this.apiError(request);
            sendError();
        }
    }

    /// <summary>
    /// Reports the same received_id to the server. No callback is given; a reply other than "1" is
    /// only shown through apiError.
    /// </summary>
    public IEnumerator receievePresents()
    {
        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("received_id", GM.MyData.counter[11].ToString()));

        UnityWebRequest request = this.getPostRequest("/Api/Present/received", formData);
        yield return request.SendWebRequest();

        if (request.isNetworkError || request.isHttpError)
        {
            this.apiError(request);

            yield break;
        }

        if (request.downloadHandler.text != "1")
        {
            this.apiError(request);

            yield break;
        }
    }

    /// <summary>
    /// Builds the server folder for a dungeon's files. IDs are grouped in buckets of 3000, and each
    /// bucket number is zero-padded to 11 digits.
    /// </summary>
    public string getMapParentPath(long dungeon_id)
    {
        string dungeon_id_str = dungeon_id.ToString();
        // dungeon_id / 3000 is integer division on long, so Floor has nothing left to round.
        // Example: 7500 / 3000 = 2, 2 * 3000 = 6000, padded to "00000006000".
        string dir_id_str = (System.Math.Floor((double) (dungeon_id / 3000)) * 3000).ToString().PadLeft(11, '0');
        string ret = "/up/bin/map/" + dir_id_str + "/" + dungeon_id_str + "/";

        return ret;
    }

    /// <summary>
    /// Both flags must be set to target the local host. Any other combination targets the
    /// production host.
    /// </summary>
    public static string getServerURL()
    {
        if (GM.DEBUG && GM.LOCAL)
        {
            return serverUrlLocal;
        }
        else
        {
            return serverUrlProd;
        }
    }

    /// <summary>
    /// Fetches sourceUrl from the server into savePath. The last value it yields is a bool for
    /// success, which callers read from Current after yielding on it. An existing savePath counts
    /// as success without a request.
    /// </summary>
    public IEnumerator downloadFile(string sourceUrl, string savePath)
    {
        // This early return makes the file act as a cache. Callers that need fresh data must
        // delete the target first, as getDungeon does.
        if (File.Exists(savePath))
        {
            yield return true;
            yield break;
        }

        Debug.Log("<color=blue>Server Download:</color> " + getServerURL() + sourceUrl);
        // No identity headers are added, unlike getGetRequest.
        UnityWebRequest request = UnityWebRequest.Get(getServerURL() + sourceUrl);
        request.timeout = request_timeout;
        yield return request.SendWebRequest();

        if (request.isNetworkError || request.isHttpError)
        {
            this.apiError(request);
            yield return false;
            yield break;
        }

        bool error_flg = false;
        // A failed write may leave a partial file. It is removed so that a later call does not
        // take it for a completed download.
        try
        {
            File.WriteAllBytes(savePath, request.downloadHandler.data);
        }
        catch
        {
            error_flg = true;
        }

        if (error_flg)
        {
            if (File.Exists(savePath))
            {
                File.Delete(savePath);
            }
            yield return false;
        }
        else
        {
            yield return true;
        }
    }

    /// <summary>
    /// Adapts downloadFile's yielded bool into one call of successCallback or errorCallback, which
    /// the parallel download loops count.
    /// </summary>
    private IEnumerator downloadFile(string sourceUrl, string savePath, System.Action successCallback, System.Action errorCallback)
    {
        IEnumerator downloadAction = this.downloadFile(sourceUrl, savePath);
        yield return StartCoroutine(downloadAction);
        if ((bool) downloadAction.Current)
        {
            successCallback();
        }
        else
        {
            errorCallback();
        }
    }

    /// <summary>
    /// Builds a GET to the chosen host with the shared timeout and the identity headers. The
    /// request is returned unsent.
    /// </summary>
    private UnityWebRequest getGetRequest(string url)
    {
        Debug.Log("<color=blue>Server GET:</color> " + getServerURL() + url);

        UnityWebRequest request = UnityWebRequest.Get(getServerURL() + url);
        request.timeout = request_timeout;

        request = this.setHeader(request);

        return request;
    }

    /// <summary>
    /// Builds a multipart POST with the shared timeout and identity headers. It adds an empty
    /// "dummy" file part to the caller's list, so reusing a list for a second request adds a second
    /// part.
    /// </summary>
    private UnityWebRequest getPostRequest(string url, List<IMultipartFormSection> formData)
    {
        Debug.Log("<color=blue>Server POST:</color> " + getServerURL() + url);

        //Dummy
        formData.Add(new MultipartFormFileSection("dummy", ""));

        // UnityWebRequest.Post encodes the form sections as multipart/form-data.
        UnityWebRequest request = UnityWebRequest.Post(getServerURL() + url, formData);
        request.timeout = request_timeout;
        request = this.setHeader(request);

        return request;
    }


    /// <summary>
    /// Adds the headers the server uses to identify the client. The name, platform and OS are
    /// Base64 of UTF-8 text, and gold is AES-encrypted before Base64.
    /// </summary>
    private UnityWebRequest setHeader(UnityWebRequest request)
    {
        Crypt.AES aes = new Crypt.AES();

        this.setAppType();

        // An empty userId is sent as an empty header before registration. The token header then
        // falls back to the date-based value from getApitToken.
        request.SetRequestHeader("app-user-id", GM.MyData.userId);
        request.SetRequestHeader("app-user-name", base64encode(GM.MyData.userName));
        // Gold is sent as its decimal text in ASCII, encrypted with Crypt.AES, then Base64-encoded
        // so the binary fits in a header.
        request.SetRequestHeader("app-user-g", base64encode(aes.EncryptAES(Encoding.ASCII.GetBytes(GM.MyData.gold.ToString()))));
        request.SetRequestHeader("app-type", "pc");
        request.SetRequestHeader("app-platform", base64encode(Application.platform.ToString()));
        // The raw token is not sent; this header carries its salted SHA-256 hex digest.
        request.SetRequestHeader("app-token", this.getApitToken());
        request.SetRequestHeader("app-ver", GM.VERSION.ToString());
        request.SetRequestHeader("app-lang", GM.LANGUAGE_FILENAME);
        request.SetRequestHeader("app-lang-sys", getSystemLanguage());
        request.SetRequestHeader("app-os", base64encode(SystemInfo.operatingSystem));

        return request;
    }

    /// <summary>
    /// Returns Unity's SystemLanguage enum name, such as "English", and is used in a header and the
    /// token fallback.
    /// </summary>
    public static string getSystemLanguage()
    {
        return Application.systemLanguage.ToString();
    }

    /// <summary>
    /// Hashes the stored token wrapped in a fixed prefix and suffix. Before a token exists, the
    /// current date as yyyy-MM-dd followed by the system language name is hashed instead, so the
    /// value changes each day.
    /// </summary>
    public string getApitToken()
    {
        string apiToken = GM.MyData.apiToken;
        if (apiToken == "" || apiToken == null)
        {
            apiToken = System.DateTime.Now.ToString("yyyy-MM-dd") + getSystemLanguage();
        }

        return sha256("<API_TOKEN_SALT_PREFIX>" + apiToken + "<API_TOKEN_SALT_SUFFIX>");
    }

    /// <summary>
    /// Computes a SHA-256 hash of the UTF-8 bytes of strData and returns it as 64 lowercase hex
    /// characters.
    /// </summary>
    private static string sha256(string strData)
    {
        SHA256Managed sha256 = new SHA256Managed();
        StringBuilder builder = new StringBuilder();
        //ハッシュ値を取得
        foreach (byte b in sha256.ComputeHash(Encoding.UTF8.GetBytes(strData), 0, Encoding.UTF8.GetByteCount(strData)))
        {
            // "x2" writes each of the 32 hash bytes as two lowercase hex digits, e.g. byte 10
            // becomes "0a".
            builder.Append(b.ToString("x2"));
        }
        return builder.ToString();
    }

    /// <summary>
    /// Base64 of the UTF-8 bytes of a string, used so non-ASCII text such as names can be sent in
    /// headers.
    /// </summary>
    public static string base64encode(string str)
    {
        return System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(str));
    }

    public static string base64encode(byte[] bt)
    {
        return System.Convert.ToBase64String(bt);
    }

    /// <summary>
    /// Logs a failed request and shows the server's reply text in a dialog. An empty body shows
    /// nothing, and the same text is not shown again while its dialog is open.
    /// </summary>
    private void apiError(UnityWebRequest request)
    {
        string data = request.downloadHandler.text;

        Debug.Log("<color=red>Error Code: " + request.responseCode + "  " + request.url + "</color>" +
                  "ServerMessage:\n" + request.downloadHandler.text +
                  "\nUnityMessage:\n" + request.error ?? ""
        );

        // _preConfig is set before the dialog opens and cleared in its close callback, so
        // identical errors arriving together produce one dialog.
        if (!string.IsNullOrEmpty(data) && !_preConfig.Equals(data))
        {
            _preConfig = data;
            this.mainController.mainMessage.view(result => { _preConfig = ""; }, "提示\n\n" + data);
        }
    }

    /// <summary>
    /// Log-only overload for local errors; it opens no dialog.
    /// </summary>
    private void apiError(string message)
    {
        Debug.Log("<color=red>Error: " + message + "</color>");
    }

    /// <summary>
    /// Publishes a map through the official endpoint. It builds its POST inline, with the same
    /// dummy part, timeout and headers as getPostRequest. There is no "ng_word" handling, and
    /// decoding failures call sendError without apiError.
    /// </summary>
    public IEnumerator publishMapOfficial(string uploadName, publishCallback sendSucseed, errorCallback sendError)
    {
        yield return StartCoroutine(setSyncUserId());

        if (!this.haveUserId())
        {
            sendError();
            yield break;
        }

        string mapLocalPath = GM.getPath() + uploadName;

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormFileSection("card.bin", File.ReadAllBytes(mapLocalPath + "/card.bin")));
        formData.Add(new MultipartFormFileSection("map.bin", File.ReadAllBytes(mapLocalPath + "/map.bin")));
        formData.Add(new MultipartFormFileSection("mapData.bin", File.ReadAllBytes(mapLocalPath + "/mapData.bin")));
        formData.Add(new MultipartFormFileSection("thumb.png", File.ReadAllBytes(mapLocalPath + "/thumb.png")));

        //Dummy
        formData.Add(new MultipartFormFileSection("dummy", ""));

        Debug.Log("<color=blue>Server POST:</color> " + getServerURL() + "/Api/Official/publish");
        UnityWebRequest request = UnityWebRequest.Post(getServerURL() + "/Api/Official/publish", formData);
        request.timeout = request_timeout;
        request = this.setHeader(request);

        yield return request.SendWebRequest();

        if (request.isNetworkError || request.isHttpError)
        {
            this.apiError(request);
            sendError();

            yield break;
        }
        else
        {
            try
            {
                ObjectPacker serializer = new ObjectPacker();
                Crypt.AES aes = new Crypt.AES();
                byte[] bt = request.downloadHandler.data;
                string[] decData = serializer.Unpack<string[]>(aes.DecryptAES(bt));
                Debug.Log(decData[0]);
                Debug.Log(decData[1]);

                sendSucseed(System.Convert.ToInt64(decData[0]), System.Convert.ToInt64(decData[1]));
            }
            catch
            {
                sendError();

                yield break;
            }
        }
    }


    /// <summary>
    /// Builds a public search URL on the current host with the keyword URL-escaped, e.g. "#a b"
    /// becomes "%23a+b".
    /// </summary>
    public static string getShareUrl(string keyword)
    {
        return getServerURL() + "/search/?q=" + WWW.EscapeURL(keyword);
    }

    /// <summary>
    /// Prefixes the ID with "*" to form the search keyword for one dungeon.
    /// </summary>
    public static string getShareUrlFromDungeonId(long dungeon_id)
    {
        return getShareUrl("*" + dungeon_id.ToString());
    }

    /// <summary>
    /// Prefixes the ID with "@" to form the search keyword for one user.
    /// </summary>
    public static string getShareUrlFromUserId(string user_id)
    {
        return getShareUrl("@" + user_id);
    }

    public delegate void successGetRecommendTagListCallback(string[] tags);

    public delegate void startMigrationCallback(int totalCount);

    public delegate void progressMigrationCallback(int nowCount, int totalCount);

    public delegate void successMigrationCallback(string mey);

    /// <summary>
    /// Pulls "#tag" words out of a comment and returns each tag once, in order of first appearance.
    /// Example: "#a ##b #c#d #a" gives ["a", "b"]. "##b" loses all its leading marks, "#c#d" is
    /// dropped for holding another "#", and the second "a" is removed as a duplicate.
    /// </summary>
    public static List<string> getTagListFromString(string comment)
    {
        List<string> tags = new List<string>();

        // Full-width spaces and line breaks become plain spaces, so they also separate tags.
        comment = comment.Replace("　", " ");
        comment = comment.Replace("\r\n", " ");
        comment = comment.Replace("\n", " ");

        // RemoveEmptyEntries drops the empty strings left by repeated spaces. Each word therefore
        // has at least one character, and Substring(0, 1) below cannot fail.
        string[] words = comment.Split(new string[] { " " }, System.StringSplitOptions.RemoveEmptyEntries);
        string tagText = "";
        foreach (string w in words)
        {
            tagText = w.Substring(0, 1);
            if (tagText == "#")
            {
                tagText = w.TrimStart('#');
                // A word made only of "#" marks becomes empty and is skipped. A word that still
                // contains "#" after trimming is also rejected.
                if (!string.IsNullOrEmpty(tagText) && !string.IsNullOrEmpty(tagText) && tagText.IndexOf("#") == -1)
                {
                    tags.Add(tagText);
                }
            }
        }

        // Distinct keeps the first occurrence of each tag and compares them case-sensitively.
        tags = tags.Distinct().ToList();

        return tags;
    }

    /// <summary>
    /// Treats a name as valid when Path.GetFullPath can resolve it without throwing. Any exception,
    /// such as one for an empty string, returns false.
    /// </summary>
    public static bool isValidFileName(string fileName)
    {
        try
        {
            System.IO.Path.GetFullPath(fileName);
        }
        catch
        {
            return false;
        }

        return true;
    }
}
