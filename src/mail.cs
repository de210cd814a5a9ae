using UnityEngine;
using LitJson;

/// <summary>
/// パケットのデータタイプ
/// </summary>
public class mail{

    /// <summary>
    /// メッセージのid
    /// </summary>
    public int id;

    /// <summary>
    /// メールのタイプ
    /// 0 ... 全員配布
    /// 100 ... 全員へのリワード付き配布
    /// 200 ... 全員へのリワード付き配布　ビットコイン
    /// 1 ... 回収型
    /// 2 ... キャンセル可
    /// 2xx ... BTC依頼
    /// 3 ... sol
    /// 300...fgb記念
    /// 4 ... spv
    /// </summary>
    public int kind;

    /// <summary>
    /// メールの本文
    /// </summary>
    public string message;

    /// <summary>
    /// kind follows the code table listed on the field.
    /// </summary>
    public mail(int id, int kind, string message){
        this.id = id;
        this.kind = kind;
        this.message = message;
    }
}
