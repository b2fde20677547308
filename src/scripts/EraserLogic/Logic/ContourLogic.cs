/*
 * Drives one erasable contour. While a touch that began on it keeps moving, the Clipping object's
 * y scale shrinks in proportion to drag speed; once the drag pauses or lifts, it grows back at
 * SpeedRestore up to 1. At a scale of 0.01 or below the contour disables its collider and reports
 * IsTrue to the Eraser object. Base speed, pitch bounds and the two shared sounds arrive by
 * SendMessage from LasticLogic's Start, and the touch handlers divide by the base speed and use
 * both sounds.
 */
using System.Collections;
using System.Collections.Generic;

using static GEvents;
using UnityEngine;

//-----------------------------------------------------------------------------

[ComponentDescription(Name = "Contour Logic", WorkingScene = "scene-04")] 
public class ContourLogic : ComponentBase {
  // Public
  public GameObject Eraser;
  public GameObject Clipping;
  public bool IsTrue;
  public float SpeedErased;
  public float SpeedRestore;

  // Private
  private bool m_erasing;
  /// <summary>
  /// True from a touch on this contour until the touch ends or the contour finishes.
  /// </summary>
  private bool m_lasticStarted;
  /// <summary>
  /// True while the drag is moving; Update restores the contour only while it is false.
  /// </summary>
  private bool m_lasticMoved;
  /// <summary>
  /// Set once a still frame starts the half-second WaitForReturned coroutine, so only one runs per
  /// pause.
  /// </summary>
  private bool m_waitForReturned;
  /// <summary>
  /// Time of the previous touch update, used to turn each delta into a speed.
  /// </summary>
  private float m_timer;
  private float m_baseSpeed;
  private float m_currentSpeed;

  /// <summary>
  /// x is the lowest and y the highest pitch allowed for the erasing sound.
  /// </summary>
  private Vector2 m_boardPitch = Vector2.zero;

  private bool m_stopGame;
  private SoundSource2 m_erasingSound;
  private SoundSource2 m_returnedSound;
  //-----------------------------------------------------------------------------

  private void Start() {
    // A touchable and a message action are added at runtime, so a touch on this object's collider
    // calls Touch by name.
    CTouchable touchable = base.gameObject.AddComponent<CTouchable>();
    ActionUnityMessage message = base.gameObject.AddComponent<ActionUnityMessage>();
    message.TargetObject = base.gameObject;
    message.MethodName = "Touch";

    touchable.OnTouch.AttachedActions.Add(message);
  }

  private void SetBaseSpeed(float speed) {
    this.m_baseSpeed = speed;
  }

  private void SetPitchBoard(Vector2 param) {
    this.m_boardPitch = param;
  }

  private void SetSoundSource(KeyValuePair<SoundSource2, SoundSource2> param) {
    this.m_erasingSound = param.Key;
    this.m_returnedSound = param.Value;
  }

  /// <summary>
  /// Ends any erasing in progress, silences both sounds and disables the collider, which also stops
  /// Update from restoring.
  /// </summary>
  private void FailedGame() {
    this.m_lasticStarted = false;
    this.m_lasticMoved = false;

    this.m_erasingSound.GetParametersControl().Pitch = 0f;
    this.m_returnedSound.GetParametersControl().Pitch = 0f;

    base.collider.enabled = false;
  }

  private void Touch() {
    m_lasticStarted = true;
    m_lasticMoved = false;
    m_waitForReturned = false;
    m_timer = Time.time;
  }

