/*
 * User settings that are mirrored to and from the static GM fields and stored unencrypted as
 * MsgPack in config.bin under GM.getSavePath(). save first copies the current GM values in with
 * setFromGM. load reads the file and pushes the result out with setToGM. It falls back to
 * constructor defaults when the file is missing, cannot be read or does not unpack. setToGM also
 * normalizes the language name before other code sees it.
 */
using UnityEngine;
using System.Collections.Generic;

public class configSetting       {
	public List<int>		option = new List<int>();
	public List<string>		message = new List<string>();
	public bool				shadow;
	public bool				sound;
	public float			bgmVolume;
	public float			seVolume;
	public bool				viewRotMode;
	public bool				gravestoneMSG;
	public int				CACHEMAX;
	public bool				worlddata;
	public string			SERVERLANGUAGE;
	public string			LANGUAGE;
	public bool				spData;



	/// <summary>
	/// Sets the default values. When GM.CHINESEREVIEW is set, constructing an instance also
	/// overwrites GM.LANGUAGE, so every default object that load creates has that side effect.
	/// </summary>
	public configSetting() {
		spData = true;
		shadow = true;
		sound = true;
		bgmVolume = 0.5f;
		seVolume = 0.5f;
		viewRotMode = true;
		gravestoneMSG = true;
		CACHEMAX = 30;
		worlddata = false;
		SERVERLANGUAGE = GM.SYSYTEMLANGUAGE;
		LANGUAGE = GM.SYSYTEMLANGUAGE;
		if (GM.CHINESEREVIEW) {
			GM.LANGUAGE = "简体中文";
		} else {
			option = new List<int> ();
			message = new List<string> ();
		}
	}

	public void setToGM(configSetting loaddata) {
		GM.shadow = loaddata.shadow;
		GM.sound = loaddata.sound;
		GM.bgmVolume = loaddata.bgmVolume;
		GM.seVolume = loaddata.seVolume;
		GM.viewRotMode = loaddata.viewRotMode;
		GM.gravestoneMSG = loaddata.gravestoneMSG;
		GM.worlddata = loaddata.worlddata;
		GM.CACHEMAX = loaddata.CACHEMAX;
		GM.SERVERLANGUAGE = loaddata.SERVERLANGUAGE;
		GM.LANGUAGE = loaddata.LANGUAGE;
		GM.spData = loaddata.spData;

		// With GM.CHINESEREVIEW set, the language is forced regardless of the stored value.
		// Otherwise the listed names pass through, "Chinese" is renamed to the simplified-Chinese
		// name, and anything else, including null, becomes "English".
		if (GM.CHINESEREVIEW) {
			GM.LANGUAGE = "简体中文";
		} else {

			switch (GM.LANGUAGE) {
			case "简体中文":
				break;
			case "Japanese":
				break;
			case "Chinese":
				GM.LANGUAGE = "简体中文";
				break;
			case "繁体中文":
				break;
			case "German":
				break;
			case "French":
				break;
			case "Russian":
				break;
			case "Spanish":
				break;
			case "Korean":
				break;
			default:
				GM.LANGUAGE = "English";
				break;
			}
		}
	}

	public void setFromGM() {
		shadow = GM.shadow;
		sound = GM.sound;
		bgmVolume = GM.bgmVolume;
		seVolume = GM.seVolume;
		viewRotMode = GM.viewRotMode;
		gravestoneMSG = GM.gravestoneMSG;
		worlddata = GM.worlddata;		
		CACHEMAX = GM.CACHEMAX;
		SERVERLANGUAGE = GM.SERVERLANGUAGE;
		LANGUAGE = GM.LANGUAGE;
		spData = GM.spData;
	}

	/// <summary>
	/// The directory is created outside the try, so a failure there propagates to the caller. Only
	/// IO errors from the write return false.
	/// </summary>
	public bool		save() {
		setFromGM ();
		string path = GM.getSavePath ();
		MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker ();
		byte[] data = packer.Pack (this);
			if (!System.IO.Directory.Exists (path)) {
				System.IO.Directory.CreateDirectory (path);
			}
		try {

			System.IO.File.WriteAllBytes(path + "config.bin",data);
			Debug.Log ("<color=red>CONFIG SAVE " + path +"</color>");
		} 
		catch (System.IO.IOException e) {
			Debug.LogError (e.Message);
			return false;
		} 
		return true;
	}

	public void load() {
		MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker ();
		string path = GM.getSavePath () + "config.bin";
		// Created up front so that every early return can apply defaults through setToGM.
		configSetting data = new configSetting ();

		if (!System.IO.File.Exists (path)) {
			setToGM (data);
			return;
		}

		byte[] key;
		try {
			key = System.IO.File.ReadAllBytes(path);
		} 
		catch (System.IO.IOException e) {
			setToGM(data);
			Debug.LogError (e.Message);
			return;
		} 
		catch 
		{
			setToGM(data);
			return;
		}

		// A file that fails to unpack is silently replaced by defaults rather than reported.
		try {
			data = packer.Unpack<configSetting> ( key );
		}
		catch {
			data = new configSetting();

		}
		setToGM (data);
		Debug.Log ("<color=red>LOAD CONFIG DONE:</color>");
	}

}
