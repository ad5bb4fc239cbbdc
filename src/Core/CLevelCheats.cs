/*
 * Gives keyboard cheats during a level, and removes itself unless the game controller allows
 * gameplay cheats or the game runs in the editor. Digit keys from 1 upward each add 50 of the
 * matching cheatsResources sprite. The added amounts are collected in one ResourceList and passed
 * to the level controller in the same frame. Keypad Enter calls an ICheat on the same object, 0
 * re-sets the current camera, and keypad plus and minus double or halve the time scale.
 */
using CardGame;
using UnityEngine;

namespace game
{
    public class CLevelCheats : MonoBehaviour
    {
        public Sprite[] cheatsResources;
        ResourceList _addCheatRes;

        void Start()
        {
            if (!GameController.Instance.IsGamePlayCheats && !Application.isEditor)
            {
                // Only this component is destroyed, so the GameObject and its other components
                // stay.
                Destroy(this);
                return;
            }

            _addCheatRes = new ResourceList();
        }

        void Update()
        {
            for (int i = 0; i < cheatsResources.Length; i++)
            {
                var res = cheatsResources[i];
                // Element i is bound to the key code i steps past Alpha1, so element 0 is key 1
                // and element 8 is key 9.
                if (Input.GetKeyUp((KeyCode) ((int) KeyCode.Alpha1 + i)))
                {
                    _addCheatRes.AddResource(res, 50);
                }
            }

            // IsEmpty ignores hidden sprites, so amounts for sprites with tiny textures are never
            // sent to the level controller.
            if (!_addCheatRes.IsEmpty())
            {
                CLevelController.Instance.AddResources(_addCheatRes);
                // Positive amounts are set to zero rather than removed, so the same keys are
                // reused in later frames.
                _addCheatRes.RemovePositiveValues();
            }

            if (Input.GetKeyUp(KeyCode.KeypadEnter))
            {
                var cheater = GetComponent<ICheat>();
                cheater?.NumPadEnterCheat();
            }

            if (Input.GetKeyUp(KeyCode.Alpha0))
            {

                    Camera.SetupCurrent(GameObject.Find("Main Camera").GetComponent<Camera>());

                    GameObject.Find("BG Camera").GetComponent<Camera>().enabled = false;
                    GameObject.Find("BG Camera").GetComponent<Camera>().enabled = true;
            }

            // Presses compound: two plus presses take 1 to 4, and a minus press then gives 2.
            if (Input.GetKeyUp(KeyCode.KeypadPlus)) Time.timeScale = Time.timeScale * 2f;

            if (Input.GetKeyUp(KeyCode.KeypadMinus)) Time.timeScale = Time.timeScale / 2f;
        }
    }
}
