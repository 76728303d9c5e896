/*
 * Deserializes XML save data from bytes, decrypting it first when EncryptFiles is set, and records
 * which DLC app ids Steam reports as installed. DLC checking starts in OnEnable, either at once or
 * after a coroutine waits for Steam to initialize.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using SaveSystem;
using Steamworks;
using UnityEngine;

namespace GoldDiggerS {
  public class SaveManager : global::SaveSystem.SaveManager {
    public static List<uint> UserDLCAppId = new List<uint>();

    /// <summary>
    /// Any failure, including a bad key or malformed XML, yields default(T), so callers get null
    /// for reference types instead of an exception.
    /// </summary>
    public static T LoadBytes<T>(byte[] bytes) {
      try {
        var xmlSerializer = new XmlSerializer(typeof(T));
        if (EncryptFiles) {
          var bytes2 = Encoding.BigEndianUnicode.GetBytes("KEY_HERE");
          using (Stream stream = new MemoryStream(bytes)) {
            // The XML serializer reads plaintext straight from the decrypting stream.
            using (var cryptoStream = new CryptoStream(stream, new RijndaelManaged().CreateDecryptor(bytes2, bytes2), CryptoStreamMode.Read)) {
              return (T) xmlSerializer.Deserialize(cryptoStream);
            }
          }
        }

        using (Stream stream2 = new MemoryStream(bytes)) {
          return (T) xmlSerializer.Deserialize(stream2);
        }
      } catch {
        return default(T);
      }
    }

    public static void CheckDLC() {
      List<uint> list = new List<uint>();
      list.Add(0U);
      try {
        foreach (uint current in list) {
          // The Contains check keeps UserDLCAppId free of duplicates when CheckDLC runs more than
          // once.
          if (SteamApps.BIsDlcInstalled(new AppId_t(current)) && !UserDLCAppId.Contains(current)) {
            if (Debug.isDebugBuild) {
              Debug.Log("User has DLC: " + current);
            }

            UserDLCAppId.Add(current);
          }
          else {
            if (Debug.isDebugBuild) {
              Debug.Log("User dont have DLC: " + current);
            }
          }
        }
      } catch (Exception ex) {
        Debug.LogError(ex.ToString());
      }
    }

    public void OnEnable() {
      if (SteamManager.Initialized) {
        CheckDLC();
        return;
      }

      StartCoroutine(CheckDLCCor());
    }

    private System.Collections.IEnumerator CheckDLCCor() {
      while (!SteamManager.Initialized) {
        // A real-time wait keeps polling even while Time.timeScale is zero, such as in a paused
        // menu.
        yield return new WaitForSecondsRealtime(1f);
      }

      CheckDLC();
    }
  }
}
