/*
 * A scene-wide MonoBehaviour singleton that owns the player instances, chooses the split-screen
 * grid and the integer render scale, and drives the input manager and a queue of delayed
 * callbacks. Initialize does its work once, whether reached from Awake or from the Instance
 * getter. It creates startCount players, finds or creates a GraphicsComposer, gives player 0 any
 * canvas found in the scene, and copies that player's background colour. Changing PlayerCount
 * creates, reactivates or deactivates players, then updates the grid and then the scale, because
 * the scale depends on the grid. Input settings go to InputManager on enable. Input is polled in
 * Update or in FixedUpdate, depending on useFixedUpdate.
 */
using UnityEngine;
using System;
using System.Threading;
using System.Collections;
using System.Collections.Generic;


using Lunar.Utils;
using Lunar.Input;
using Lunar.Sprites;
using Lunar.Graphics;


namespace Lunar.Core {
	public class GameManager : MonoBehaviour {
		public bool invertYAxis;
		public bool useFixedUpdate;
		public int xInputUpdateRate;
		public int xInputBufferSize;
		public bool enableICade;
		public ScreenSplitMode screenSplitMode;
		public bool enableXInput = true;
		
		public static readonly string IntroViewName = "lunar_intro";
		public int startCount 				= 1; // Amount of local player connected on game start
		public bool showIntro				= true; 
		public string	startView 			= "main";

		/// <summary>
		/// These give the pixel size of one player's view. ReferenceScale is recomputed on every
		/// player count change.
		/// </summary>
		public static int ReferenceWidth	= 320;
		public static int ReferenceHeight	= 256;
		public static int ReferenceScale	= 2;
		public const int GUI_Units			= 16; // GUI Pixels Units per Pixel
		public const int TileUnits			= 16; // 16x16 tile grid
		public const int VoxelUnits			= 10;
		public const int ChunkSize			= 10;

		private	static Color  _backgroundColor;
		private static GameManager _instance = null;

		private GraphicsComposer	_composer;
		
		protected List<PlayerInstance> _players = new List<PlayerInstance>();
		private int _activePlayers = 0;

		public static Color BackgroundColor {
			get { return _backgroundColor; }
		}
		
		public static int PlayerCount {
			// Reads as 0 until a manager exists. The setter also does nothing then, so it never
			// creates a manager.
			get { return (_instance == null) ? 0 : _instance._activePlayers; }
			set {
				if(PlayerCount != value && _instance != null)
					_instance.ChangePlayerCount(value);
			}
		}
		
		/// <summary>
		/// Finds a scene manager or creates one. Awake and this getter both call Initialize, which
		/// sets the instance, and its guard makes the second call a no-op.
		/// </summary>
		public static GameManager Instance {
			get {
				if(_instance == null) {
					GameManager manager = GameObject.FindObjectOfType<GameManager>();
					if(manager == null){
						GameObject managerObj = new GameObject("GameManager");
						manager = managerObj.AddComponent<GameManager>();
					}
					manager.Initialize();
				}
				return _instance;
			}
		}
		
		public GraphicsComposer Composer {
			get { return _composer; }
		}
		
		private void Awake() {
			// A value of -1 leaves the frame rate at the platform default.
			Application.targetFrameRate = -1;
			Initialize();
		}

		void Initialize() {
			if(_instance == this)
				return;
			_instance = this;

			// FindPlayer(0) below relies on this call having created at least one player.
			ChangePlayerCount(startCount);
			_composer = GameObject.FindObjectOfType(typeof(GraphicsComposer)) as GraphicsComposer;
			if(_composer == null) {
				GameObject composerObj = new GameObject("Composer");
				_composer = composerObj.AddComponent<GraphicsComposer>();
			}
			PlayerInstance plr = FindPlayer(0);
			GraphicCanvas canvas = GameObject.FindObjectOfType(typeof(GraphicCanvas)) as GraphicCanvas;
			if(canvas != null) {
				plr.SetCanvas(canvas);
			}

			_backgroundColor = plr.LightManager.BackgroundColor;
		}

		public PlayerInstance FindPlayer(int playerID) {
			// Out-of-range IDs give null. Deactivated players are still returned.
			if(playerID >= _players.Count || playerID < 0)
				return null;
			return _players[playerID];
		}

		
		public static int horizontalPlayerCount {
			get {
				return _hPlayerCount;
			}
		}
		
		public static int verticalPlayerCount {
			get {
				return _vPlayerCount;
			}
		}

		static int _hPlayerCount = 1;
		static int _vPlayerCount = 1;
		
