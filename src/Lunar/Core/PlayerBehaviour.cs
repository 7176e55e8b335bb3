using UnityEngine;

namespace Lunar.Core {
	
	// base class for player behaviours (logic for player's in-world functionality)
	public class PlayerBehaviour : MonoBehaviour {
		
		// stores a local player instance
		private PlayerInstance _playerInstance;
		
		// gets the active player's state
		public PlayerState playerState {
			get {
				if(playerInstance == null) {
					return null;
				}
				return playerInstance.State;
			}
		}
		
		// gets the active player instance
		public PlayerInstance playerInstance {
			get {
				// check player cache
				if(_playerInstance == null) {
					// loop up the transform hierarchy
					for(Transform p = transform; p != null; p = p.parent) {
						// check for bound player instance
						_playerInstance = p.GetComponent<PlayerInstance>();
						if(_playerInstance != null) {
							break;
						}
					}
					// check game manager
					if(_playerInstance == null && GameManager.Instance != null) {
						// Fallback used only when no ancestor has a PlayerInstance; it takes
						// player 0. A null result is not cached, so the search reruns on every
						// access.
						_playerInstance = GameManager.Instance.FindPlayer(0);
					}
				}
				return _playerInstance;
			}
		}
		
		// attempts to load an object from resources
		public static GameObject LoadObject(string name, Transform parent) {
			// load object
			GameObject prefab = Resources.Load<GameObject>("GUI/Prefabs/" + name);
			if(prefab == null) {
				Debug.LogError("Could not find object: " + name);
				return null;
			}
			GameObject obj = GameObject.Instantiate(prefab);
			// Drops the "(Clone)" suffix Instantiate adds.
			obj.name = name;
			// Parent must not be null. Only the root object takes the parent's layer; its children
			// keep their own.
			obj.layer = parent.gameObject.layer;
			// bind to parent
			obj.transform.SetParent(parent, false);
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			return obj;
		}
	}
}
