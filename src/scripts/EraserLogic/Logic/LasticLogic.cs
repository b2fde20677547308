/*
 * At Start, configures every object in Contours by SendMessage, using SpeedBasePC on a Windows
 * player and SpeedBaseIOS on any other platform. Each contour's completion report becomes
 * OnProgress for a correct contour or OnFail for a wrong one. FailedGame forwards the failure to
 * all contours, which lock themselves.
 */
using System.Collections.Generic;

using static GEvents;
using UnityEngine;

//-----------------------------------------------------------------------------

[UserComponent("Комментарий сценарию")]
[ComponentDescription(Name = "Eraser Logic",  WorkingScene = "scene-04")] 
[RequireComponent(typeof(AutoSubscriber))]
public class LasticLogic : ComponentBase {
  [UserProperty("Базовая скоростьстирания для платформ PC")]
  public float SpeedBasePC;
  [UserProperty("Базовая скоростьстирания для платформ iOS")]
  public float SpeedBaseIOS;
  [UserProperty("Нижняя граница Pitch'а для звука стирания")]
  public float LowerPitchLasticSound;
  [UserProperty("Верхняя граница Pitch'а для звука стирания")]
  public float UpperPitchLasticSound;

  public GameObject[] Contours;
  public SoundSource2 ErasingSound;
  public SoundSource2 ReturnedSound;
  public EventPoint OnProgress = new EventPoint();
  public EventPoint OnFail = new EventPoint();
  //-----------------------------

  private void Start() {
    float speedBase = 0f;
    // Only a Windows player build counts as PC; the editor and every other platform use the iOS
    // speed.
    if (Application.platform == RuntimePlatform.WindowsPlayer) {
      speedBase = this.SpeedBasePC;
    }
    else {
      speedBase = this.SpeedBaseIOS;
    }

    foreach( GameObject contour in this.Contours ) {
      contour.SendMessage("SetBaseSpeed", speedBase);
      // Packed as x = lower and y = upper bound, the order ContourLogic clamps with.
      contour.SendMessage("SetPitchBoard", new Vector2(LowerPitchLasticSound, UpperPitchLasticSound));
      contour.SendMessage("SetSoundSource", new KeyValuePair<SoundSource2, SoundSource2>(this.ErasingSound, this.ReturnedSound));
    }
  }

  private void FailedGame() {
    foreach( GameObject contour in this.Contours ) {
      contour.SendMessage("FailedGame");
    }
  }

  private void ContourEraseComplete(bool isTrue) {
    if (isTrue == true) {
      OnProgress.Raise(gameObject);
    }
    else {
      OnFail.Raise(gameObject);
    }
  }
}