		void UpdateReferenceResolution() {
			// The grid of player views
			ReferenceScale = 1;
			// Largest integer scale at which the grid of views fits, never below 1. For example, one view
			// on 1920x1080, 4*256 = 1024 fits but 5*256 does not, so the scale is 4.
			while((ReferenceScale+1) * ReferenceWidth * _hPlayerCount <= Screen.width && 
			      (ReferenceScale+1) * ReferenceHeight * _vPlayerCount <= Screen.height) {
				ReferenceScale++;
			}
			Debug.Log("Selected reference scale: " + ReferenceScale);
		}

		/// <summary>
		/// The grid of views the composer splits the screen into: two players side by side
		/// (Vertical) or stacked (Horizontal), three or four in two rows of two.
		/// </summary>
		void UpdateSplitScreen() {
			// Zero or one player gives a 1x1 grid.
			_hPlayerCount = _activePlayers > 2 || (_activePlayers == 2 && screenSplitMode == ScreenSplitMode.Vertical) ? 2 : 1;
			_vPlayerCount = _activePlayers > 2 || (_activePlayers == 2 && screenSplitMode == ScreenSplitMode.Horizontal) ? 2 : 1;
		}
		
		void ChangePlayerCount(int count) {
			// Shrinking only deactivates the surplus players and keeps their objects, so a later
			// increase reactivates them.
			if(count < _activePlayers) {	
				for(int i = count; i < _players.Count; ++i) {
					_players[i].gameObject.SetActive(false);
					Debug.Log("player " + i + " was removed");
				}
				_activePlayers = count;
				UpdateSplitScreen();
				UpdateReferenceResolution();
				return;
			}

			// Growing first creates players until the list is long enough, each taking its list
			// index as its ID. It then reactivates any earlier-deactivated players below the new
			// count.
			while(count > _players.Count) {
				int newID = _players.Count;
				GameObject playerObj = new GameObject("Player" + newID);
				PlayerInstance newPlayer = playerObj.AddComponent<PlayerInstance>();
				newPlayer.ID = newID;
				_players.Add(newPlayer);
				Debug.Log("player " + newID + " joined");
			}
			for(int i = 0; i < count; ++i) {
				if(!_players[i].gameObject.activeSelf) {
					_players[i].gameObject.SetActive(true);
					Debug.Log("player " + i + " joined");
				}
			}
			_activePlayers = count;
			UpdateSplitScreen();
			UpdateReferenceResolution();
		}

		/// <summary>
		/// The time field holds the absolute Time.time at which the call becomes due.
		/// </summary>
		public struct QueuedCall {
			public TweenCallback callback;
			public float time;

			public QueuedCall(TweenCallback callback, float delay) {
				this.time = Time.time + delay;
				this.callback = callback;
			}
		};

		Queue<QueuedCall> _callQueue = new Queue<QueuedCall>();

		public void ClearQueue() {
			_callQueue.Clear();
		}

		/// <summary>
		/// Calls run in the order they were queued, not in order of due time. A call with a short
		/// delay that sits behind one with a long delay waits for it.
		/// </summary>
		public void Queue(float delay, TweenCallback callback) {
			if(callback == null)
				return;
			_callQueue.Enqueue(new QueuedCall(callback, delay));
		}

		void Update() {
			// When fixed updates drive input but time is paused, FixedUpdate stops running, so
			// input is polled here instead.
			if(!useFixedUpdate || Utility.IsZero(Time.timeScale)) {
				InputManager.UpdateInternal();
			}
			if(_callQueue.Count > 0) {
				// At most one due call runs per frame.
				if(_callQueue.Peek().time <= Time.time) {
					_callQueue.Dequeue().callback();
				}
			}
		}

		void OnEnable() {
			InputManager.InvertYAxis 		= invertYAxis;
			InputManager.EnableXInput 		= enableXInput;
			// Negative settings are clamped to 0 before the unsigned cast.
			InputManager.XInputUpdateRate 	= (uint) Mathf.Max(xInputUpdateRate, 0);
			InputManager.XInputBufferSize 	= (uint) Mathf.Max(xInputBufferSize, 0);
			InputManager.EnableICade 		= enableICade;
			if(InputManager.SetupInternal()) {
				
			}
		}

		void OnDisable() {
			InputManager.ResetInternal();
		}

		void FixedUpdate() {
			if(useFixedUpdate) {
				InputManager.UpdateInternal();
			}
		}
		
		void OnApplicationFocus(bool focusState) {
			InputManager.OnApplicationFocus(focusState);
		}
		
		void OnApplicationPause(bool pauseState) {
			InputManager.OnApplicationPause(pauseState);
		}

		void OnApplicationQuit() {
			InputManager.OnApplicationQuit();
		}

		/// <summary>
		/// Blocks the calling thread for the given number of milliseconds. On the main thread this
		/// stalls the frame.
		/// </summary>
		public static void Delay(int duration) {
			Thread.Sleep(duration);
		}
	}



}
