/*
 * A single reusable tooltip bubble. ShowBubble fills it from a BubbleInfo, and HideBubble pushes
 * it back in depth and drops that info. Start gathers the Text and Image children of each row into
 * parallel lists, and the need and income rows are filled slot by slot from them, so slot i's text
 * and image go together. While info is set, Update moves the bubble onto the followed object and
 * FlipBubble clamps it horizontally and flips it below the point near the top edge. The level's
 * resource-change event rebuilds the need row so shortage colours track current stock.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CBubble : MonoBehaviour
    {
        public Text Title;
        public Text AdditionalText;
        public Text PostfixText;
        public GameObject NeedRow;
        public GameObject IncomeRow;
        public GameObject LackRow;
        public GameObject LeftRow;
        public GameObject Pictures;

        /// <summary>
        /// The info being shown; null means hidden, and Update, FlipBubble and UpdateBubble do
        /// nothing while it is null.
        /// </summary>
        private BubbleInfo _bubbleInfo;
        private RectTransform _bubbleRectTransform;
        /// <summary>
        /// Hero types missing from this map are skipped, not shown, in both the need row and the
        /// picture squares.
        /// </summary>
        public PeopleTypeToSpriteDict PeopleTypeToSprite = new PeopleTypeToSpriteDict();

        private readonly List<Text> _incomeTexts = new List<Text>();
        private readonly List<Image> _incomeImages = new List<Image>();
        private readonly List<Text> _needTexts = new List<Text>();
        private readonly List<Image> _needImages = new List<Image>();
        private readonly List<Text> _lackTexts = new List<Text>();
        private readonly List<Image> _lackImages = new List<Image>();
        private readonly List<Text> _leftTexts = new List<Text>();
        private readonly List<Image> _leftImages = new List<Image>();

        /// <summary>
        /// Both colours are sampled from the prefab in Start: bright from the first need value
        /// text, used for amounts the player cannot afford, and default from the first income value
        /// text, used otherwise.
        /// </summary>
        private Color _defaultColor;
        private Color _brightColor;

        private CProgressBar _timebar;
        private TextReplaceController _textReplaceController;

        private void Awake()
        {
            _textReplaceController = GameController.Instance.GetTextReplaceController();
        }

        private void Start()
        {
            gameObject.SetActive(true);
            _bubbleRectTransform = GetComponent<RectTransform>();
            InitTextRows();

            // Each of these rows must keep at least one Text after InitTextRows drops its first
            // one, or indexing [0] throws.
            _brightColor = _needTexts[0].color;
            _defaultColor = _incomeTexts[0].color;

            CLevelController.Instance.OnResourceCountChange.AddListener(UpdateBubble);
        }

        /// <summary>
        /// In every row the first Text found is dropped so it is never used as a value slot, while
        /// all Images are kept. Value text k and image k form one slot, so the row's children must
        /// be ordered to match. The left and lack rows are optional, and the need and income rows
        /// are not.
        /// </summary>
        private void InitTextRows()
        {
            _incomeTexts.AddRange(IncomeRow.GetComponentsInChildren<Text>());
            // A row with no Text child makes RemoveAt throw here.
            _incomeTexts.RemoveAt(0);
            _needTexts.AddRange(NeedRow.GetComponentsInChildren<Text>());
            _needTexts.RemoveAt(0);

            if (LeftRow != null)
            {
                _leftImages.AddRange(LeftRow.GetComponentsInChildren<Image>());
                _leftTexts.AddRange(LeftRow.GetComponentsInChildren<Text>());
                _leftTexts.RemoveAt(0);
            }

            if (LackRow != null)
            {
                _lackImages.AddRange(LackRow.GetComponentsInChildren<Image>());
                _lackTexts.AddRange(LackRow.GetComponentsInChildren<Text>());
                _lackTexts.RemoveAt(0);
            }

            _incomeImages.AddRange(IncomeRow.GetComponentsInChildren<Image>());
            _needImages.AddRange(NeedRow.GetComponentsInChildren<Image>());
        }

        public void ShowBubble(BubbleInfo bubbleInfo)
        {
            // An info with no title is ignored outright: the old contents, position and stored
            // info stay as they were.
            if (bubbleInfo.Title == null)
            {
                return;
            }

            _bubbleInfo = bubbleInfo;
            // Title holds a lookup key, not display text; it is translated here.
            Title.text = _textReplaceController.GetTextByKey(_bubbleInfo.Title);

            AdditionalText.gameObject.SetActive(!string.IsNullOrEmpty(_bubbleInfo.AdditionalText));
            if (!string.IsNullOrEmpty(_bubbleInfo.AdditionalText))
            {
                AdditionalText.text = _bubbleInfo.AdditionalText;
            }

            // Each Set…Line call reports whether it placed anything, so an empty row is hidden
            // rather than left with stale slots.
            NeedRow.SetActive(SetNeedLine());
            IncomeRow.SetActive(SetIncomeLine());
            Pictures.SetActive(false);

            // A pivot y of -0.17 puts the pivot below the rect, so the bubble sits above the given
            // point with a gap of 17% of its height. FlipBubble may switch it to 1.17 to hang the
            // bubble below instead.
            _bubbleRectTransform.pivot = new Vector2(0.5f, -0.17f);
            // Depth -10 is short-lived: FlipBubble resets z to -25 on each frame while info is
            // set, and HideBubble uses -100 instead of deactivating.
            _bubbleRectTransform.position = new Vector3(_bubbleInfo.Position.x, _bubbleInfo.Position.y, -10);
        }

        /// <summary>
        /// Squares are filled in child order: heroes first, taken from the end of the filtered hero
        /// list, then required sprites, also from the end, and any squares left over are hidden.
        /// For example, two heroes, one sprite and four squares give hero[1], hero[0], sprite[0],
        /// then one hidden square.
        /// </summary>
        private void SetPictures()
        {
            if (Pictures == null)
            {
                return;
            }

            var heroesInBubble = _bubbleInfo.Heroes?.FindAll(h => PeopleTypeToSprite.ContainsKey(h)) ?? new List<E_PEOPLE_TYPE>();
            var heroCount = heroesInBubble.Count;
            var bubbleInfoRequiredResCount = _bubbleInfo.RequiredRes.Count;
            if (heroCount == 0 && bubbleInfoRequiredResCount == 0)
            {
                Pictures.SetActive(false);
            }
            else
            {
                Pictures.SetActive(true);
                foreach (Transform square in Pictures.transform)
                {
                    if (heroCount > 0)
                    {
                        square.GetComponent<Image>().sprite = PeopleTypeToSprite[heroesInBubble[heroCount - 1]];
                        square.gameObject.SetActive(true);
                        heroCount--;
                    }
                    else if (bubbleInfoRequiredResCount > 0)
                    {
                        square.GetComponent<Image>().sprite = _bubbleInfo.RequiredRes[bubbleInfoRequiredResCount - 1];
                        square.gameObject.SetActive(true);
                        bubbleInfoRequiredResCount--;
                    }
                    else
                    {
                        square.gameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Only the need row is rebuilt on a resource change, because its red shortage marks depend
        /// on current stock; the income row is left as shown.
        /// </summary>
        private void UpdateBubble()
        {
            if (!gameObject.activeSelf || _bubbleInfo == null)
            {
                return;
            }
            NeedRow.SetActive(SetNeedLine());
        }

        private void Update()
        {
            // Only x and y follow the target; z keeps the bubble's own depth.
            if (_bubbleInfo?.FollowGameObject != null)
            {
                _bubbleRectTransform.position = new Vector3(_bubbleInfo.FollowGameObject.transform.position.x, _bubbleInfo.FollowGameObject.transform.position.y, _bubbleRectTransform.position.z);
            }
            FlipBubble();
        }

        private void FlipBubble()
        {
            if (_bubbleInfo == null)
            {
                return;
            }

            _bubbleRectTransform.position = new Vector3(_bubbleRectTransform.position.x, _bubbleRectTransform.position.y, -25);
            // Anchored x and y are read after the depth change, adjusted, and written back
            // together on the last line.
            var position = _bubbleRectTransform.anchoredPosition;
            var uiMinSize = transform.parent.GetComponent<RectTransform>().sizeDelta / 2f;
            // If the bubble's top, with an 80-unit margin, reaches half the parent's height, the
            // pivot flips so the bubble hangs below the point. For example, with a parent height
            // of 1080 the limit is 540, and y 300 plus height 200 plus 80 gives 580, so it flips.
            // Only ShowBubble sets the pivot back.
            if (position.y + _bubbleRectTransform.sizeDelta.y + 80 >= uiMinSize.y)
            {
                _bubbleRectTransform.pivot = new Vector2(0.5f, 1.17f);
            }

            // Horizontal clamp range: a parent width of 1920 and a bubble width of 400 give
            // moveAmount 960 − 200 = 760, so x stays within ±760.
            var moveAmount = uiMinSize.x - (_bubbleRectTransform.sizeDelta.x / 2f);
            position.x = Mathf.Clamp(position.x, -moveAmount, moveAmount);
            _bubbleRectTransform.anchoredPosition = position;
        }

        public void HideBubble()
        {
            // The bubble stays active, so Update keeps running, but with null info it neither
            // follows nor flips.
            _bubbleRectTransform.position = new Vector3(_bubbleRectTransform.position.x, _bubbleRectTransform.position.y, -100);
            _bubbleInfo = null;
        }

        private bool SetIncomeLine()
        {
            // The displayed income is the raw income after every level bonus, not IncomeRes
            // itself.
            var res = CLevelController.Instance.ApplyAllResourceBonuses(_bubbleInfo.IncomeRes);

            // Clearing comes before the empty check, so old values never linger even when the row
            // ends up hidden.
            ClearIncomeLine();
            if (res == null || res.Count == 0)
            {
                return false;
            }

            res = res.GetVisibleResources();

            var i = 0;
            foreach (var pair in res)
            {
                // The row needs at least as many slots as visible resources, since the index runs
                // through them in step.
                SetResource(_incomeTexts[i], _incomeImages[i], pair, false);
                i++;
            }

            // Filtering for visible entries can leave nothing, in which case the row is hidden
            // even though the bonus result had entries.
            return res.Count > 0;
        }

        private bool SetNeedLine()
        {
            // Needed resources come first, then hero, required and big sprites, each added with
            // amount 0. SetResource shows any amount of 0 or less as an icon with no number.
            var res = _bubbleInfo.NeedRes.GetVisibleResources();

            _bubbleInfo.Heroes
                .FindAll(h => PeopleTypeToSprite.ContainsKey(h))
                .ForEach(h => res.AddResource(PeopleTypeToSprite[h], 0));
            _bubbleInfo.RequiredRes.ForEach(r => res.AddResource(r, 0));
            if (_bubbleInfo.BigSprite != null)
            {
                res.AddResource(_bubbleInfo.BigSprite, 0);
            }

            // With nothing to show, it returns before clearing; the caller then hides the whole
            // row, so the old slots don't matter.
            if (res.Count == 0)
            {
                return false;
            }

            ClearNeedLine();
            var i = 0;
            foreach (var pair in res)
            {
                SetResource(_needTexts[i], _needImages[i], pair, 
                           !_bubbleInfo.RedTextDisabled && !CLevelController.Instance.EnoughResource(pair.Key, pair.Value));
                i++;
            }

            // Postfix text is refreshed only when the need row has content; on the early return it
            // keeps its last state.
            PostfixText.gameObject.SetActive(!string.IsNullOrEmpty(_bubbleInfo.PostfixText));
            if (!string.IsNullOrEmpty(_bubbleInfo.PostfixText))
            {
                PostfixText.text = _bubbleInfo.PostfixText;
            }

            return res.Count > 0;
        }

        /// <summary>
        /// Shows the amount only when it is positive, in bright or default colour. The image and
        /// its parent are always switched on, because the clear methods may have turned off a
        /// text's parent container.
        /// </summary>
        private void SetResource(Text text, Image image, KeyValuePair<Sprite, int> res, bool redText = false)
        {
            if (res.Value > 0)
            {
                text.gameObject.SetActive(true);
                text.text = res.Value.ToString();
                text.color = redText ? _brightColor : _defaultColor;
            }
            else
            {
                text.gameObject.SetActive(false);
            }
            image.transform.parent.gameObject.SetActive(true);
            image.gameObject.SetActive(true);
            image.sprite = res.Key;
        }

        /// <summary>
        /// Every need slot is hidden, container included, so slots beyond the current count stay
        /// off after refilling.
        /// </summary>
        private void ClearNeedLine()
        {
            _needImages.ForEach(i => i.gameObject.SetActive(false));
            _needTexts.ForEach(t =>
            {
                t.gameObject.SetActive(false);
                t.transform.parent.gameObject.SetActive(false);
            });
        }

        private void ClearIncomeLine()
        {
            _incomeImages.ForEach(i => i.gameObject.SetActive(false));
            _incomeTexts.ForEach(t =>
            {
                t.transform.parent.gameObject.SetActive(false);
                t.gameObject.SetActive(false);
            });
        }

        private void ClearLackLine()
        {
            _lackImages.ForEach(i => i.gameObject.SetActive(false));
            _lackTexts.ForEach(t => t.gameObject.SetActive(false));
        }

        private void ClearLeftLine()
        {
            _leftImages.ForEach(i => i.gameObject.SetActive(false));
            _leftTexts.ForEach(t => t.gameObject.SetActive(false));
        }
    }
}
