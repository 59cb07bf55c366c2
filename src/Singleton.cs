/*
 * MonoBehaviour base that finds and caches the single scene instance of T. The static field is
 * separate for each closed type T, so every subclass keeps its own cached instance. Instance finds
 * it lazily with FindObjectOfType, while InitSingleton lets a component claim the slot itself and
 * run its Init hook.
 */
using UnityEngine; 

public class Singleton<T> : MonoBehaviour 
where T : Singleton<T> {
	private static T _mInstance;
	//---------------------------------------------------------------------
	public static T Instance {
        get {
			// Unity's overloaded null check also treats a destroyed instance as missing, so the
			// scene is searched again on every access until an instance exists.
			if (_mInstance==null) {
				_mInstance = FindObjectOfType(typeof(T)) as T;
				
				if (_mInstance == null) {
					Debug.LogError("An instance of " + typeof(T) + " is needed in the scene, but there is none.");
				}
			}
            return _mInstance;
        }
    }
	
	//---------------------------------------------------------------------
	protected virtual void Init() {}
	
	//---------------------------------------------------------------------
	protected static void MakePerstent() {
		// This goes through Instance, so it can trigger the scene search and will fail if none is
		// found.
		DontDestroyOnLoad(Instance.gameObject);
	}

    static void CreateInstance () {
        T[] __objectList = FindObjectsOfType(typeof(T)) as T[]; 
        if(__objectList.Length != 0) {
            if(__objectList.Length == 1) {
                _mInstance = __objectList[0];
                _mInstance.gameObject.name = typeof(T).Name;
                return;
            }
            else {
                Debug.LogError("You have more than one " + typeof(T).Name + " in the scene. You only need 1, it's a singleton!");
                foreach(T __inst in __objectList) {
                    Destroy(__inst.gameObject);
                }
            }
        }
 
        GameObject __newGameObj = new GameObject(typeof(T).Name, typeof(T));
        _mInstance = __newGameObj.GetComponent<T>();
    }

    protected static bool Exists() {
        return (_mInstance != null);
    }
 
    protected void InitSingleton() {
        // Init runs only when this component becomes the cached instance, not when one is already
        // set.
        if(!_mInstance) {
            _mInstance = GetComponent<T>();

			Init();
		}
    }
}