  [EventHandler]
  private void OnTouchUpdate(InputEvents.TouchUpdated ev) {
    if(m_lasticStarted) {
      // Speed is delta length per second since the previous update; an update in the same frame as
      // the last one gives zero instead of dividing by zero.
      if(Time.time > m_timer)
        m_currentSpeed = ev.Delta.magnitude / (Time.time - m_timer);
      else
        m_currentSpeed = 0;

      m_timer = Time.time;

      if (ev.Delta.magnitude > 0) {
        m_lasticMoved = true;
        m_waitForReturned = false;
        StopAllCoroutines();

        // Pitch is speed relative to m_baseSpeed, clamped to the pitch bounds. Speed 300 with base
        // 200 gives 1.5, cut to 1.4 if the bounds are (0.8, 1.4).
        float pitchValue = this.m_currentSpeed / this.m_baseSpeed;
        if (pitchValue < this.m_boardPitch.x) {
          pitchValue = this.m_boardPitch.x;
        }
        else if (pitchValue > this.m_boardPitch.y) {
          pitchValue = this.m_boardPitch.y;
        }

        this.m_erasingSound.GetParametersControl().Pitch = pitchValue;
        this.m_returnedSound.GetParametersControl().Pitch = 0f;

        // The shrink scales with both speed ratio and frame time: SpeedErased 0.5, ratio 1.5 and
        // deltaTime 0.02 lower scale y by 0.015.
        this.ChangeErasing(-(SpeedErased * this.m_currentSpeed / m_baseSpeed) * Time.deltaTime);
        this.CheckErasingState();
      }
      else {
        this.m_erasingSound.GetParametersControl().Pitch = 0f;
        if(!m_waitForReturned) {
          m_waitForReturned = true;
          StartCoroutine(this.WaitForReturned());
        }
      }
    }
  }


  /// <summary>
  /// After half a second without movement, the return sound starts if the contour is partly erased,
  /// and clearing m_lasticMoved lets Update restore it. Any movement before then stops this
  /// coroutine through StopAllCoroutines.
  /// </summary>
  private IEnumerator WaitForReturned() {
    yield return new WaitForSeconds(0.5f);

    if (this.Clipping.transform.localScale.y < 1.0f) {
      this.m_returnedSound.GetParametersControl().Pitch = 1f;
    }

    this.m_lasticMoved = false;
  }

  [EventHandler]
  private void OnTouchEnd(InputEvents.TouchEnded ev) {
    if (this.m_lasticStarted == false) {
      return;
    }

    this.m_lasticStarted = false;
    this.m_currentSpeed = 0f;
    this.m_erasingSound.GetParametersControl().Pitch = 0f;
    // A contour whose collider is off gets no return sound.
    if( this.collider.enabled == true ) {
      if (this.Clipping.transform.localScale.y < 1.0f) {
        this.m_returnedSound.GetParametersControl().Pitch = 1f;
      }
    }

    this.m_lasticMoved = false;
  }

  private void Update() {
    if(!collider.enabled)
      return;

    // Restoring happens only when no drag is moving it and it is not yet full.
    if (!m_lasticMoved) {
      if (this.Clipping.transform.localScale.y < 1.0f)
        ChangeErasing(SpeedRestore * Time.deltaTime);
    }
  }

  /// <summary>
  /// Refills the contour, re-enables the collider and silences both sounds for a new round.
  /// </summary>
  [EventHandler]
  private void OnRestartGame(ActionRestartGame.RestartGame ev) {
    Clipping.transform.localScale = Vector3.one;
    m_currentSpeed = 0f;
    m_lasticStarted = false;
    m_lasticMoved = false;
    collider.enabled = true;
    this.m_erasingSound.GetParametersControl().Pitch = 0f;
    this.m_returnedSound.GetParametersControl().Pitch = 0f;
  }

  /// <summary>
  /// Adds value to the clip's y scale, capping it at 1 and silencing the return sound once it is
  /// full. There is no lower clamp, so the final erasing step can take it below zero.
  /// </summary>
  private void ChangeErasing(float value) {
    Vector3 clippingScale = Clipping.transform.localScale;
    clippingScale.y += value;
    if(clippingScale.y > 1) {
      this.m_returnedSound.GetParametersControl().Pitch = 0f;
      clippingScale.y = 1;
    }
    Clipping.transform.localScale = clippingScale;
  }

  private void CheckErasingState() {
    // At 0.01 or below the contour counts as erased. SendMessage then calls ContourEraseComplete
    // on the Eraser object, which LasticLogic implements.
    if(Clipping.transform.localScale.y <= 0.01f) {
      collider.enabled = false;
      this.m_lasticStarted = false;
      this.m_erasingSound.GetParametersControl().Pitch = 0f;
      this.m_returnedSound.GetParametersControl().Pitch = 0f;

      this.Eraser.SendMessage("ContourEraseComplete", this.IsTrue);
    }
  }
}
