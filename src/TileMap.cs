/*
 * Turns a chunk's XML level description into game objects. LoadLevelFromData reads the grid size
 * and the active, fg and bg layer strings into a queue of tile definitions, plus path, connection
 * and enemy records keyed by cell index with a 10000 offset per layer. Update creates one queued
 * tile per frame; once the queue empties it places path traps, links paths and connections through
 * the objects dictionary, starts delayed portals and disables itself, while
 * InstantiateWholeLevelFromTileMap creates all tiles and links in one call. Enemy spawns are
 * recorded so resetEnemies can respawn them, and Start adds a bonus room when a type is set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;
using Sirenix.OdinInspector;

public class TileMap : MonoBehaviour {

	/// <summary>
	/// Row interval for the left-edge decoration: rows whose number divides by this value get
	/// specialEdgeTile[0] in getTileDefWithEdgeTile.
	/// </summary>
	private static int specialEdgeTileFrequency = 10;
	public Level level;
	/// <summary>
	/// Grid size in cells, read from the level element's w and h; height is used to flip grid rows
	/// into local y.
	/// </summary>
	protected int width, height;
	/// <summary>
	/// Cell counter within the layer being parsed, row by row from the top-left; reset to 0 for
	/// each layer and advanced even over cells that get no prefab.
	/// </summary>
	protected int currentTileIndex;
	protected string currentLayer;
	/// <summary>
	/// Multiplied by 10000 and added to each tile's index, so the active (0), fg (1) and bg (2)
	/// layers use separate key ranges in objects.
	/// </summary>
	protected int currentLayerMultiplier;
	protected float tileWidth = 16.0f;
	protected float tileHeight = 16.0f;

	protected string chunkName = string.Empty;

	/// <summary>
	/// Created objects keyed by layered cell index; the link steps find path, connection and gas
	/// objects here, and a later object at the same index replaces the earlier entry.
	/// </summary>
	public Dictionary<int, GameObject> objects = new Dictionary<int, GameObject>();

	/// <summary>
	/// Respawn record for one enemy, kept as a struct, so list entries are copied out, changed and
	/// written back.
	/// </summary>
	public struct ORIGINAL_POSITION {
		public Vector3 p;
		public GameObject prefab;
		public int index;
		public RalnozoPath path;
	}
	public List<ORIGINAL_POSITION> originalPositions = new List<ORIGINAL_POSITION>();

	/// <summary>
	/// One queued cell; for enemies the prefab is replaced at spawn time by a type chosen from
	/// enemyAttrs.
	/// </summary>
	protected struct TileDef {
		public bool isEnemy;
		public int index;
		public GameObject prefab;
		public Vector3 position;
		public Vector3 rotation;
		public string sortingLayer;
		public string enemyAttrs;
	}
	
	protected struct PathDef {
		public int index;
		public string path;
	}
	
	/// <summary>
	/// Pair of cells to link, with the raw corner coordinates kept so a gas collider can be sized
	/// from them.
	/// </summary>
	protected struct ConnDef {
		public int index1;
		public int index2;
		public string connection;

		public int sx;
		public int sy;
		public int mx;
		public int my;
	}
	
	protected struct EnemyTypesDef {
		public int index;
		public string attrs;
	}
	
	/// <summary>
	/// Pending tiles; Update removes from the end, so the queue empties from the last queued cell
	/// backward.
	/// </summary>
	protected List<TileDef> tilesToInstantiate = new List<TileDef>();
	/// <summary>
	/// Non-enemy tiles whose prefab has OnPath, held back until the main queue is empty.
	/// </summary>
	protected List<TileDef> trapsForLateInstantiate = new List<TileDef>();

	protected List<PathDef> pathToLink = new List<PathDef>();
	protected List<ConnDef> connToLink = new List<ConnDef>();

	protected List<GameObject> portalsToSync = new List<GameObject>();
	protected List<EnemyTypesDef> enemiesToSet = new List<EnemyTypesDef>();
	
	/// <summary>
	/// Names from enemy properties that list several types; one of them becomes preferredEnemyName
	/// after parsing.
	/// </summary>
	protected Dictionary<string, bool> enemyTypesUsed = new Dictionary<string, bool>();
	protected string preferredEnemyName;

	/// <summary>
	/// Added to a tile's y when working out its row for edge-tile swaps.
	/// </summary>
	private float baseHeight;

	/// <summary>
	/// LoadLevelFromData fills slots 0 to 10; getTileDefWithEdgeTile compares against slots 0, 1
	/// and 7.
	/// </summary>
	private GameObject[] edgeTile = new GameObject[15];
	private GameObject[] specialEdgeTile = new GameObject[2];

	[HideInInspector]
	public int checkpointNum;
	[HideInInspector]
	public int chunkNumber;
	[HideInInspector]
	public bool endChunk;
	/// <summary>
	/// Live enemies of this chunk; the index queries below use positions in this list, which change
	/// when resetEnemies rebuilds it.
	/// </summary>
	public List<GameObject> enemiesInThisChunk = new List<GameObject>();

	/// <summary>
	/// NONE means Start creates no bonus room.
	/// </summary>
	[Header("Bonus Room")]
	public Level.BONUS_ROOM bonusRoomType;
	private GameObject bonusRoomGO;
	private List<BonusEntranceBase> bonusEntranceTiles = new List<BonusEntranceBase>();

	private void Start()
	{
		CheckCreateBonusRoom();
	}

	/// <summary>
	/// Tiles must be queued before the first Update, because an empty queue makes it run the
	/// finishing steps once and disable itself.
	/// </summary>
	public void Update() {
		if(tilesToInstantiate.Count > 0) {
			InstantiateNextTile();	
		}
		else {
			// Late traps come first so they are in objects when LinkPaths looks up path owners,
			// and late portals reach portalsToSync before SyncPortals.
			LateInstantiateTraps();
			LinkPaths();
			LinkConnections();
			SyncPortals();

			this.enabled = false;
		}
	}
	
	public void InstantiateNextTile() {
		TileDef tileDef = tilesToInstantiate[(tilesToInstantiate.Count - 1)];
		tilesToInstantiate.RemoveAt(tilesToInstantiate.Count - 1);
		
		if(tileDef.isEnemy == true) {
			// While the queue is long and still holds other tiles, an enemy is put back at index 0.
			// Once only enemies remain, they spawn, so the loop always ends.
			if(tilesToInstantiate.Count < 14 || tilesToInstantiate.TrueForAll(t => t.isEnemy)) { // IMPORTANT! This check is to spread out instantiating trap and enemies
				// The enemy type is chosen only now, from the tile's enemy attributes, the chunk's
				// preferred name and whether this is the end chunk.
				tileDef.prefab = EnemyInstancer.instance.getEnemyToSpawnFromRange(tileDef.enemyAttrs, preferredEnemyName, endChunk);
				
				GameObject instance = Instantiate(tileDef.prefab) as GameObject;
				instance.transform.parent = gameObject.transform;
				instance.transform.localPosition = tileDef.position;

				objects[tileDef.index] = instance;

				// Local position under SpawnedEnemies becomes chunk world position plus tile
				// offset, which matches the tile's spot only while SpawnedEnemies sits at the
				// origin and neither it nor the chunk is rotated or scaled.
				instance.transform.SetParent(GameObject.Find("SpawnedEnemies").transform);
				instance.transform.localPosition = tileDef.position + gameObject.transform.position;
				// NewEnemyBase takes precedence; EnemyBase is set up only when no NewEnemyBase is
				// present.
				if(instance.GetComponent<NewEnemyBase>() != null){
					instance.GetComponent<NewEnemyBase>().originalPosition = gameObject.transform.position;
				}
				else if (instance.GetComponent<EnemyBase>() != null) {
					instance.GetComponent<EnemyBase>().setOriginalPosition(gameObject.transform.position);
					instance.GetComponent<EnemyBase>().setParentChunkObject(gameObject);
				}

				SetEnemySeed(instance);
				SetTileMap(instance);

				// Stores the spawn for resetEnemies; LinkPaths later attaches a path to this
				// record through findEnemy.
				addEnemyPosition(instance.transform.position, tileDef.prefab, tileDef.index);
				enemiesInThisChunk.Add(instance);
			}
			else {
				tilesToInstantiate.Insert(0, tileDef);
			}
		}
		else {
			// Inserting each postponed trap at the front restores queue order: with [A,B], B is
			// popped first giving [B], then A gives [A,B].
			if(tileDef.prefab.GetComponent<OnPath>() != null) {
				trapsForLateInstantiate.Insert(0, tileDef);
				return;
			}
			GameObject instance = Instantiate(tileDef.prefab) as GameObject;
			instance.transform.parent = gameObject.transform;
			instance.transform.localPosition = tileDef.position;
			instance.transform.rotation = Quaternion.Euler(tileDef.rotation);
			// Collected so SyncPortals can start delayed animations after everything exists.
			if(instance.GetComponent<Portal>() != null) {
				portalsToSync.Add(instance);
			}
			Vector3 pos = instance.transform.localPosition;
			Vector3 size = new Vector3();
			if(instance.GetComponent<BoxCollider2D>() != null) {
				size = instance.GetComponent<BoxCollider2D>().bounds.size;
			}

			// Rotation is stored negated, so its absolute value is compared; only exactly 90, 180
			// or 270 shifts the tile, e.g. at 180 a tile at (32,48) ends at (48,32).
			if(Mathf.Abs(tileDef.rotation.z) == 90f)
			{
				//add the width of the tile as you will need to offset it to the left
				pos.x += tileWidth;
			}
			else if(Mathf.Abs(tileDef.rotation.z) == 180f)
			{
				//take away the height as you will need to offset it up to the right 
				pos.y -= tileHeight;
				//add the width of the tile as you will need to offset it to the left
				pos.x += tileWidth;
			}
			else if(Mathf.Abs(tileDef.rotation.z) == 270f)
			{
				//take away the height of the tile as you will need to offset it to the right
				pos.y -= tileHeight;
			}
			instance.transform.localPosition = pos;
			objects[tileDef.index] = instance;
		}
	}

	/// <summary>
	/// Creates every queued tile front to back in one call, with no enemy spreading, no late traps
	/// and no portal syncing, and applies sortingLayer where set.
	/// </summary>
	public void InstantiateWholeLevelFromTileMap()
	{
		for(int i = 0; i < tilesToInstantiate.Count; ++i)
		{
			TileDef tileDef = tilesToInstantiate[i];

			if(tileDef.isEnemy == true)
			{
					tileDef.prefab = EnemyInstancer.instance.getEnemyToSpawnFromRange(tileDef.enemyAttrs, preferredEnemyName, endChunk);
					
					GameObject instance = Instantiate(tileDef.prefab) as GameObject;
					instance.transform.SetParent(gameObject.transform);
					instance.transform.localPosition = tileDef.position;

					// A null sortingLayer keeps the prefab's setting; otherwise the prefab needs a
					// Renderer.
					if(tileDef.sortingLayer != null)
						instance.GetComponent<Renderer>().sortingLayerName = tileDef.sortingLayer;
						
					instance.transform.SetParent(GameObject.Find("SpawnedEnemies").transform);
					instance.transform.localPosition = tileDef.position + gameObject.transform.position;
					
					if(instance.GetComponent<NewEnemyBase>() != null){
						instance.GetComponent<NewEnemyBase>().originalPosition = gameObject.transform.position;
					}
					else if (instance.GetComponent<EnemyBase>() != null) {
						instance.GetComponent<EnemyBase>().setOriginalPosition(gameObject.transform.position);
						instance.GetComponent<EnemyBase>().setParentChunkObject(gameObject);
					}
					SetEnemySeed(instance);
					SetTileMap(instance);
					
					addEnemyPosition(instance.transform.position, tileDef.prefab, tileDef.index);

					enemiesInThisChunk.Add(instance);

					objects[tileDef.index] = instance;
			}
			else
			{
				GameObject instance = Instantiate(tileDef.prefab) as GameObject;
				instance.transform.SetParent(gameObject.transform);
				instance.transform.localPosition = tileDef.position;
				instance.transform.rotation = Quaternion.Euler(tileDef.rotation);
				Vector3 pos = instance.transform.localPosition;
				Vector3 size = new Vector3();
				if(instance.GetComponent<BoxCollider2D>() != null) {
					size = instance.GetComponent<BoxCollider2D>().bounds.size;
				}
				if(Mathf.Abs(tileDef.rotation.z) == 90f)
				{
					pos.x += tileWidth;
				}
				else if(Mathf.Abs(tileDef.rotation.z) == 180f)
				{
					pos.y -= tileHeight;
					pos.x += tileWidth;
				}
				else if(Mathf.Abs(tileDef.rotation.z) == 270f)
				{
					pos.y -= tileHeight;
				}
				instance.transform.localPosition = pos;

				if(tileDef.sortingLayer != null) {
					instance.GetComponent<Renderer>().sortingLayerName = tileDef.sortingLayer;
				}
				objects[tileDef.index] = instance;
			}
		}
		
		// Clearing the queue means a still-enabled Update finds nothing to create and only runs
		// its finishing steps.
		tilesToInstantiate.Clear();

		// Linking runs after the loop so both ends of every path and connection already exist.
		LinkPaths();
		LinkConnections();
	}

	/// <summary>
	/// Builds each owner's path from its points string, starts it, and attaches the path to any
	/// enemy respawn record at the same index.
	/// </summary>
	protected void LinkPaths() {
		if(pathToLink.Count > 0) {
			foreach(var pthD in pathToLink) {
				// Every path must name a cell that received an object, since objects is read here
				// without a ContainsKey check.
				GameObject obj = objects[pthD.index];
				if(obj != null) {
					OnPath onPath = obj.GetComponent<OnPath>();
					if(onPath != null) {
						onPath.path = new RalnozoPath();
						onPath.path.processPoints(this, pthD.path);
						onPath.init();

						// Lets resetEnemies give a respawned enemy the same path.
						findEnemy(pthD.index, onPath.path);

						Mud mud = obj.GetComponent<Mud>();
						if(mud != null) {
							// Mud resizes its collider only once its path is set.
							mud.initAndResizeCollider();
						}

						Gas gas = obj.GetComponent<Gas>();
						if(gas != null) {
						}
					}
				}
			}
			// Cleared so a later call does nothing.
			pathToLink.Clear();
		}
	}

	/// <summary>
	/// Places postponed path traps with the same rotation offsets as other tiles, after all queued
	/// tiles exist.
	/// </summary>
	private void LateInstantiateTraps() {
		for(int i = 0; i < trapsForLateInstantiate.Count; i++) {
			TileDef tileDef = trapsForLateInstantiate[i];

			GameObject instance = Instantiate(tileDef.prefab) as GameObject;
			instance.transform.parent = gameObject.transform;
			instance.transform.localPosition = tileDef.position;
			instance.transform.rotation = Quaternion.Euler(tileDef.rotation);
			if(instance.GetComponent<Portal>() != null) {
				portalsToSync.Add(instance);
			}
			Vector3 pos = instance.transform.localPosition;
			Vector3 size = new Vector3();
			if(instance.GetComponent<BoxCollider2D>() != null) {
				size = instance.GetComponent<BoxCollider2D>().bounds.size;
			}

			if(Mathf.Abs(tileDef.rotation.z) == 90f)
			{
				//add the width of the tile as you will need to offset it to the left
				pos.x += tileWidth;
			}
			else if(Mathf.Abs(tileDef.rotation.z) == 180f)
			{
				//take away the height as you will need to offset it up to the right 
				pos.y -= tileHeight;
				//add the width of the tile as you will need to offset it to the left
				pos.x += tileWidth;
			}
			else if(Mathf.Abs(tileDef.rotation.z) == 270f)
			{
				//take away the height of the tile as you will need to offset it to the right
				pos.y -= tileHeight;
			}
			instance.transform.localPosition = pos;
			objects[tileDef.index] = instance;
		}
		trapsForLateInstantiate.Clear();
	}

	/// <summary>
	/// Starts the animation of each collected portal flagged delayAnimStart, all in the same frame
	/// once every tile exists.
	/// </summary>
	protected void SyncPortals() {
		for(int i=0; i<portalsToSync.Count; i++) {
			if(portalsToSync[i].GetComponent<Portal>().delayAnimStart) {
				portalsToSync[i].GetComponent<AnimatedElement>().start();
			}
		}
		portalsToSync.Clear();
	}

	/// <summary>
	/// Links both cells' OnConnection components to each other when both indexes have objects;
	/// otherwise treats the pair as a gas area.
	/// </summary>
	protected void LinkConnections() {
		if(connToLink.Count > 0) {
			for(int i = 0; i < connToLink.Count; ++i) {
				if(objects.ContainsKey(connToLink[i].index1) && objects.ContainsKey(connToLink[i].index2)) {
					GameObject first = objects[connToLink[i].index1];
					GameObject second = objects[connToLink[i].index2];
					// Pairs whose objects lack OnConnection are skipped without any fallback.
					if(first != null && second != null) {
						OnConnection onFirst = first.GetComponent<OnConnection>();
						OnConnection onSecond = second.GetComponent<OnConnection>();
						if(onFirst != null && onSecond != null) {
							onFirst.other = onSecond;
							onSecond.other = onFirst;
						}
					}
				}
				else {	// for gas teleport tiles
					// 10000 is the fg layer offset, so the gas object is looked up on the fg layer
					// at the start cell.
					int a = (connToLink[i].index1 + 10000);
					if(objects.ContainsKey(a)) {
						GameObject possibleTeleport = objects[a];
						// Spans the two corners in world units, y negative since grid rows grow
						// downward while local y grows upward: sx 2, sy 5, mx 6, my 8 gives (64,
						// -48); the object must have Gas.
						Vector2 gasSize = new Vector2(Mathf.Abs(connToLink[i].mx - connToLink[i].sx) * 16f, Mathf.Abs(connToLink[i].my- connToLink[i].sy) * -16f);
						possibleTeleport.GetComponent<Gas>().setCollider(gasSize);
					}
				}
			}
			connToLink.Clear();
		}
	}

	/// <summary>
	/// Only describes tiles here; Update or InstantiateWholeLevelFromTileMap creates them later.
	/// </summary>
	public void LoadLevelFromData(string data, float baseHeight) {
		// Default preferred enemy, replaced below when enemy properties list several types;
		// preselectedEnemies must not be empty.
		preferredEnemyName = EnemyInstancer.instance.preselectedEnemies[0].name;
		
		// Edge prefabs are fetched before parsing because appendTiles compares each tile against
		// them.
		specialEdgeTile[0] = level.getTilePrefab("tile13");
		specialEdgeTile[1] = level.getTilePrefab("tile14");
		
		edgeTile[0] = level.getTilePrefab("tile11");
		edgeTile[1] = level.getTilePrefab("tile12");
		edgeTile[2] = level.getTilePrefab("trap100");
		edgeTile[3] = level.getTilePrefab("trap101");
		edgeTile[4] = level.getTilePrefab("trap102");
		edgeTile[5] = level.getTilePrefab("trap103");
		edgeTile[6] = level.getTilePrefab("trap104");
		edgeTile[7] = level.getTilePrefab("trap04"); //spikes
		edgeTile[8] = level.getTilePrefab("trap112");
		edgeTile[9] = level.getTilePrefab("trap113");
		edgeTile[10] = level.getTilePrefab("trap114");
		
		// Set before parsing since edge-row detection during appendTiles reads it.
		this.baseHeight = baseHeight;
		XmlDocument doc = new XmlDocument();
		
		doc.LoadXml(data);
		// Only the first level element is used; without one nothing is queued, though the edge
		// prefabs and default enemy are still set.
		XmlNodeList node = doc.GetElementsByTagName("level");
		XmlNode levelNode = null;
		if(node.Count > 0)
			levelNode = node.Item(0);
		
		if(levelNode != null) {
			// w must be nonzero, because cell positions take the index modulo width.
			width = XmlConvert.ToInt32(levelNode.Attributes.GetNamedItem("w").Value);
			height = XmlConvert.ToInt32(levelNode.Attributes.GetNamedItem("h").Value);
			
			// Children are handled in document order; each layer starts its counter at 0 with its
			// own index offset.
			foreach(XmlNode childNode in levelNode.ChildNodes) {
				if(childNode.Name == "active" && childNode.FirstChild.NodeType == XmlNodeType.Text) {
					currentTileIndex = 0;
					currentLayer = null;
					currentLayerMultiplier = 0; //active_layer
					processLayer(childNode.InnerText);
				}
				else if(childNode.Name == "bg" && childNode.FirstChild.NodeType == XmlNodeType.Text) {
					currentTileIndex = 0;
					currentLayer = null;
					currentLayerMultiplier = 2; //bg_layer
					processLayer(childNode.InnerText);
				}
				else if(childNode.Name == "fg" && childNode.FirstChild.NodeType == XmlNodeType.Text) {
					currentTileIndex = 0;
					currentLayer = null;
					currentLayerMultiplier = 1; //fg_layer	
					processLayer(childNode.InnerText);
				}
				else if(childNode.Name == "path") {
					int x = XmlConvert.ToInt32(childNode.Attributes.GetNamedItem("x").Value);
					int y = XmlConvert.ToInt32(childNode.Attributes.GetNamedItem("y").Value);
					
					string points = childNode.Attributes.GetNamedItem("pts").Value;
					
					PathDef pathDef;
					// No layer offset is added, so a path attaches to the active layer's object at
					// that cell.
					pathDef.index = x + y * width;
					pathDef.path = points;
					
					pathToLink.Add(pathDef);
				}
				else if(childNode.Name == "conn") {
					int x1 = XmlConvert.ToInt32(childNode.Attributes.GetNamedItem("sx").Value);
					int y1 = XmlConvert.ToInt32(childNode.Attributes.GetNamedItem("sy").Value);
					
					int x2 = XmlConvert.ToInt32(childNode.Attributes.GetNamedItem("mx").Value);
					int y2 = XmlConvert.ToInt32(childNode.Attributes.GetNamedItem("my").Value);
					
					string conn = String.Format("{0},{1},{2},{3}", x1, y1, x2, y2);
					
					ConnDef connDef;
					// Connections use unlayered indexes too; LinkConnections adds the fg offset
					// only for its gas fallback.
					connDef.index1 = x1 + y1 * width;
					connDef.index2 = x2 + y2 * width;
					connDef.connection = conn;
					
					connDef.sx = x1;
					connDef.sy = y1;
					connDef.mx = x2;
					connDef.my = y2;
					
					connToLink.Add(connDef);
				}
				else if(childNode.Name == "enemy") {
					// An enemy element must come after the layer that queued its tile: it updates
					// the first still-queued tile with the same unlayered index, so only
					// active-layer tiles match.
					int x = XmlConvert.ToInt32(childNode.Attributes.GetNamedItem("sx").Value);
					int y = XmlConvert.ToInt32(childNode.Attributes.GetNamedItem("sy").Value);
					
					string properties = childNode.Attributes.GetNamedItem("properties").Value;
					char[] sep = {'#'};
					string[] list = properties.Split(sep);
					// Only properties with a # separator feed enemyTypesUsed; a#b adds both a and
					// b.
					if(list.Length > 1) {
						foreach(string t in list) {
							enemyTypesUsed[t] = true;
						}
					}
					
					// The number of these records also goes into every enemy seed in SetEnemySeed.
					EnemyTypesDef enemyTypeDef;
					enemyTypeDef.index = x + y * width;
					enemyTypeDef.attrs = properties;
					enemiesToSet.Add(enemyTypeDef);
					for(int i = 0; i < this.tilesToInstantiate.Count; i++) {
						if(tilesToInstantiate[i].index == enemyTypeDef.index) {
							TileDef tileDef = tilesToInstantiate[i];
							tileDef.enemyAttrs = properties;
							tilesToInstantiate[i] = tileDef;
							break;
						}
					}
				}
			}
			
			//here we select the enemy type to favor in this chunk
			if(enemyTypesUsed.Count > 0) {
				String[] types = new String[enemyTypesUsed.Keys.Count];
				enemyTypesUsed.Keys.CopyTo(types, 0);
				
				// One collected name is drawn with the enemy RNG and becomes the chunk's preferred
				// type.
				preferredEnemyName = types[ Globals.enemyRNG.Range(0, types.Length) ];
				
			}
		}
	}
	
	/// <summary>
	/// Uses cached XML text when the level has it, else loads a TextAsset of that name from
	/// Resources, which must exist.
	/// </summary>
	public void LoadLevel(string levelName, float baseHeight) {
	
		if( level.preloadedChunks.ContainsKey(levelName) ) {		
			LoadLevelFromData(level.preloadedChunks[levelName], baseHeight);
		}
		else {
			
			if(GlobalDebug.instance.LOG_LOAD_RESOURCES)
			{
				UnityEngine.Debug.Log("######### RESOURCE LOAD !!! " + levelName);
			}		
			
			TextAsset xmlAsset = (TextAsset)(Resources.Load(levelName, typeof(TextAsset)));

			LoadLevelFromData(xmlAsset.text, baseHeight);
		}
	}

	private void processLayer(string value) {
		for(int i=0; i<value.Length; i++) {
			string tileName = string.Empty, tileCount = string.Empty, tileRot = string.Empty;
			float tileRotation = 0.0f;
			
			// The name ends at a colon, comma or @; the outer loop's increment then skips the
			// comma ending each entry.
			for(; i<value.Length && (value[i] != ':' && value[i] != ',' && value[i] != '@'); i++) {
				tileName += value[i];
			}
			
			if(i < value.Length && value[i] == '@') {
				i++;
				for(; i<value.Length && (value[i] != ',' && value[i] != ':' && value[i] != ','); i++) {
					tileRot += value[i];
				}
				// Rotation must be whole degrees; its text stops at a colon so a count can follow.
				tileRotation = XmlConvert.ToInt32(tileRot);
			}
			
			// No count part means a single tile.
			if(i >= value.Length || value[i] == ',') {
				appendTiles(tileName, 1, tileRotation);
			}
			else {
				i++;
				for(; i<value.Length && value[i] != ','; i++) {
					tileCount += value[i];
				}
				appendTiles(tileName, XmlConvert.ToInt32(tileCount), tileRotation);
			}
		}
	}

	private GameObject appendTiles(string tileName, int count) {
		return appendTiles(tileName, count, 0.0f);
	}

	/// <summary>
	/// Looks the prefab up once, at the current cell, and queues count copies on consecutive cells;
	/// when no prefab is found the counter still advances by count, so later cells keep their
	/// places.
	/// </summary>
	private GameObject appendTiles(string tileName, int count, float rotation) {
		GameObject prefab = level.getTilePrefab(tileName, getCurrentTilePosition());
		if(prefab) {
			for(int i=0; i<count; i++) {
				TileDef tileDef;
				tileDef.enemyAttrs = string.Empty;
				tileDef.isEnemy = false;
				if(tileName == "ennemy0") {
					tileDef.isEnemy = true;
				}
				tileDef.rotation = new Vector3(0f, 0f, -rotation);
				tileDef.prefab = prefab;
				tileDef.position = getCurrentTilePosition();
				// Layered index: fg cell 15 gets 10015; keys stay distinct only while a layer has
				// fewer than 10000 cells.
				tileDef.index = currentTileIndex + currentLayerMultiplier * 10000;
				tileDef.sortingLayer = currentLayer;
				// Edge swaps happen at queue time, so the swapped prefab is the one created.
				tilesToInstantiate.Add(getTileDefWithEdgeTile(tileDef));
				currentTileIndex++;
			}
			return prefab;
		}
		currentTileIndex += count;
		return null;
	}

	/// <summary>
	/// Row 0 is at the top: width 14, height 20, index 15 gives column 1, row 1, so (16, 304).
	/// </summary>
	public Vector2 getCurrentTilePosition() {
		Vector2 pos = new Vector2();
		pos.x = currentTileIndex % width;
		pos.y = (currentTileIndex - pos.x) / width;
		pos.x *= tileWidth;
		pos.y *= tileHeight;
		pos.y = height * tileHeight - pos.y;
		return pos;
	}

	/// <summary>
	/// Same mapping for explicit coordinates: (1,1) with height 20 gives (16, 304).
	/// </summary>
	public Vector2 getPosition(int x, int y) {
		return new Vector2(x * tileWidth, (height * tileHeight) - (y * tileHeight));
	}
	
	/// <summary>
	/// Seed is the sum of the chunk object's name as ASCII bytes, so a chunk's enemies share it;
	/// EnemyBase gets it plus the enemy record count, e.g. name AB with two records gives 131, set
	/// as 133.
	/// </summary>
	public int SetEnemySeed(GameObject o){
		int randSeed = 0;
		byte[] encodedString = System.Text.Encoding.ASCII.GetBytes(this.name);
		for(int i = 0; i < encodedString.Length; i++)
		{
			randSeed += encodedString[i];
		}
		
		if(o.GetComponent<EnemyBase>() != null)
			o.GetComponent<EnemyBase>().RandSeed = randSeed + enemiesToSet.Count;
		return randSeed;
	}
	
	/// <summary>
	/// Only EnemyBase gets the back-reference.
	/// </summary>
	public void SetTileMap(GameObject o){
		if(o.GetComponent<EnemyBase>() != null)
			o.GetComponent<EnemyBase>().GetTileMap = this;
	}
	
	/// <summary>
	/// Chunks whose name contains checkpoint report five rows less: height 20 gives 240 instead of
	/// 320.
	/// </summary>
	public float getHeight()
	{
		if(chunkName.Contains("checkpoint"))
		{
			return (float)(height - 5) * tileHeight;
		}
		else
			return (float)height * tileHeight;
	}
	
	/// <summary>
	/// Column 0 gets the special tile every tenth row and the plain left tile otherwise; column 13
	/// gets the plain right tile or right-edge spikes; other columns are unchanged. E.g. baseHeight
	/// 0 and y 152 give row 10, a special tile.
	/// </summary>
	protected TileDef getTileDefWithEdgeTile(TileDef def)
	{
		int x = (int)(def.position.x / tileWidth);
		int y = (int)((baseHeight+def.position.y+8.0f) / tileHeight);
		//+8.0 - IMPORTANT! Set to ints and ints are truncated. Baseheight stays. And for some reason it is imporant for consistent edge detection

		//IMPORTANT! use blank edge tiles to do occasional skulls along edges
		if(def.prefab == edgeTile[0] || def.prefab == edgeTile[1]  ||  def.prefab == edgeTile[7] )
		{
			if(x == 0)
			{
				if(y % specialEdgeTileFrequency == 0)
				{
					def.prefab = specialEdgeTile[0];
				}
				else
					def.prefab = edgeTile[0];
			}
			else if(x == 13)
			{
				if(def.prefab == edgeTile[7]) // Spikes
				{
					def.prefab = level.getTilePrefab("trap04_right_edge");
				}
				else
					def.prefab = edgeTile[1];
			}
		}
		return def;
	}
	
	public void setChunkName(string n) {
		chunkName = n;
	}
	
	/// <summary>
	/// Path starts null and is filled by findEnemy during LinkPaths.
	/// </summary>
	public void addEnemyPosition(Vector3 p, GameObject prefab, int index) {
		ORIGINAL_POSITION orig = new ORIGINAL_POSITION();
		orig.p = p;
		orig.prefab = prefab;
		orig.index = index;
		orig.path = null;
		originalPositions.Add(orig);
	}
	
	/// <summary>
	/// Shifts every stored respawn position by d, writing each copied struct back.
	/// </summary>
	public void fixEnemyPositions(Vector3 d) {
		for(int i=0; i<originalPositions.Count; ++i) {
			ORIGINAL_POSITION orig = originalPositions[i];
			orig.p+=d;
			originalPositions[i] = orig;
		}
	}
	
	/// <summary>
	/// Rebuilds the live list from the records, creating only those at or above the player's
	/// current y, at their stored world positions with the recorded prefab and path; old list
	/// entries are dropped from the list, not destroyed here.
	/// </summary>
	public void resetEnemies() {
		enemiesInThisChunk.Clear();
		for(int i=0; i<originalPositions.Count; ++i) {
			ORIGINAL_POSITION orig = originalPositions[i];
			if(orig.p.y >= Player.instance.transform.position.y) {
				GameObject g = Instantiate(originalPositions[i].prefab, originalPositions[i].p, Quaternion.identity) as GameObject;
				
				SetEnemySeed(g);
				SetTileMap(g);
				
				OnPath onPath = g.GetComponent<OnPath>();
				EnemyBase eb = g.GetComponent<EnemyBase>();
				NewEnemyBase neb = g.GetComponent<NewEnemyBase>();
				
				if(onPath != null){
					onPath.path = originalPositions[i].path;
					// Path objects that are not enemies restart their path timing; enemies keep
					// the path unchanged.
					if(eb == null && neb == null){
						onPath.path.resetStartTime();
					}
				}
				if(neb != null){
					neb.originalPosition = gameObject.transform.position;
				}
				if(eb != null) {
					eb.setOriginalPosition(gameObject.transform.position);
					eb.setParentChunkObject(gameObject);
				}
				g.transform.SetParent(EnemyBase.spawnedEnemies.transform);
				enemiesInThisChunk.Add(g);
			}
		}
	}
	
	/// <summary>
	/// Attaches the path to every record with that index.
	/// </summary>
	public void findEnemy(int index, RalnozoPath p) {
		for(int i=0; i<originalPositions.Count; ++i) {
			if(originalPositions[i].index == index) {
				ORIGINAL_POSITION orig = originalPositions[i];
				orig.path = p;
				originalPositions[i] = orig;
			}
		}
	}	
	
	public int getNumberOfEnemies()
	{
		return enemiesInThisChunk.Count;
	}
	
	/// <summary>
	/// Returns list positions, not cell indexes, of entries whose EnemyBase is not dead; every
	/// entry must have EnemyBase.
	/// </summary>
	public List<int> getListOfIndexesEnemiesNotDead()
	{
		int c = 0;
		List<int> indexes = new List<int>();
		for(int i = 0; i < this.enemiesInThisChunk.Count; ++i)
		{
			if(!this.enemiesInThisChunk[i].GetComponent<EnemyBase>().dead)
			{
				c++;
				indexes.Add(i);
			}
		}
		return indexes;
	}
	
	/// <summary>
	/// Out-of-range indexes count as not alive.
	/// </summary>
	public bool isEnemyAtIndexAlive(int index)
	{
		if(index >= 0 && index < this.enemiesInThisChunk.Count)
		{
			return !this.enemiesInThisChunk[index].GetComponent<EnemyBase>().dead;	
		}
		else
			return false;
	}
	
	/// <summary>
	/// Entrance tiles are gathered before the room is created so they can be opened for its door.
	/// </summary>
	private void CheckCreateBonusRoom()
	{
		if(!ShouldCreateBonusRoom())
			return;
		
		FindBonusTiles();
		
		CreateBonusRoom();
	}
	
	private void FindBonusTiles()
	{
		// Only children present now are found; tiles that Update creates after Start are not
		// included.
		BonusEntranceBase[] tiles = GetComponentsInChildren<BonusEntranceBase>();
		
		bonusEntranceTiles.AddRange(tiles);
	}
	
	private bool ShouldCreateBonusRoom()
	{
		return !bonusRoomType.Equals( Level.BONUS_ROOM.NONE );
	}
	
	/// <summary>
	/// A missing room entry is logged and nothing changes, entrance tiles included; otherwise tiles
	/// open, the prefab is placed at its initial local position under this chunk, and its
	/// BonusRoomBase gets this TileMap.
	/// </summary>
	private void CreateBonusRoom()
	{
		BonusRoomData bonusRoomData =  level.bonusRoomAssets.GetBonusRoomPrefab(bonusRoomType);
		
		if(bonusRoomData == null)
		{
			string log = string.Format("ERROR! BonusRoomData for type {0} in chunk {1} not found!", bonusRoomType, chunkName);
			Debug.Log(log);
			return;
		}
		
		TurnTilesIntoDoor();
		
		bonusRoomGO = Instantiate(bonusRoomData.prefab);
		bonusRoomGO.transform.SetParent(transform);
		bonusRoomGO.transform.localPosition = bonusRoomData.initialPos;
		
		BonusRoomBase bonusRoomBase = bonusRoomGO.GetComponent<BonusRoomBase>();
		bonusRoomBase.Init(this);
	}
	
	private bool HaveBonusRoom()
	{
		return bonusRoomGO != null;
	}
	
	private void TurnTilesIntoDoor()
	{
		for(int i=0;i<bonusEntranceTiles.Count;i++)
		{
			bonusEntranceTiles[i].OpenForDoor();
		}
	}
}
