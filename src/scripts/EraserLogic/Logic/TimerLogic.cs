/*
 * Shows a countdown ring that drains over GameTime seconds once the storyteller-done event
 * arrives. A disc mesh is built once at Start, and as progress falls from 1 to 0 the mesh keeps
 * only a leading share of its triangles. When progress reaches AudioDiscounterBoard, OnSoundStart
 * fires once; at zero, OnFailGame fires and the countdown stops. Restart refills the ring and
 * re-arms the sound, and stop halts the countdown and passes the ring object to OnStopGame.
 */
using System.Collections.Generic;

using static GEvents;
using UnityEngine;

//-----------------------------------------------------------------------------

[ComponentDescription(Name = "Timer Logic", WorkingScene = "scene-04")]
[UserComponent("Комментарий сценарию")]
public class TimerLogic : ComponentBase {
  [UserProperty("Время всей игры")]
  public float GameTime;
  [UserProperty("Границна показа появления анимации стола")]
  public float AudioDiscounterBoard;

  public Material TimerMaterial;
  public Texture2D TimerTexture;
  public int Segments;
  public Transform BaseRing;

  public EventPoint OnFailGame = new EventPoint();
  public EventPoint OnSoundStart = new EventPoint();
  public EventPoint OnStopGame = new EventPoint();

  // Private
  private List<int> m_indices;
  private float m_progress = 1f;
  private bool m_isStarted;
  private bool m_soundStarted;
  private Mesh m_mesh;
  private GameObject m_changedRing;
  //-----------------------------

  private void Start() {
    // Half the texture width is passed as the disc size, so the ring is sized in texture pixels.
    GeomUtils.MeshData md = GeomUtils.CreateDiscXYMeshData(this.TimerTexture.width * 0.5f, this.Segments);

    this.m_changedRing = new GameObject("changeRing", typeof(MeshFilter), typeof(MeshRenderer));
    m_changedRing.transform.position = BaseRing.transform.position;
    // The y scale of -1 mirrors the ring vertically.
    m_changedRing.transform.localScale = new Vector3(1,-1,1);
    MeshFilter mf = m_changedRing.GetComponent<MeshFilter>();
    mf.mesh = md.MakeMesh();
    
    MeshRenderer mr = m_changedRing.GetComponent<MeshRenderer>();
    if( mr != null ) {
      mr.material = TimerMaterial;
      mr.material.color = Color.white;
      mr.material.mainTexture = TimerTexture;
    }

    // A full copy of the triangle indices; each progress change shows a prefix of it.
    this.m_indices = new List<int>(md.triIndices);
    this.m_mesh = mf.mesh;
  }

  [EventHandler]
  private void OnMashaHided(Page.StartTellerIsDone ev) {
    this.StartTimer();
  }

  private void StartTimer() {
    m_isStarted = true;
  }

  private void Update() {
    if (!this.m_isStarted)
      return;

    if (this.m_progress > 0f) {
      // Progress falls by deltaTime / GameTime each frame, so with GameTime 60 the ring empties in
      // one minute.
      this.SetProgress(this.m_progress - Time.deltaTime * (1 / GameTime));
      // AudioDiscounterBoard is a fraction of the full ring; 0.25 fires the sound when a quarter
      // of the time is left.
      if (this.m_soundStarted == false && this.m_progress <= this.AudioDiscounterBoard) {
        this.OnSoundStart.Raise(gameObject);
        this.m_soundStarted = true;
      }
      return;
    }

    // Reached on the first frame after progress has hit zero.
    OnFailGame.Raise(gameObject);
    m_isStarted = false;
  }

  private void SetProgress(float value) {
    float progress = Mathf.Clamp01(value);
    if (this.m_progress != progress) {
      this.m_progress = progress;

      // The triangle count is rounded up, so any progress above zero still draws something. With
      // 100 triangles, progress 0.234 keeps ceil(23.4) = 24 triangles, i.e. 72 indices.
      int triangleCount = this.m_indices.Count / 3;
      this.m_mesh.triangles = this.m_indices.GetRange(0, Mathf.CeilToInt(triangleCount * this.m_progress) * 3).ToArray();
    }
  }

  [EventHandler]
  private void OnRestartGame(ActionRestartGame.RestartGame ev) {
    m_soundStarted = false;

    this.SetProgress(1);
    // SetProgress skips the mesh update when progress already equals 1, so the full triangle list
    // is also set directly here.
    this.m_mesh.triangles = this.m_indices.GetRange(0, Mathf.CeilToInt(this.m_indices.Count / 3 * this.m_progress) * 3).ToArray();
  }

  [EventHandler]
  private void OnStoppedGame(ActionStopGame.StopGame ev) {
    this.m_isStarted = false;
    this.m_soundStarted = false;

    OnStopGame.Raise(this.m_changedRing);
  }
}
