/*
 * Wraps the market's HTTP API as coroutines on a singleton request object. Each public method
 * builds a URL from URLPrefix and the gamer's RequestToken, starts a coroutine that sends it, and
 * hands the parsed reply to a callback. Most requests show the shared connecting UI while in
 * flight and route transport or HTTP errors to HandleError; on such errors several callbacks are
 * not called at all. Model files and images are fetched with WWW and decoded here for
 * MarketProduct.GenerateLocalData. Product lists are parsed from JSON straight into MarketProduct
 * arrays.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using LitJson;
using Crypt;
using MsgPack;


public class MarketRequest : RequestBase<MarketRequest> {
    /// <summary>
    /// The list, search and gamer-product URLs already carry the gamerid query, so later parameters
    /// are appended with "&amp;". The other endpoints get their "?" query in the calling method.
    /// </summary>
    public static string URL_ProductList {
        get {
            return URLPrefix + "/Api/GetProductList?gamerid=" + RequestToken;
        }
    }

    public static string URL_BuyProduct {
        get {
            return URLPrefix + "/Api/BuyProduct";
        }
    }

    public static string URL_SearchProduct {
        get {
            return URLPrefix + "/Api/SerchProduct?gamerid=" + RequestToken;
        }
    }

    public static string URL_GetGamerProduct {
        get {
            return URLPrefix + "/Api/GetGamerProduct?gamerid=" + RequestToken;
        }
    }

    public static string URL_UploadFile {
        get {
            return URLPrefix + "/Api/UploadProduct";
        }
    }

    public static string URL_Pay {
        get {
            return URLPrefix + "/Api/Pay";
        }
    }

    public static string URL_SayPayLog {
        get {
            return URLPrefix + "/SysApi/SavePayLog";
        }
    }
    public static string URL_Login {
        get {
            return URLPrefix + "/Api/Login";
        }
    }


    public static string URL_RecallProduct {
        get {
            return URLPrefix + "/Api/RecallProduct";
        }
    }

    public static string URL_EditProduct {
        get {
            return URLPrefix + "/Api/EditProduct";
        }
    }

    // 读取一张图片
    public void GetImage(string url, Action<Texture2D> Callback) {
        StartCoroutine(IEGetImage(url, Callback));
    }

    // 读取一张图片
    public IEnumerator IEGetImage(string url, Action<Texture2D> Callback) {
        // GetImage passes the raw url here, and the prefix is applied inside the coroutine.
        // GetModeFile instead prefixes before starting its coroutine.
        WWW www = new WWW(PrefixURL(url));
        yield return www;
        Texture2D tex = www.texture;
        // Makes opaque black background transparent row by row. A black pixel becomes transparent
        // when it starts a row or follows a transparent pixel, and a black run reaching the row's
        // end is cleared entirely. Example with width 4 and row [red, black, black, black]: at
        // index 1 the scan finds only black to the end, so indices 1 to 3 get alpha 0. Only pixels
        // equal to Color.black, alpha 1 included, count as black.
        var pixels = tex.GetPixels();
        for (int i = 0; i < pixels.Length; i++) {
            if (pixels[i] == Color.black) {
                if (i % tex.width == 0 || pixels[i - 1].a == 0f) {
                    pixels[i].a = 0f;
                    continue;
                }

                bool checkFlag = true;
                // Exclusive end index of the current row: for width 4 and i = 6, (6 / 4) * 4 + 4 =
                // 8.
                int maxCheckPix = ((int)(i / tex.width)) * tex.width + tex.width;
                for (int j = i; j < maxCheckPix; j++) {
                    if (pixels[j] != Color.black) {
                        checkFlag = false;
                        // Setting i to j - 1 lets the loop's increment land on the first non-black
                        // pixel. The black run already scanned is skipped and stays opaque.
                        i = j - 1;
                        break;
                    }
                }
                if (checkFlag) {
                    for (int j = i; j < maxCheckPix; j++) {
                        pixels[j].a = 0f;
                    }
                    // Moves i to the row's last pixel so the next iteration starts the following
                    // row.
                    i = maxCheckPix - 1;
                    continue;
                }
            }
        }
        tex.SetPixels(pixels);
        Callback(tex);
    }




    // 获取某个人物造型的数据
    public void GetModeFile(string url, Action<avatarDataLocal> Callback) {
        StartCoroutine(IEGetModelFile(PrefixURL(url), Callback));
    }

    // 获取某个人物造型的数据
    public IEnumerator IEGetModelFile(string url, Action<avatarDataLocal> Callback) {

        WWW www = new WWW(url);
        yield return www;
        byte[] avatardata_byte = www.bytes;

        MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker();

        Crypt.AES aes = new Crypt.AES();

        avatarDataLocal model = null;
        // A failed decrypt or unpack leaves model null, which is how MarketProduct detects a bad
        // model file.
        try {
            model = packer.Unpack<avatarDataLocal>(aes.DecryptAESLocal(avatardata_byte));
        } catch (Exception e) {
            Debug.Log("文件无效:" + url);
            Debug.Log(e);
        }
        Callback(model);
    }


    // 显示商品列表
    public IEnumerator GetProductList(Action<MarketProduct[]> Callback, int page = 1) {
        string url = URL_ProductList;
        url += ("&pageindex=" + page);
        Debug.Log(url);
        UnityWebRequest www = UnityWebRequest.Get(url);
        ShowConnectUI();
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError) {
            HandleError(www);
        } else {
            string websitetext = www.downloadHandler.text;
            Debug.Log(websitetext);
            MarketProduct[] result = JsonMapper.ToObject<MarketProduct[]>(websitetext);
            if (Callback != null) {
                Callback(result);//直接返回调用传来的回调实现
            }
        }
        HideConnectUI();
    }

    IEnumerator IEGetGamerProductList(Action<MarketProduct[]> Callback) {
        string url = URL_GetGamerProduct;
        Debug.Log(url);
        UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError) {
            HandleError(www);
            // On error the callback still receives an array holding one null element.
            Callback(new MarketProduct[1]);
        } else {
            string text = www.downloadHandler.text;
            Debug.Log(text);
            MarketProduct[] Products = JsonMapper.ToObject<MarketProduct[]>(text);
            // ToDictionary throws if two products share a Productid or one is null. In that case
            // purchasedProduct is left unchanged and the callback is not reached.
            MarketProduct.purchasedProduct = Products.ToDictionary((item) => { return item.Productid; });
            Callback(Products);
        }
    }

    // 搜索商品列表
    public void SearchProduct(string pname, int timersorttype, int sorthottype, AvatarMarketFilter categorymask,int page ,Action<MarketProduct[]> Callback) {
        StartCoroutine(IESearchProduct(pname, timersorttype, sorthottype, categorymask.GetSearchUrlArgu(),page, Callback));
    }

    // 重载为旧参数
    public void SearchProduct(string pname, int timersorttype, int sorthottype, int category_mask, int page, Action<MarketProduct[]> Callback) {
        // Converts a raw bit mask through a fresh filter; for example, mask 3 gives category
        // "0,1".
        AvatarMarketFilter filter = new AvatarMarketFilter();
        filter.SetFiltMask(category_mask);

        StartCoroutine(IESearchProduct(pname, timersorttype, sorthottype, filter.GetSearchUrlArgu(), page, Callback));
    }

    // 搜索商品列表(半静态)
    IEnumerator IESearchProduct(string pname, int timersorttype, int sorthottype, string categoryname,int page, Action<MarketProduct[]> Callback) {
        string url = URL_SearchProduct;
        url = FixSearchUrl(url, pname, timersorttype, sorthottype, categoryname);
        url += ("&pageindex=" + page);
        Debug.Log(url);
        UnityWebRequest www = UnityWebRequest.Get(url);
        ShowConnectUI();
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError) {
            HandleError(www);
        } else {
            string websitetext = www.downloadHandler.text;
            MarketProduct[] result = JsonMapper.ToObject<MarketProduct[]>(websitetext);
            if (Callback != null) {
                Callback(result);//直接返回调用传来的回调实现
            }
        }
        HideConnectUI();
    }


    // 购买商品
    public void BuyProduct(string[] product_id, Action<string> Callback) {
        // Product ids are sent as one comma-joined productid parameter, so ["a","b"] becomes
        // productid=a,b.
        Debug.Log("购买列表:" + string.Join(",", product_id));
        string url = URL_BuyProduct;
        url += ("?gamerid=" + RequestToken);
        url += "&productid=" + string.Join(",", product_id);
        StartCoroutine(GetRequest(url, Callback));
    }

    // 编辑商品属性（售价等等）
    public void EditProduct(string product_id, int price, Action<string> Callback) {
        string url = URL_EditProduct;
        url += ("?gamerid=" + RequestToken);
        url += "&productid=" + product_id;
        url += string.Format("&price={0}", price);
        StartCoroutine(GetRequest(url, Callback));
    }

    // 上传商品
    public void UploadFile(byte[] avatar, byte[] image, string product_name, int category_id, int price, string comment, Action<bool, string> Callback) {
        // Null or empty comments are replaced by a default text before upload.
        if (string.IsNullOrEmpty(comment)) {
            comment = "这个作者很懒,什么都没有留下";
        }

        StartCoroutine(IEPostUploadFile(avatar, image, product_name, category_id, price, comment, Callback));
    }

    // 上传商品
    IEnumerator IEPostUploadFile(byte[] avatar, byte[] image, string product_name, int category_id, int price, string comment, Action<bool, string> Callback) {
        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("GamerID", RequestToken));
        Debug.Log("BASE64");
        Debug.Log(apiController.base64encode(avatar));
        Debug.Log(apiController.base64encode(image));

        // The model and image bytes are sent as base64 text fields, not as file parts.
        formData.Add(new MultipartFormDataSection("file", apiController.base64encode(avatar)));
        formData.Add(new MultipartFormDataSection("imagfile", apiController.base64encode(image)));
        formData.Add(new MultipartFormDataSection("CategoryID", category_id.ToString()));
        formData.Add(new MultipartFormDataSection("CategoryName", AvatarType.GetCategoryName(category_id)));
        formData.Add(new MultipartFormDataSection("ProductName", product_name));
        formData.Add(new MultipartFormDataSection("SalePrice", price.ToString()));
        formData.Add(new MultipartFormDataSection("ModelDetail", comment));

        UnityWebRequest www = getPostRequest(URL_UploadFile, formData, true);
        ShowConnectUI();
        yield return www.SendWebRequest();

        Debug.Log(www.downloadHandler.text);

        if (www.isNetworkError || www.isHttpError) {
            main.View("上传失败");
            HandleError(www);
        } else {

            string result = www.downloadHandler.text;
            (int code, string data) = JsonHelper.Quick(result);

            // The callback is called only when the transport succeeds and the body reports code
            // 200, and then with the returned productid. Other paths only show a message.
            if (code == 200) {
                JsonData jd = JsonMapper.ToObject(result);
                Callback(true, jd["productid"].ToString());
            } else {
                main.View("上传失败:" + data);
            }

        }
        HideConnectUI();
    }

    // 下架商品
    public void RecallProduct(string productid, Action<bool> Callback) {
        StartCoroutine(IERecallProduct(RequestToken, productid, Callback));
    }

    // 下架商品
    IEnumerator IERecallProduct(string gamerid, string productid, Action<bool> Callback) {
        string url = URL_RecallProduct;
        url += ("?gameid=" + gamerid);
        url += ("&productid=" + productid);
        Debug.Log(url);
        UnityWebRequest www = UnityWebRequest.Get(url);
        ShowConnectUI();
        yield return www.SendWebRequest();

        // Success here only means the request got through; the reply body is not read.
        if (www.isNetworkError || www.isHttpError) {
            HandleError(www);
            Callback(false);
        } else {
            Callback(true);
        }
        HideConnectUI();
    }


    // 支付操作
    public void Pay(float money, Action<bool, string> Callback) {
        // Passes null as the token, which IEPay does not read.
        StartCoroutine(IEPay(money, null, Callback));
    }
    /// <summary>
    /// IEPay - 支付处理的协程
    /// </summary> 
    /// <param name="money">充值额度</param> 
    /// <param name="token">合法凭证</param> 
    /// <returns></returns> 
    IEnumerator IEPay(float money, object token, Action<bool, string> Callback) {
        string url = URL_Pay;
        url += ("?gamerid=" + RequestToken);
        url += ("&money=" + money.ToString());
        Debug.Log(url);
        UnityWebRequest www = UnityWebRequest.Get(url);
        ShowConnectUI();
        yield return www.SendWebRequest();

        // On transport success the raw reply text is passed on with true, whatever it contains.
        if (www.isNetworkError || www.isHttpError) {
            HandleError(www);
            Callback(false, "");
        } else {
            string result = www.downloadHandler.text;
            DebugTest.Log(result);
            Callback(true, result);
        }
        HideConnectUI();
    }

    // 支付日志记录
    public void SavePayResultLog(float money) {
        // Fire and forget: the request is not yielded, so its result is not observed and no
        // connecting UI is shown.
        UnityWebRequest.Get(string.Format("{0}?gamerid={1}&money={2}", URL_SayPayLog, RequestToken, money)).SendWebRequest();
    }

    /// <summary>
    /// ISavePayLog 支付日志保存
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    IEnumerator ISavePayLog(string url) {
        UnityWebRequest www = UnityWebRequest.Get(url);
        ShowConnectUI();
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError) {
            HandleError(www);
        } else {
            Debug.Log(www.downloadHandler.text);
        }
    }

    // 商品市场登陆 Api/Login
    IEnumerator IELogin(object token, Action<JsonData> Callback) {
        string url = URL_Login;
        url += ("?gamerid=" + RequestToken);
        // Sends the running application version along with the gamer id.
        url += "&version="; url += Application.version;
        Debug.Log(url);
        UnityWebRequest www = UnityWebRequest.Get(url);
        ShowConnectUI();
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError) {
            HandleError(www);
        } else {
            string result = www.downloadHandler.text;
            Debug.Log(result);
            JsonData jd = JsonMapper.ToObject(result);
            Callback(jd);
        }

        HideConnectUI();
    }

    // 商市市场登陆 Api/Login (Steam版)
    public void LoginSteam(Action<JsonData> Callback, string ticket) {
        StartCoroutine(IELoginSteam(Callback, ticket));
    }
    /// <summary>
    /// Posts the Steam ticket as a form field and stores the returned token in
    /// MarketRequestSteam.token.
    /// </summary>
    IEnumerator IELoginSteam(Action<JsonData> Callback, string ticket) {
        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("ticket", ticket));

        UnityWebRequest www = getPostRequest(URL_Login, formData, true);
        ShowConnectUI();
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError) {
            HandleError(www);
        } else {
            string result = www.downloadHandler.text;
            JsonData jd = JsonMapper.ToObject(result);
            MarketRequestSteam.token = (jd["token"].ToString());
        }
        yield return null;
    }

    /// <summary>
    /// Parses the response body into a LitJson tree, which throws on text that is not valid JSON.
    /// </summary>
    JsonData HandleData(UnityWebRequest www) {
        string datas = www.downloadHandler.text;
        JsonData data = JsonMapper.ToObject(datas);

        return data;
    }

    public void GetGamerProduct(Action<MarketProduct[]> Callback) {
        StartCoroutine(IEGetGamerProductList(Callback));
    }

    /// <summary>
    /// Sort flags are added only when positive and are always sent as 1. Example: timersorttype 2,
    /// sorthottype 0 and category "0,2" append
    /// &amp;productname=...&amp;timersorttype=1&amp;category=0,2.
    /// </summary>
    string FixSearchUrl(string url, string pname, int timersorttype, int sorthottype, string categorymask) {
        url += "&productname="; url += (pname);
        if (timersorttype > 0) {
            url += "&timersorttype="; url += (1);
        }
        if (sorthottype > 0) {
            url += "&sorthottype="; url += (1);
        }
        url += "&category="; url += categorymask;
        return url;
    }
}

public class MarketRequestSteam : SingletonBehaviour<MarketRequestSteam> {
    /// <summary>
    /// Shared login token, empty until LoginSteam stores one.
    /// </summary>
    public static string token = "";
}
