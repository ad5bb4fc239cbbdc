/*
 * Drives scene changes through an intermediate loading scene. MoveToScene records the current
 * scene, loads LoadingScene and parks the target in NextScene. StartLoading then starts an async
 * load that is held back from activating, GetLoadProgress reports on it, and ActivateScene lets it
 * switch in. Passing immediately loads the target directly and clears NextScene. It also carries
 * small hand-off values between scenes: the destination after a cartoon and a read-once map view
 * flag.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace game
{
    public class CSceneManager : MonoBehaviour
    {
	    public string PreviousSceneName { get; private set; }

        public string AfterLevelCartoonScene;
	    public int LevelAfterCartoon;
		private bool _mapCeViewFlag = false;

        public Scene ActiveScene => SceneManager.GetActiveScene();

        private AsyncOperation _async;

	    /// <summary>
	    /// Read-once flag: the getter returns the stored value and resets it to false, so only the
	    /// first read after MoveToCeMapScene sees true.
	    /// </summary>
	    public bool MapSceneCeViewFlag {
		    get
		    {
			    bool f = _mapCeViewFlag;
			    _mapCeViewFlag = false;
			    return f;
		    }
		    set { _mapCeViewFlag = value; }
        }

        public string GetAfterCartoonScene()
        {
	        // A positive LevelAfterCartoon is used once. For example, 5 gives Level_5 and resets
	        // the field to 0, so the next call falls back to MapScene.
	        if (LevelAfterCartoon > 0)
	        {
		        string s = string.Format("Level_{0}", LevelAfterCartoon);
		        LevelAfterCartoon = 0;
		        return s;
	        }

            return "MapScene";
        }
        
        public string GetActiveSceneName()
        {
	        string activeScene = SceneManager.GetActiveScene().name;
	        return activeScene;
        }
        
        public int GetActiveLevelNumber()
        {
	        string activeScene = GetActiveSceneName();
	        try
	        {
	            // Joins every digit in the scene name, so Level_12 gives 12. A name with no
	            // digits, or too many to fit an int, makes the conversion throw and yields 0.
	            return System.Convert.ToInt32(new string(activeScene.Where(char.IsDigit).ToArray()));
	        }
	        catch
	        {
		        return 0;
	        }
        }

		
        
        public void MoveToRelatedMapScene()
        {
	        MoveToScene("MapScene", false);
        }
        
        public void MoveToCeMapScene()
        {
	        MapSceneCeViewFlag = true;
	        MoveToScene("MapScene", false);
        }
        
        public void MoveToScene(string sceneName, bool immediately = false)
        {
	        PreviousSceneName = ActiveScene.name;
	        if (immediately)
	        {
		        SceneManager.LoadScene(sceneName);
		        NextScene = "";
		        return;
	        }
	        
	        // The loading scene comes first; the real target waits in NextScene until StartLoading
	        // is called.
	        SceneManager.LoadScene("LoadingScene");
	        NextScene = sceneName;
        }

		public void LoadLevel(int lvlNumber)
        {
	        string levelName = "Level_" + lvlNumber;
	        MoveToScene(levelName, false);
        }

        public void RestartCurrentScene()
        {
	        string activeScene = ActiveScene.name;
            MoveToScene(activeScene, false);
        }
        

        public string NextScene = "";
        
        public void StartLoading()
        {
	        if (NextScene == "")
		        return;
	        StartCoroutine(Load());
        }

        public float GetLoadProgress()
        {
	        // -1 means no async load has been started yet.
	        if (_async == null)
		        return -1f;
	        if (_async.isDone)
		        return 1f;
	        return _async.progress;
        }

        /// <summary>
        /// Requires StartLoading to have run first, otherwise _async is still null.
        /// </summary>
        public void ActivateScene()
        {
	        _async.allowSceneActivation = true;
        }

        IEnumerator Load()
        {
	        _async = SceneManager.LoadSceneAsync(NextScene);
	        // With activation off, Unity loads the scene in the background but keeps progress
	        // below 1 and isDone false until ActivateScene sets the flag back to true.
	        _async.allowSceneActivation = false;
	        yield return _async;
        }

        public void ReloadCurrentScene()
        {
	        MoveToScene(GetActiveSceneName(), false);
        }
    }
}
