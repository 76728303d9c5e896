/*
 * Keeps the PS4 save-slot settings: a slot name and user ID whose setters null the cached ZipFile
 * in _currentSlot whenever a different value is assigned. It also holds fields for save, load and
 * delete callbacks, pending file names and a byte buffer.
 */
using UnityEngine;
using System;
using Ionic.Zip;
using System.Xml.Serialization;
using Ionic.Crc;
using SaveSystem;

namespace SaveSystem {
public class PS4SaveManager
{
	public string iconPathWithinUnity = "Media/StreamingAssets/SaveIcon.png";

    public string SlotName{ get { return _slotName; } set {if (value != _slotName) _currentSlot = null;  _slotName = value;}}
    private string _slotName = "unitySaveGames";

    public int UserID{ get { return _userID; } set { if (value != _userID) _currentSlot = null;  _userID = value; }}
    private int _userID;

    public bool IsBusy()
    {
        // Returns false in every case, so callers never see an operation in progress.
        return false;
    }

    private Action<SaveManager.ERRORS> OnSave;
    private Action<XmlData, SaveManager.ERRORS> OnLoad;
    private Action<object, SaveManager.ERRORS> OnObjectLoad;
    private XmlSerializer genericTypeSerializer;
    private Action<SaveManager.ERRORS> _deleteFileDelegate;
    private string _currFileName;
    private string _checkFileName;
    private string _deleteFileName;


    byte[] _cachedBuffer;
    ZipFile _currentSlot;
}

}
