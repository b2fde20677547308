/*
 * Plays a memory game of matching face-down card pairs. Start builds two cells per texture at
 * layout positions, assigns the images in shuffled order and turns every card to its back. A touch
 * picks one of this object's child cells through the picking event and flips it over one second;
 * when the flip ends it looks for another open cell in the list. A mismatched pair is flipped
 * back, while a matched pair adds progress, is hidden in the HowHide style and removed from the
 * list, and an empty list ends the game. m_cellsInProcess limits how many cards can be in flight.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;



[RequireComponent(typeof(AutoSubscriber))]
public class MemoryGame : MonoBehaviour
{
	public enum HideType
	{
		Fade = 0,
		Scale,
		DoNothing
	}

	public Material CellMaterial;
	public Texture BacksideTexture;
	public List<Texture> Textures;

	public SoundSource2 SoundPick;
	public SoundSource2 SoundGood;
	public SoundSource2 SoundWrong;

	public HideType HowHide = HideType.Scale;

	[Serializable]
	public class LayoutSetting
	{
		public Vector2   CellSize = new Vector2(100, 100);
		public WorldRect GameRect = new WorldRect( -500, 300, 1000, 600);
		public float     HSpace = 10;
		public float     VSpace = 10;
	};
	public LayoutSetting Layout = new LayoutSetting();

	/// <summary>
	/// Incremented for each card that starts opening and reduced by two once a pair is judged;
	/// touches are ignored while it is above one.
	/// </summary>
	int m_cellsInProcess = 0;

	class Cell
	{
		public Texture Image;
		public GameObject CellObject;
		public bool IsOpening;

		public void ForceBackSide()
		{
			CellObject.transform.rotation = Quaternion.Euler(0, 180, 0);
		}

		/// <summary>
		/// Exact compare on the y angle; the flip ends with p clamped to 1, so Lerp lands exactly
		/// on 0 and the test holds once the flip is over.
		/// </summary>
		public bool IsOpened
		{
			get
			{
				return CellObject.transform.rotation.eulerAngles.y == 0;
			}
		}

		/// <summary>
		/// p grows by frame time, so a flip always takes about one second; halfway through, 180 to
		/// 0 gives 90 degrees.
		/// </summary>
		IEnumerator  Rotate_Routine(float from, float to, Action f)
		{
			float p = 0.0f;
			do
			{
				yield return null;
				p += Time.deltaTime;
				if (p > 1)
				{
					p = 1;
				}
				CellObject.transform.rotation = Quaternion.Euler(0, Mathf.Lerp(from, to, p), 0);
			} while (p < 1);

			if (f != null)
			{
				f();
			}
		}

		public void Open(MonoBehaviour host, Action f)
		{
			// Does nothing for an already open card, so the callback does not run for it either.
			if (!IsOpened)
			{
				host.StartCoroutine(Rotate_Routine(180, 0, f));
			}
		}
		public void Close(MonoBehaviour host, Action f)
		{
			host.StartCoroutine(Rotate_Routine(0, 180, f));
		}


		IEnumerator HideByFade_Routine(MonoBehaviour host)
		{
			// Each renderer's material accessor yields that cell's own material instance, so the
			// fade affects only this cell.
			Action<Color> setColor = (Color c) =>
			{
				foreach (Renderer r in CellObject.GetComponentsInChildren<Renderer>())
				{
					r.material.color = c;
				}
			};
			yield return host.StartCoroutine(MotionHelper.ChangeColor(Color.white, Utils.Transparent, 0.5f, setColor));
		}
		public void HideByFade(MonoBehaviour host)
		{
			// The collider is disabled before the fade so the hidden card cannot be picked again.
			CellObject.collider.enabled = false;
			host.StartCoroutine(HideByFade_Routine(host));
		}
		IEnumerator HideByScale_Routine()
		{
			float s = CellObject.transform.localScale.x;
			do
			{
				yield return null;
				// Shrinks by 2 units per second, so a card at scale 1 disappears in half a second;
				// z stays 1.
				s -= Time.deltaTime * 2.0f;
				if (s < 0)
				{
					s = 0;
				}
				CellObject.transform.localScale = new Vector3(s, s, 1);
			} while (s > 0);
		}
		public void HideByScale(MonoBehaviour host)
		{
			CellObject.collider.enabled = false;
			host.StartCoroutine(HideByScale_Routine());
		}
		public void Deactivate()
		{
			CellObject.collider.enabled = false;
		}
	};

	List<Cell>  m_cells = new List<Cell>();

	/// <summary>
	/// Both meshes are built once and shared by every cell, the back mesh with its facing flipped;
	/// each cell still receives its own material copies.
	/// </summary>
	Func<WorldRect, Texture, GameObject>  GetCellCreator()
	{
		var geom = GeomUtils.CreatePlaneMeshData(Layout.CellSize.x, Layout.CellSize.y);
		Mesh frontSideMesh = geom.MakeMesh();
		geom.ChangeFrontFacing();
		Mesh backSideMesh = geom.MakeMesh();

		Material backSideMaterial = new Material(CellMaterial);
		backSideMaterial.mainTexture = BacksideTexture;

		// Captured by the returned closure and incremented per call, so cell names are numbered in
		// creation order.
		int cellIndex = 0;
		return (WorldRect rect, Texture image)=>
		{
			// Создаю корневой инстанс
			GameObject go = new GameObject(Logs.Fmt("Cell-{0} ({1})", cellIndex++, image.name), typeof(BoxCollider));
			go.transform.position = rect.Center;
			go.transform.parent = transform;
			BoxCollider collider = (BoxCollider)go.collider;
			// Matches the card size in x and y and is 10 units deep so a screen pick can hit the
			// card.
			collider.size = new Vector3(Layout.CellSize.x, Layout.CellSize.y, 10);

			// Лицевая сторона
			GameObject goFrontSide = new GameObject("Front", typeof(MeshFilter), typeof(MeshRenderer));
			goFrontSide.GetComponent<MeshFilter>().sharedMesh = frontSideMesh;
			goFrontSide.renderer.material = new Material(CellMaterial);
			goFrontSide.renderer.material.mainTexture = image;
			goFrontSide.transform.parent = go.transform;
			// Offset slightly along z so the front plane does not share a depth with the back
			// plane.
			goFrontSide.transform.localPosition = new Vector3(0, 0, 0.0f -0.01f);

			// Обратная сторона
			GameObject goBackSide = new GameObject("Back", typeof(MeshFilter), typeof(MeshRenderer));
			goBackSide.GetComponent<MeshFilter>().sharedMesh = backSideMesh;
			goBackSide.renderer.material = new Material(backSideMaterial);
			goBackSide.transform.parent = go.transform;
			goBackSide.transform.localPosition = Vector3.zero;
			// Turned 180 degrees so the back faces opposite the front; rotating the whole cell to
			// 180 shows this side.
			goBackSide.transform.localRotation = Quaternion.Euler(0, 180, 0);

			return go;
		};
	}


	void Start()
	{
		// The layout rect takes this object's depth so the cards are placed in its plane.
		Layout.GameRect.Z = transform.position.z;
		var cellCreator = GetCellCreator();
		WorldRect[] cellRects = RectsLayout.MakeDefaultLayout(Layout.GameRect, Textures.Count * 2, Layout.CellSize, Layout.HSpace, Layout.VSpace);
		var randList = new List<int>();
		// Each texture index goes in twice, e.g. 3 textures give [0,0,1,1,2,2] before shuffling,
		// which makes every image form exactly one pair.
		for (int i = 0; i < Textures.Count; ++i)
		{
			randList.Add(i);
			randList.Add(i);
		}
		randList = Randomizer.PermutateList(randList);

		for (int i = 0; i != cellRects.Length; ++i)
		{
			var image = Textures[randList[i]];
			Cell cell = new Cell
			{
				CellObject = cellCreator(cellRects[i], image),
				Image = image,
			};
			cell.ForceBackSide();
			m_cells.Add(cell);
		}

		// The progress total is the number of pairs, matching one ProgressAdd per match.
		ProgressTextHelper.InitializeProgress.Call(Textures.Count);
	}

	[GEvents.EventHandler]
	void HandleTouchBegan(InputEvents.TouchBegan ev)
	{
		if (m_cellsInProcess > 1)
		{
			return;
		}
		PickingHelper.PickAtScreen pickAtScreen = new PickingHelper.PickAtScreen();
		pickAtScreen.PickAt = ev.Position;
		// Only direct children of this object count, so the card colliders are the only pick
		// targets.
		pickAtScreen.Filter = (go) =>
		{
			return go.transform.parent == transform;
		};
		var pickedCell = GEvents.FuncEvent<PickingHelper.PickAtScreen, GameObject>.Call(pickAtScreen);
		if (pickedCell != null)
		{
			Cell cell = m_cells.Find((c) =>
			{
				return c.CellObject == pickedCell;
			});
			if (!cell.IsOpened && !cell.IsOpening)
			{
				SoundPick.Play();
				m_cellsInProcess++;
				cell.IsOpening = true;
				cell.Open(this, () =>
				{
					cell.IsOpening = false;
					// Matched cards stay rotated open but have left m_cells, so this search only
					// finds the first card of the current pair.
					var openedCell = m_cells.Find(c => c != cell && c.IsOpened);
					if (openedCell != null)
					{
						if (openedCell.Image != cell.Image)
						{
							SoundWrong.Play();
							TellerIcon.IconAction.Wrong();
							cell.Close(this, null);
							openedCell.Close(this, () =>
							{
								// Does Nothing
							});
						}
						else
						{
							ProgressTextHelper.ProgressAdd.Call();
							SoundGood.Play();
							TellerIcon.IconAction.Good();
							switch (HowHide)
							{
							case HideType.Fade:
								openedCell.HideByFade(this);
								cell.HideByFade(this);
								break;
							case HideType.Scale:
								openedCell.HideByScale(this);
								cell.HideByScale(this);
								break;
							case HideType.DoNothing:
								openedCell.Deactivate();
								cell.Deactivate();
								break;
							default:
								break;
							}

							m_cells.Remove(openedCell);
							m_cells.Remove(cell);
							if (m_cells.Count == 0)
							{
								// Вся игра закончена
								Page.GameIsDone.Call();
							}
						}
						// Released as soon as the pair is judged, before the closing or hiding
						// animations end; while only one card is open this line is not reached and
						// the counter stays at one.
						m_cellsInProcess -= 2;
					}
				});
			}
		}
	}

	void OnDrawGizmosSelected()
	{
		// Editor preview of the play field and the card slots, using the same layout call as
		// Start.
		Layout.GameRect.Z = transform.position.z;
		// Отображаю рамку всего поля
		Gizmos.color = Color.green;
		Gizmos.DrawWireCube(Layout.GameRect.Center, Layout.GameRect.Size);
		// Отображаю размеры карточек и расположения на игровом поле

		if (Textures.Count > 0) // Если выбраны картинки
		{
			WorldRect[] cellRects = RectsLayout.MakeDefaultLayout(Layout.GameRect, Textures.Count * 2, Layout.CellSize, Layout.HSpace, Layout.VSpace);
			Gizmos.color = Color.blue;
			foreach (var r in cellRects)
			{
				Gizmos.DrawWireCube(r.Center, r.Size);
			}
		}
	}
}
