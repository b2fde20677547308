/*
 * Builds a paged grid of game icons from data that OtherGamesDataProvider2 delivers through
 * GEvents handlers. Start processes data the provider already holds, or queries the games list and
 * lets the GamesCanBeProcessed handler process it. GamesDataLoaded and FinishInitializeData create
 * icon objects, which m_icons tracks by Uid, and then redo the layout. GameIconLoaded swaps in the
 * real texture. MakeLayout takes every OtherGameIcon in the scene in creation order and places
 * them row by row inside Area. Rows that don't fit spill onto further pages, each shifted right by
 * Area.width, and ScreenScrollHelper is enabled when more than one page results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;


[RequireComponent(typeof(AutoSubscriber))]
public class OtherGamesSceneMaker : Singleton<OtherGamesSceneMaker> {
	public GameObject IconPrefab;
	public List<StatusMarkerEntry> StatusMarkers;
	public Texture2D LoadingIconStub;
	public GameObject LoadingMarker;
	/// <summary>
	/// The layout region in world units. Rows fill downward from its top edge, and each further
	/// page is this rect shifted right by its own width.
	/// </summary>
	public Rect Area;

	[Serializable]
	public class StatusMarkerEntry {
		public OtherGamesDataProvider2.GameStatus Status;
		public Texture2D Texture;
	}

	[Serializable]
	public class EditorSettings {
		public Color AreaColor = Color.yellow;
		public Color IconColor = Color.blue;
		public Vector2 PreviewIconSize = new Vector2(128, 128);
		/// <summary>
		/// The EdSettings values drive only the OnDrawGizmosSelected preview with placeholder
		/// icons; the runtime layout does not read them.
		/// </summary>
		public int IconsCount = 12;
	}

	public EditorSettings EdSettings = new EditorSettings();

	public float HSpace = 50;
	public float VSpace = 50;

	/// <summary>
	/// Maps a game Uid to its icon. The first icon for a Uid keeps the slot, so a duplicate Uid
	/// still gets an object, but icon-loaded events for that Uid reach only the first icon.
	/// </summary>
	Dictionary<string, OtherGameIcon> m_icons = new Dictionary<string, OtherGameIcon>();

	/// <summary>
	/// Lazily yields the owning GameObject of each component, in the order the components are
	/// given.
	/// </summary>
	static IEnumerable<GameObject> GameObjectsOfComponents<T>(IEnumerable<T> components) where T : Component {
		foreach (var c in components) {
			yield return c.gameObject;
		}
	}

	/// <summary>
	/// A running creation counter. It names each icon and sets its Index, which MakeLayout sorts on
	/// to keep the icons in creation order.
	/// </summary>
	int m_iconIndex;

	void CreateIconObject(OtherGamesDataProvider2.GameEntry gameEntry) {
		var go = (GameObject)Instantiate(IconPrefab);
		go.name = Logs.Fmt("{0} Icon - {1}", m_iconIndex, gameEntry.Title);
		var icon = go.GetComponent<OtherGameIcon>();

		if (!m_icons.ContainsKey(gameEntry.Uid)) {
			m_icons.Add(gameEntry.Uid, icon);
		}
		else {
			Debug.LogWarning(Logs.Fmt("Duplicate Game Uid: {0}", gameEntry.Uid));
		}

		// Each new icon starts with the loading stub texture until a GameIconLoaded event or a
		// later FinishInitializeData supplies a texture.
		icon.SetGameData(gameEntry, LoadingIconStub);
		icon.Index = m_iconIndex;

		m_iconIndex++;
	}

	/// <summary>
	/// If the provider already holds data, Process runs at once. Otherwise the list is queried, and
	/// Process runs later from HandleOtherGamesReady.
	/// </summary>
	void Start() {
		if (Singleton<OtherGamesDataProvider2>.Instance.IsReady) {
			Singleton<OtherGamesDataProvider2>.Instance.Process();
		}
		else {
			OtherGamesDataProvider2.QueryGamesList();
		}
	}

	[GEvents.EventHandler]
	void HandleOtherGamesReady(OtherGamesEvents2.GamesCanBeProcessed ev) {
		Singleton<OtherGamesDataProvider2>.Instance.Process();
	}

	[GEvents.EventHandler]
	void StartLoading(OtherGamesEvents2.StartLoading ev) {
		LoadingMarker.SetActive(true);
	}

	[GEvents.EventHandler]
	void FinishLoading(OtherGamesEvents2.FinishLoading ev) {
		LoadingMarker.SetActive(false);
	}

	[GEvents.EventHandler]
	void HandleGamesDataLoaded(OtherGamesEvents2.GamesDataLoaded ev) {
		// Creates a new object for every entry, even one whose Uid is already known, then lays out
		// all icons in the scene again.
		ev.GameEntries.ForEach(CreateIconObject);
		MakeLayout();
	}

	[GEvents.EventHandler]
	void HandleGamesIconLoaded(OtherGamesEvents2.GameIconLoaded ev) {
		OtherGameIcon icon = null;
		// Icons are matched by Uid, and an event for an unknown Uid is only logged.
		if (m_icons.TryGetValue(ev.Uid, out icon)) {
			icon.SetIconTexture(ev.TextureIcon);
		}
		else {
			Debug.LogWarning(Logs.Fmt("Notified that game icon loaded, but game entry isn't exist: '{0}'", ev.Uid));
		}
	}

	[GEvents.EventHandler]
	void HandleFinishInitializeData(OtherGamesEvents2.FinishInitializeData ev) {
		var createdCount = 0;
		// Unlike GamesDataLoaded, entries that already have an icon are not recreated. Their
		// texture is refreshed instead, falling back to the loading stub when the entry carries
		// none.
		ev.GameEntries.ForEach((entry) => {
			OtherGameIcon icon = null;
			if (!m_icons.TryGetValue(entry.Uid, out icon)) {
				CreateIconObject(entry);
				createdCount++;
			}
			else {
				// Update data
				icon.SetIconTexture(entry.Texture ?? LoadingIconStub);
			}
		});

		// The layout is rerun only when at least one new icon was created.
		if (createdCount > 0) {
			MakeLayout();
		}
	}

	/// <summary>
	/// Returns 0 for an empty array, and otherwise the number of pages used, which is at least 1.
	/// Every step between icons and between rows uses the first icon's size, so all icons are
	/// spaced as if they had that size.
	/// </summary>
	int MakeGridMultiScreenLayout(float hSpace, float vSpace, IconElement[] allIcons) {
		if (allIcons.Length == 0) {
			return 0;
		}
		var iconSize = allIcons[0].Size;
		int index = 0;

		var halfAreaWidth = Area.width / 2;
		var pageOffset = 0f;

		Func<List<IconElement>, Bounds> getRowBounds = (row) => {
			var firstIcon = row[0];
			var lastIcon = row[row.Count - 1];

			float xMin = firstIcon.Position.x - firstIcon.Size.x / 2;
			float xMax = lastIcon.Position.x + lastIcon.Size.x / 2;
			return new Bounds(new Vector3(Mathf.Lerp(xMin, xMax, 0.5f), 10, 0), new Vector3(Mathf.Abs(xMax - xMin), 10, 10));
		};

		Func<List<IconElement>> makeRow = () => {
			var row = new List<IconElement>();
			if (index < allIcons.Length) {
				// Each row starts hSpace past the current page's left edge, plus half the width of
				// its first icon. pageOffset moves the whole row onto the current page.
				float x = -halfAreaWidth + pageOffset + hSpace + allIcons[index].Size.x / 2;
				while (index < allIcons.Length) {
					row.Add(allIcons[index]);

					allIcons[index].Position = new Vector3(x, 0, 0);

					float spaceToNextIcon = iconSize.x + hSpace;
					x += spaceToNextIcon;
					// An icon is kept only if the next slot would still start left of the page's
					// right edge. Otherwise it is removed, and because index is not advanced, it
					// opens the next row. Example: with Area 1000 wide and centred at 0, hSpace 50
					// and icons 128 wide, the slots -386, -208, -30 and 148 are kept. The icon at
					// 326 is dropped because the next x, 504, reaches 500.
					if (x >= halfAreaWidth + pageOffset) {
						x -= spaceToNextIcon;
						row.RemoveAt(row.Count - 1);
						break;
					}

					index++;
				}
			}

			if (row.Count > 0) {
				var bounds = getRowBounds(row);
				// Centres the row on its page. In the example above the row spans -450 to 212 with
				// centre -119, so every icon shifts right by 119, to -267, -89, 89 and 267. This
				// step also sets y and z to 0, and the outer loop adds the row height afterwards.
				var horOffset = Area.center.x + pageOffset - bounds.center.x;
				row.ForEach(i => i.Position = new Vector3(i.Position.x + horOffset, 0));
			}

			return row;
		};

		List<IconElement> rowIcons = null;
		// The first row's centre sits half an icon height plus VSpace below Area.yMax.
		var startHeight = Area.yMax - (iconSize.y / 2 + VSpace);
		var height = startHeight;
		int rowIndex = 0;
		int pageIndex = 1;
		bool newPage = false;

		while ((rowIcons = makeRow()).Count > 0) {
			if (newPage) {
				newPage = false;
				pageIndex++;
			}

			rowIndex++;
			rowIcons.ForEach((i => i.Position = i.Position + new Vector3(0, height, 0)));
			// After each row the height drops by one icon height plus vSpace. Once it reaches
			// Area.yMin, the next row starts again at the top of a page shifted right by
			// Area.width. pageIndex grows only when a row actually lands on that page. Example:
			// with Area.y from -300 to 300, 128-high icons and vSpace 50, rows sit at 186, 8 and
			// -170, and the height then falls to -348, which starts a new page.
			height -= iconSize.y + vSpace;
			if (height <= Area.yMin) {
				height = startHeight;
				pageOffset += Area.width;
				newPage = true;
			}
		}

		return pageIndex;
	}

	/// <summary>
	/// Lays out every OtherGameIcon in the scene, not only those in m_icons, sorted by Index.
	/// </summary>
	void MakeLayout() {
		var allIcons = (OtherGameIcon[])FindObjectsOfType(typeof(OtherGameIcon));
		Array.Sort(allIcons, (i0, i1) => i0.Index.CompareTo(i1.Index));

		int pagesCount = MakeGridMultiScreenLayout(HSpace, VSpace,
												   FUtils.MapArray(allIcons, i => new GameIconElement(i)));

		// Setting transform.parent keeps world positions, so the icons stay where the layout
		// placed them after they are reparented.
		foreach (var i in allIcons) {
			i.transform.parent = transform;
		}

		// A single page sets up no scrolling. Otherwise PagesCount must be set before
		// InitializeElements, which builds its frames only on its first call.
		if (pagesCount > 1) {
			var helper = (ScreenScrollHelper)FindObjectOfType(typeof(ScreenScrollHelper));
			helper.PagesCount = pagesCount;
			helper.Enabled = true;
			helper.InitializeElements();
		}
	}

	/// <summary>
	/// Lets the same layout code move real icon transforms at runtime and plain position holders in
	/// the editor gizmo preview.
	/// </summary>
	abstract class IconElement {
		public abstract Vector2 Size { get; }
		public abstract Vector3 Position { set; get; }
	}

	class GameIconElement : IconElement {
		OtherGameIcon m_icon;

		public GameIconElement(OtherGameIcon icon) {
			m_icon = icon;
		}

		/// <summary>
		/// Size is the pixel width and height of the main texture on the icon renderer's material,
		/// and the layout uses these values directly as world units.
		/// </summary>
		public override Vector2 Size {
			get { return new Vector2(m_icon.Icon.renderer.material.mainTexture.width, m_icon.Icon.renderer.material.mainTexture.height); }
		}

		public override Vector3 Position {
			get { return m_icon.transform.position; }
			set { m_icon.transform.position = value; }
		}

		public override string ToString() {
			return Logs.Fmt("Icon: {0}", m_icon.name);
		}
	}
	class GizmoIconElement : IconElement {
		Vector3 m_position;
		Vector2 m_size;

		public GizmoIconElement(Vector2 size) { m_size = size; }

		public override Vector2 Size { get { return m_size; } }

		public override Vector3 Position {
			get { return m_position; }
			set { m_position = value; }
		}
	}

	/// <summary>
	/// Draws Area and runs the real layout on EdSettings.IconsCount placeholder icons of
	/// PreviewIconSize, so the spacing can be tuned in the editor without any game data.
	/// </summary>
	void OnDrawGizmosSelected() {
		Gizmos.color = EdSettings.AreaColor;

		var center = Area.center;
		Gizmos.DrawWireCube(center, new Vector3(Area.width, Area.height, 10));

		var examples = new IconElement[EdSettings.IconsCount];
		for (int i = 0; i < examples.Length; i++) {
			examples[i] = new GizmoIconElement(EdSettings.PreviewIconSize);
		}

		MakeGridMultiScreenLayout(HSpace, VSpace, examples);

		Gizmos.color = EdSettings.IconColor;
		foreach (var i in examples) {
			Gizmos.DrawWireCube(i.Position, new Vector3(i.Size.x, i.Size.y, 10));
		}
	}
}
