/*
 * Serializable PDA message holding localized header, body, objective line and voiceover, shown
 * through PDAManager.
 */
using System;
using UnityEngine;

[Serializable]
public class PDAMessage {
  public LocalizationKey Header;

  public LocalizationKey Message;

  public LocalizationKey ObjectiveLine;

  public AudioClip Voiceover;

  public PDAMessage() {
    // The default header is the objective-updated key.
    Header = new LocalizationKey("MISSION_HUD_OBJECTIVE_UPDATED");
  }

  public PDAMessage(LocalizationKey header, LocalizationKey message, LocalizationKey objectiveLine, AudioClip voiceover, bool eventOnHide) {
    Header = header;
    Message = message;
    ObjectiveLine = objectiveLine;
    Voiceover = voiceover;
  }

  /// <summary>
  /// Same default header as the parameterless constructor.
  /// </summary>
  public PDAMessage(LocalizationKey message, LocalizationKey objectiveLine, AudioClip voiceover) {
    Header = new LocalizationKey("MISSION_HUD_OBJECTIVE_UPDATED");
    Message = message;
    ObjectiveLine = objectiveLine;
    Voiceover = voiceover;
  }

  /// <summary>
  /// Objective.Set calls this only when ObjectiveLine is set.
  /// </summary>
  public void Show() {
    Singleton<PDAManager>.Instance.Show(Header, Message, ObjectiveLine, Voiceover);
  }
}
