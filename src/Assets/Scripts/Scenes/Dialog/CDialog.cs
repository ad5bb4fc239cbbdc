/*
 * Shows a dialog as a run of statements, each on a left or right panel with the speaking
 * character's prefab. PlayDialog starts PlayDialogCoroutine, which pauses game time. It then moves
 * on one statement each time Next sets _next, until the statements run out or Skip sets _skip.
 * ShowNextStatement fills the text, swaps the character and slides the panel in, and HidePanel
 * restores time and hides everything.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using ScriptableObjects;

namespace game
{
    public class CDialog : MonoBehaviour
    {
        [SerializeField]
        private Transform _characterLeftTransform, _characterRightTransform;
        [SerializeField]
        private Text _textLeft, _textRight;
        [SerializeField]
        private GameObject _leftPanel, _rightPanel;
        [SerializeField]
        private DialogCharactersSO _charactersDataSo;
        private readonly int _maxLength = 150;

        private string _textPart;
        private AudioSource _audioSource;
        private TextReplaceController _textReplaceController;
        private GameObject _panel;
        private Coroutine _animationCoroutine;
        /// <summary>
        /// Resting x positions of the two panels, read in Awake; each slide-in animation ends at
        /// these values.
        /// </summary>
        private float _leftPanelXPos, _rightPanelXPos;

        private DialogSO _currentDialog;
        private Coroutine _playDialogCoroutine;
        private bool _next;
        private bool _skip;

        private void Awake()
        {
            _textReplaceController = GameController.Instance.GetTextReplaceController();

            _leftPanelXPos = _leftPanel.GetComponent<RectTransform>().anchoredPosition.x;
            _rightPanelXPos = _rightPanel.GetComponent<RectTransform>().anchoredPosition.x;

            // The dialog UI is the first child of this object and stays hidden until a dialog
            // plays.
            _panel = transform.GetChild(0).gameObject;
            _panel.SetActive(false);
        }

        public void PlayDialog(DialogSO dialogSo)
        {
            _currentDialog = dialogSo;
            
            // A null or empty dialog only hides the panel and never pauses time.
            if (_currentDialog == null || _currentDialog.Statements.Count == 0)
            {
                HidePanel();
                return;
            }
            
            // Stops a dialog that is still running, so only one coroutine reads _next and _skip.
            if (_playDialogCoroutine != null)
            {
                StopCoroutine(_playDialogCoroutine);
            }
            
            _playDialogCoroutine = StartCoroutine(PlayDialogCoroutine());
        }

        private IEnumerator PlayDialogCoroutine()
        {
            _rightPanel.SetActive(false);
            _leftPanel.SetActive(false);
            _panel.SetActive(true);
            // Game time stays frozen while the dialog runs; yield return null still resumes every
            // frame at time scale zero, so the loop keeps polling.
            Time.timeScale = 0f;

            int currentStatementIndex = -1;
            _skip = false;
            // _next starts true so the first statement shows on the first pass without waiting for
            // Next.
            _next = true;
            bool currentStatementIsFromRight = _currentDialog.StartFormRight;
            var statements = _currentDialog.GetStatements();
            while (currentStatementIndex < statements.Count && !_skip)
            {
                if (_next)
                {
                    _next = false;
                    // Moving past the last index skips the display, and the while condition then
                    // ends the loop.
                    if (++currentStatementIndex >= statements.Count)
                    {
                        continue;
                    }

                    ShowNextStatement(statements[currentStatementIndex]);
                }
                
                yield return null;
            }

            HidePanel();
        }

        public void Next()
        {
            if (!_panel.activeSelf)
            {
                return;
            }
            
            _next = true;
        }

        public void Skip()
        {
            _skip = true;
        }

        private void ShowNextStatement(DialogStatement statement)
        {
            if (statement.ShowFromRight)
            {
                _textRight.text = _textReplaceController.GetTextByKey(statement.ReplicaTranslationKey);
            }
            else
            {
                _textLeft.text = _textReplaceController.GetTextByKey(statement.ReplicaTranslationKey);
            }
            _rightPanel.SetActive(statement.ShowFromRight);
            _leftPanel.SetActive(!statement.ShowFromRight);

            var characterHolder = statement.ShowFromRight ? _characterRightTransform : _characterLeftTransform;
            // Clears the previous character on this side, going backwards over the children.
            for (int i = characterHolder.childCount - 1; i >= 0; i--)
            {
                Destroy(characterHolder.GetChild(i).gameObject);
            }
            var charData = _charactersDataSo.Characters[statement.CharacterAssetKey];
            var characterObj = Instantiate(charData.DialogPrefab, characterHolder);
            // Mirrors the prefab when the side differs from the one it is made for: a character
            // with RightSidePosDefault false shown from the right gets -1, which flips its x scale
            // and the sign of its anchored x.
            var localScaleX = (statement.ShowFromRight ^ charData.RightSidePosDefault) ? -1f : 1f;
            var rectTransform = characterObj.GetComponent<RectTransform>();
            rectTransform.localScale = Vector3.Scale(rectTransform.localScale, new Vector3(localScaleX, 1f, 1f));
            rectTransform.anchoredPosition = rectTransform.anchoredPosition * new Vector2(localScaleX, 1f);

            // Cancels a slide still running from the previous statement.
            if (_animationCoroutine != null)
            {
                StopCoroutine(_animationCoroutine);
            }

            // Slides the active panel in from 1000 units past its own edge to its resting x over
            // 0.3; a right panel resting at 200 moves from 1200 to 200.
            _animationCoroutine = StartCoroutine(CommonIncludes.UniversalTimeLerp(
                statement.ShowFromRight ? (_rightPanelXPos + 1000f) : (_leftPanelXPos - 1000f),
                statement.ShowFromRight ? _rightPanelXPos : _leftPanelXPos,
                0.3f,
                (x) =>
                {
                    var rt = (statement.ShowFromRight ? _rightPanel : _leftPanel).GetComponent<RectTransform>();
                    var pos = rt.anchoredPosition;
                    pos.x = x;
                    rt.anchoredPosition = pos;
                }
            ));
        }

        private void HidePanel()
        {
            // Also stops the slide and, when called from PlayDialogCoroutine, that coroutine
            // itself, before time is restored.
            StopAllCoroutines();
            Time.timeScale = 1f;
            _panel.SetActive(false);
        }
    }
}
