/*
 * Base class for data saved as encrypted files: ObjectPacker packs the whole object,
 * Crypt.AES.EncryptAESLocal encrypts it, and the bytes go to base + getName() + "/" + filename +
 * ".bin". The base is GM.getPath() for normal saves and GM.getCashPath() for the cache. load and
 * loadFromCash read and decrypt the same path and return raw bytes, leaving unpacking to the
 * caller. prefix, dateMake and any override name must equal their values at save time, or the
 * folder is not found.
 */
using System;
using System.IO;
using MsgPack;
using UnityEngine;
using UnityEngine.UI;
/*
    ローカルIOのための基底クラスです

    filename:保存するファイル名
    dateMake:保存者が作成日時を設定
    dateModify:保存者が変更日時を設定
    prefix:作者君

*/

public class _localIO
{
    /// <summary>
    /// Name of the file inside the folder, without the .bin extension.
    /// </summary>
    public string filename;

    public long dateMake;//ファイル作成日
    public long dateModify;//最終変更日

    /// <summary>
    /// First part of the folder name, set by setPrefix.
    /// </summary>
    public string prefix;

    [NonSerialized]
    private string overrideName;//フォルダ名の一時的な上書き（保存されない）

    /// <summary>
    /// A non-empty name replaces the folder name for save, load and delete; null or empty restores
    /// the default.
    /// </summary>
    public void SetOverrideName(string name)
    {
        overrideName = name;
    }

    public void setPrefix()
    {
        prefix = getPrefix();

    }

    /// <summary>
    /// Builds five random ASCII letters: Range(0,26) gives an offset of 0 to 25 and Range(0,2)*32
    /// adds 0 or 32 before 65, so offset 3 gives 'D' (68) or 'd' (100).
    /// </summary>
    public string getPrefix()
    {
        string str = "";

        for (int i = 0; i < 5; i++)
        {
            str += ((char)(UnityEngine.Random.Range(0, 26) + UnityEngine.Random.Range(0, 2) * 32 + 65)).ToString();
        }

        return str;
    }

    /*
	キャッシュに保存する
	*/
    public bool saveCache()
    {
        return save(GM.getCashPath());
    }


    /*
        データを保存する
    */
    public bool save()
    {
        return save(GM.getPath());

    }

    /// <summary>
    /// Same as save(): the callers give no sign of what tempEmpty changes, so it changes nothing.
    /// </summary>
    public bool save(bool tempEmpty)
    {
        return save();
    }

    /// <summary>
    /// dateModify is stamped before packing so the file holds it. path is joined to the folder name
    /// directly, so it must end with a separator; only IOException is caught and returns false.
    /// </summary>
    public bool save(string path)
    {
        //保存時間
        dateModify = timeUtil.getUnixTime(System.DateTime.Now);

        ObjectPacker op = new ObjectPacker();
        Crypt.AES aes = new Crypt.AES();
        byte[] outs = aes.EncryptAESLocal(op.Pack(this));


        try
        {
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
            if (!Directory.Exists(path + getName())) Directory.CreateDirectory(path + getName());
            File.WriteAllBytes(path + getName() + "/" + filename + ".bin", outs);
        }
        catch (IOException e)
        {
            Debug.LogError(e.Message);
            return false;
        }
        Debug.Log("save " + path + getName() + "/" + filename + ".bin");
        return true;

    }


    /// <summary>
    /// Returns null when the read fails for any reason; decryption runs outside the try.
    /// </summary>
    public byte[] load()
    {
        Crypt.AES aes = new Crypt.AES();
        string _localPath = GM.getPath();
        byte[] _file;

        try
        {
            _file = File.ReadAllBytes(_localPath + getName() + "/" + filename + ".bin");
        }
        catch (IOException e)
        {
            Debug.LogError(e.Message);
            return null;
        }
        catch
        {
            return null;
        }
        return aes.DecryptAESLocal(_file);

    }

    /// <summary>
    /// Same as load but reads from the cache path, and logs that path first.
    /// </summary>
    public byte[] loadFromCash()
    {
        Crypt.AES aes = new Crypt.AES();
        string _localPath = GM.getCashPath();
        byte[] _file;

        try{
            Debug.Log(_localPath + getName() + "/" + filename + ".bin");            
            _file = File.ReadAllBytes(_localPath + getName() + "/" + filename + ".bin");
        }
        catch (IOException e)
        {
            Debug.LogError(e.Message);
            return null;
        }
        catch
        {
            return null;
        }

        return aes.DecryptAESLocal(_file);

    }

    /// <summary>
    /// The folder is the name given to SetOverrideName if any, else prefix alone while dateMake is
    /// 0, otherwise prefix followed by the digits of dateMake. Both must match the values used at
    /// save time, or the file is not found.
    /// </summary>
    public string getName()
    {
        if (!string.IsNullOrEmpty(overrideName)) return overrideName;
        string tt = dateMake.ToString();

        if (tt == "0") return prefix;

        return prefix + tt;

    }

    /*
	キャッシュから削除する
	*/
    public bool deleteCache()
    {
        return delete(GM.getCashPath());
    }

    /*
        データを削除する
    */
    public bool delete()
    {
        return delete(GM.getPath());

    }
    /// <summary>
    /// Deletes each file in the folder, then the folder without recursion; a subfolder or any
    /// failure returns false, and files deleted before the failure stay deleted.
    /// </summary>
    public bool delete(string path)
    {
        try
        {
            foreach (string fn in Directory.GetFiles(path + getName(), "*.*"))
            {
                File.Delete(fn);
            }

            Directory.Delete(path + getName(), false);
        }
        catch (IOException e)
        {
            Debug.LogError(e.Message);
            return false;
        }
        catch
        {
            return false;
        }

        return true;

    }


}
