/*
 * Runs a three-bout jousting minigame. A start coroutine shuffles opponent names and sprite sets,
 * then a per-bout coroutine plays a countdown, a click-driven run-up, a slowed-time targeting
 * phase and the clash, and calls itself for the next bout until all bouts are done; after that a
 * results panel is filled in. Distances, speeds and bout counters are fields shared by the
 * coroutines and the per-frame step helpers, which first scroll parallax textures and then move
 * the knights' transforms. The bout outcome comes from LastHit, mapped to a FightResult that picks
 * the animation, sound, points and win flag. InitLayers must run before any SpritePositionSet
 * call.
 */
namespace tournament
{
    using System.Collections;
    using System.Text;
    using System.Collections.Generic;

    using UnityEngine;
    using game;
    using UnityEngine.UI;
    using CardGame;

    public class TournamentController : MonoBehaviour, ICheat
    {
        /// <summary>
        /// Forward speeds of the player (left) and opponent (right). ResetParams zeroes them,
        /// AccelerationStep raises them during the run-up, and they are multiplied by 12 for the
        /// on-screen charge, so later threshold checks see the scaled values.
        /// </summary>
        public float SpeedLeft;
        public float SpeedRight;
        /// <summary>
        /// Value that ResetParams copies into both distance counters at the start of each bout.
        /// </summary>
        public float StartDistance;
        /// <summary>
        /// Seconds of run-up left; ResetParams sets it to 3 and AccelerationStep subtracts
        /// deltaTime from it.
        /// </summary>
        public float AccelerationTime;

        public bool IsTutorialEnabled;

        [Header("MUSIC")]
        public string MusicClipName = "random";

        public Panel MenuPanel;

        public RectTransform powermeter;

        public Animator knightLeft;
        public Animator knightRight;
        public Animator horseLeft;
        public Animator horseRight;

        /// <summary>
        /// Targeting outcome; the bout waits while it is TARGETING, and closing the menu re-shows
        /// HitPanel only in that state.
        /// </summary>
        public HitMenuState LastHit;
        public HitPanelControl HitPanel;

        public Animation Bubble;

        /// <summary>
        /// Starts as a localization key; TournamentStart replaces it with the translated text.
        /// </summary>
        public string GGName;

        public Sprite[] HorseHeads;
        public Sprite[] HorseLeg;
        public Sprite[] HorseReins;
        public Sprite[] HorseTail;
        public Sprite[] Blanket;

        public Sprite[] KnightHeads;
        public Sprite[] KnightShild;
        public Sprite[] KnightSpears;

        /// <summary>
        /// Indexed by SoundIndex values, so its order must match that enum.
        /// </summary>
        public AudioClip[] AudioClips;
        private string[] knightNames;
        private string[] knightSecondNames;
        /// <summary>
        /// Shuffled permutation of horse sprite indices, paired with Blanket entries in
        /// SetEnemyColors.
        /// </summary>
        private int[] horseRemap;

        /// <summary>
        /// One scroll factor per parallax layer; its length sets how many children of "left" and
        /// "right" InitLayers reads.
        /// </summary>
        public float[] multiplierLayerSpeed;
        private Material[] RightLayers;
        private Material[] LeftLayers;

        private int speedId = Animator.StringToHash("speed"); 
        private int stopId = Animator.StringToHash("stop");
        private int runId = Animator.StringToHash("run");

        /// <summary>
        /// Scroll counters for each side; both start at StartDistance and shrink by speed times
        /// deltaTime, and the knights meet once their sum drops to zero or below.
        /// </summary>
        private float leftCurrentDistance;
        private float rightCurrentDistance;

        private string textureName = "_MainTex";
        /// <summary>
        /// Added only to layer 0 offsets; it is set to (0, 10) at start and to a horizontal offset
        /// once the run-up ends.
        /// </summary>
        private Vector2 ZeroOffset;

        private int layerCount;

        private int fightCount;

        /// <summary>
        /// 1-based number of the current bout, also used directly as the index into the shuffled
        /// name arrays.
        /// </summary>
        private int fightNumber;
        /// <summary>
        /// Number of the last bout the player lost, 0 while none was lost.
        /// </summary>
        private int lastLose;
        private int winCount;
        /// <summary>
        /// Win flag per bout, indexed by fightNumber - 1.
        /// </summary>
        private bool[] wins;

        private int totalPoints;

        /// <summary>
        /// Speed thresholds compared with the scaled SpeedLeft in FightResultByLastHit and
        /// ShowBubble.
        /// </summary>
        private float _normalSpeed = 6f;
        private float _highSpeed = 9f;

        private float _difficultyTimeScale;

        private GameController _gc;

        private TextReplaceController _textReplaceController;

        /// <summary>
        /// Each value is the index of its clip in AudioClips.
        /// </summary>
        private enum SoundIndex
        {
            NONE = -1,
            HORSES = 0,
            CLICK_ON_TAGRET = 1,
            FALLEN_FROM_HORSE = 2,
            HIT_ON_SHILD = 3,
            LOSE = 4,
            SPEAR_TO_ARMOR_HIT = 5,
            START_BATTLE = 6,
            VICTORY = 7,
            TICK = 8
        };

        private void Awake()
        {
            _gc = GameController.Instance;
            _textReplaceController = _gc.GetTextReplaceController();
        }

        /// <summary>
        /// Hooks the menu so opening it hides the hit panel and closing it brings the panel back
        /// only mid-targeting.
        /// </summary>
        private void Start()
        {
            _gc.GetSoundManager().StartMusicClip(MusicClipName);
            StartCoroutine(TournamentStart());

            MenuPanel.OnPanelOpened.AddListener(() =>
            {
                if (HitPanel.gameObject.activeSelf)
                {
                    HitPanel.gameObject.SetActive(false);
                }
            });

            MenuPanel.OnPanelClosed.AddListener(() =>
            {
                if (LastHit == HitMenuState.TARGETING)
                {
                    HitPanel.gameObject.SetActive(true);
                }
            });
        }


        /// <summary>
        /// Takes the i-th child of the "left" and "right" roots as layer i; each root needs at
        /// least as many children as multiplierLayerSpeed has entries.
        /// </summary>
        private void InitLayers()
        {
            layerCount = multiplierLayerSpeed.Length;
            RightLayers = new Material[layerCount];
            LeftLayers = new Material[layerCount];

            Transform leftLayersRoot = transform.Find("left");
            Transform rightLayersRoot = transform.Find("right");

            for (int i = 0; i < layerCount; i++)
            {
                LeftLayers[i] = leftLayersRoot.GetChild(i).GetComponent<Renderer>().material;
                RightLayers[i] = rightLayersRoot.GetChild(i).GetComponent<Renderer>().material;
            }

            SpritePositionSet();
        }

        /// <summary>
        /// Builds 45 name and surname keys ("sir_1"... and "sec_1"...), shuffles them with the
        /// horse, blanket, head, shield and spear sets, resets the counters, then runs the dialog,
        /// all bouts and the results screen in turn.
        /// </summary>
        public IEnumerator TournamentStart()
        {
            Time.timeScale = 1f;

            GGName = _textReplaceController.GetTextByKey(GGName);
            knightNames = new string[45];
            knightSecondNames = new string[45];
            for (int i = 0; i < knightNames.Length; i++)
            {
                knightNames[i] = "sir_" + (i + 1);
                knightSecondNames[i] = "sec_" + (i + 1);
            }

            InitLayers();
            ResetParams();

            // Set after ResetParams, so the SpritePositionSet inside ResetParams still used the
            // default zero offset.
            ZeroOffset = new Vector2(0f, 10f);

            horseRemap = new int[HorseHeads.Length];
            for (int i = 0; i < horseRemap.Length; i++)
            {
                horseRemap[i] = i;
            }

            // Names and surnames are shuffled independently, so each opponent gets a random
            // combination.
            horseRemap = MixFirstN<int>(horseRemap);
            knightNames = MixFirstN<string>(knightNames);
            knightSecondNames = MixFirstN<string>(knightSecondNames);

            Blanket = MixFirstN<Sprite>(Blanket);

            KnightHeads = MixFirstN<Sprite>(KnightHeads);
            KnightShild = MixFirstN<Sprite>(KnightShild);
            KnightSpears = MixFirstN<Sprite>(KnightSpears);

            fightCount = 3;

            lastLose = 0;
            winCount = 0;
            totalPoints = 0;
            fightNumber = 1;
            wins = new bool[fightCount];

            GetComponent<InGameDialog>().StartInGameDialog();
            yield return new WaitForSeconds(0.2f);

            yield return TournamentSequence();
            ShowGameResults();
        }

        /// <summary>
        /// Plays one bout from reset to round-end panel, then recurses while fightNumber &lt;=
        /// fightCount.
        /// </summary>
        private IEnumerator TournamentSequence()
        {
            ResetParams();
            knightLeft.Play(stopId);
            horseLeft.Play(stopId);
            knightRight.Play(stopId);
            horseRight.Play(stopId);
            transform.Find("Canvas").Find("Center").gameObject.SetActive(true);
            SetEnemyColors();

            yield return ShowStartPanel();
            yield return CountDown();
            StartSound(SoundIndex.START_BATTLE);

            if (IsTutorialEnabled)
            {
                ShowHint("Click!", MouseClick.both);
            }

            // Waits for a release of either mouse button before the run-up starts.
            while(Input.GetMouseButtonUp(1) == false && Input.GetMouseButtonUp(0) == false)
            {
                yield return null;
            }

            knightLeft.Play(runId);
            horseLeft.Play(runId);
            knightRight.Play(runId);
            horseRight.Play(runId);
            StartSound(SoundIndex.HORSES);

            while (AccelerationTime > 0)
            {
                // While the game is paused (timeScale 0), frames pass without stepping the run-up.
                if (Time.timeScale.Equals(0f))
                {
                    yield return null;
                }
                else
                {
                    AccelerationStep();
                    MoveStep();
                    SpritePositionSet();
                    yield return null;
                }

            }


            if (IsTutorialEnabled)
            {
                ShowHint("NotClick");
            }


            // finalTime is when both sides would cover their remaining distances at current
            // speeds; offset is the left counter at that moment. Example: both counters 9, speeds
            // 2 and 1 give finalTime 18 / 3 = 6 and offset 9 - 12 = -3, which shifts layer 0
            // horizontally.
            float finalTime = (leftCurrentDistance + rightCurrentDistance) / (SpeedLeft + SpeedRight);
            float offset = leftCurrentDistance - (finalTime * SpeedLeft);
            ZeroOffset = new Vector2(offset, 0f);
           
            // Keeps moving until the counters sum to zero or less, meaning the two sides have met.
            while (-leftCurrentDistance < rightCurrentDistance)
            {

                MoveStep();
                SpritePositionSet();
                yield return null;
            }

            // Splits the meeting point evenly. Example: left -3.2 and right 3.0 give newDistance
            // 3.1, so the counters become -3.1 and 3.1.
            float newDistance = (-leftCurrentDistance + rightCurrentDistance)/2f;


            leftCurrentDistance = -newDistance;
            rightCurrentDistance = newDistance;

            transform.Find("Canvas").Find("Center").gameObject.SetActive(false);

            SpritePositionSet();
            yield return null;


            // From here the knights' transforms move in world units instead of textures scrolling.
            SpeedLeft *= 12f;
            SpeedRight *= 12f;

            // Gap that the charge closes; each MoveOverScreenStep subtracts the combined travel of
            // both knights.
            float hitDistance = 8.1f;


            while (hitDistance > 4f)
            {
                hitDistance -= MoveOverScreenStep(FightResult.NONE);
                yield return null;
            }

            // Slow motion that is stronger the faster the player rides. Example: scaled SpeedLeft
            // 18 gives 1 / (17.5 * 5), about 0.011.
            Time.timeScale = 1f / ((SpeedLeft - 0.5f) * 5f);
            LastHit = HitMenuState.TARGETING;
            HitPanel.gameObject.SetActive(true);

            if (IsTutorialEnabled)
            {
                ShowHint("Targeting", MouseClick.both);
            }

            // Targeting lasts until the gap closes or LastHit leaves TARGETING; paused frames do
            // not advance the knights.
            while (hitDistance > 0f && LastHit == HitMenuState.TARGETING)
            {
                if (Time.timeScale > 0)
                {
                    hitDistance -= MoveOverScreenStep(FightResult.NONE);
                }
                yield return null;
            }


            StartSound(SoundIndex.CLICK_ON_TAGRET);
            Time.timeScale = 1f;
            HideHint();

            // The rest of the gap is covered at normal time.
            while (hitDistance > 0f)
            {
                if (Time.timeScale > 0)
                {
                    hitDistance -= MoveOverScreenStep(FightResult.NONE);
                }
                yield return null;
            }

           

            // If no choice was made before contact, HitPanel.SetLastHit is called before LastHit
            // is mapped to a result.
            if (LastHit == HitMenuState.TARGETING)
            {
                HitPanel.SetLastHit();
            }

            FightResult result = FightResultByLastHit(LastHit);
            SoundByLastHit(LastHit);
            AnimateResult(result);

            pointsFromResult(result);

            // Relies on FightResult order: values below LEFT_FALL count as a player win.
            wins[fightNumber - 1] = result < FightResult.LEFT_FALL;
            if (wins[fightNumber - 1])
            {
                winCount++;
            }
            else
            {
                lastLose = fightNumber;
            }

            // Knights keep riding past each other in a separate coroutine; it is stopped before
            // the next bout's reset.
            Coroutine animation = StartCoroutine(moveAway(result));

            ShowBubble(LastHit, SpeedLeft);
            // The fall sound is delayed 0.5 s, and the remaining wait keeps the total pause at 2
            // s.
            float timeToKnightFall = 0.5f;
            yield return new WaitForSeconds(timeToKnightFall);

            if (result == FightResult.LEFT_FALL || result == FightResult.RIGHT_FALL)
            {
                StartSound(SoundIndex.FALLEN_FROM_HORSE);
            }

            yield return new WaitForSeconds(2f - timeToKnightFall);

            Time.timeScale = 1f;

            yield return ShowRoundEndPanel(result);

            fightNumber++;
            totalPoints += pointsFromResult(result);

            if (fightNumber <= fightCount)
            {
                StopCoroutine(animation);
                yield return TournamentSequence();
            }
        }


        /// <summary>
        /// Hides both riders, decides the overall win, plays victory or loss, and fills the shared
        /// MinigameResult panel plus this game's text fields.
        /// </summary>
        private void ShowGameResults()
        {
            knightLeft.transform.parent.gameObject.SetActive(false);
            knightRight.transform.parent.gameObject.SetActive(false);

            // Majority of bouts: with fightCount 3, 3 / 2 is 1, so two wins are needed.
            bool win = winCount > fightCount / 2;
            StartSound(win ? SoundIndex.VICTORY : SoundIndex.LOSE);

            MinigameGameData data = new MinigameGameData()
            {
                Score = totalPoints,
                LevelTime = 0,
                Medal = 1,
                Win = win,
                Counter1 = winCount,
                Type = MINIGAME_TYPE.MG_TOURNAMENT
            };

            MinigameResult result = transform.Find("Canvas").Find("Final").GetComponent<MinigameResult>();
            result.Show(data);

            string winner = win ? GGName : GetEnemyName(lastLose);

            result.transform.Find("panel_background/panel_body/Final/Winer").GetComponent<Text>().text = _textReplaceController.GetTextWithParameter<string>("Winer", winner);
            // Shows the win count when the player won and the loss count otherwise.
            result.transform.Find("panel_background/panel_body/Final/WinCount").GetComponent<Text>().text = _textReplaceController.GetTextWithParameter<int>("WinCount", (win ? winCount : fightCount - winCount));
            result.transform.Find("panel_background/panel_body/Final/LosersHead").GetComponent<Text>().text = _textReplaceController.GetTextByKey("Losers");

            StringBuilder sb = new StringBuilder();
            // Lists the opponents of bouts the player won; j numbers only the listed entries.
            for (int i = 1, j = 0; i <= fightCount; i++)
            {
                if (wins[i -1])
                {
                    j++;
                    sb.Append(j);
                    sb.Append(". ");
                    sb.Append((i == lastLose && win == false) ? GGName : GetEnemyName(i));
                    sb.Append("\r\n");
                }
            }
           
            result.transform.Find("panel_background/panel_body/Final/Losers").GetComponent<Text>().text = sb.ToString();

            // Total points are shown only on an overall win.
            result.transform.Find("panel_background/panel_body/Final/TotalPoints").GetComponent<Text>().text = win ? _textReplaceController.GetTextWithParameter<int>("TotalPoints", totalPoints) : "";
        }


        /// <summary>
        /// Dresses the right-hand opponent for the current bout. The horse and blanket, and the
        /// head and shield, come from GetSyncPair at index fightNumber - 1; the spear is picked at
        /// random each bout.
        /// </summary>
        private void SetEnemyColors()
        {
            Pair<int,Sprite> horseAndBlanket = GetSyncPair<int, Sprite>(horseRemap, Blanket, fightNumber - 1);
            Pair<Sprite, Sprite> headAndShield = GetSyncPair<Sprite, Sprite>(KnightHeads, KnightShild, fightNumber - 1);
            Sprite spear = KnightSpears[ Random.Range(0, KnightSpears.Length)];

            SpriteRenderer[] horseRightRenderers = horseRight.GetComponentsInChildren<SpriteRenderer>();
            foreach(SpriteRenderer r in horseRightRenderers)
            {
                // Child renderers are matched by name: the exact name "horse" takes the blanket
                // sprite, and names containing "hoof" or "head" take sprites at the paired horse
                // index.
                if (r.name.Contains("hoof"))
                {
                    r.sprite = HorseLeg[horseAndBlanket.First];
                }
                else
                if (r.name == "horse")
                {
                    r.sprite = horseAndBlanket.Second;
                }
                else
                if (r.name.Contains("head"))
                {
                    r.sprite = HorseHeads[horseAndBlanket.First];
                }
            }

            SpriteRenderer[] knightRightRenderers = knightRight.GetComponentsInChildren<SpriteRenderer>();
            foreach(SpriteRenderer r in knightRightRenderers)
            {
                if (r.name == "spear")
                {
                    r.sprite = spear;
                }
                else
                if (r.name == "head")
                {
                    r.sprite = headAndShield.First;
                }
                else
                if (r.name.Contains("shield"))
                {
                    r.sprite = headAndShield.Second;
                }
            }
        }

        /// <summary>
        /// The winner is the player unless this bout was recorded as lost; the points line stays
        /// empty when the bout scored nothing. The panel is shown for 3 s.
        /// </summary>
        private IEnumerator ShowRoundEndPanel(FightResult result)
        {
            Transform endPanel = transform.Find("Canvas").Find("End");
            endPanel.gameObject.SetActive(true);

            string winner = (lastLose != fightNumber) ? GGName : GetEnemyName(fightNumber);
            endPanel.Find("panel_background/panel_body/message/Head").GetComponent<Text>().text = _textReplaceController.GetTextWithParameter<string>("Winer", winner);

            int points = pointsFromResult(result);
            endPanel.Find("panel_background/panel_body/message/Body").GetComponent<Text>().text = points > 0 ? _textReplaceController.GetTextWithParameter<int>("Points", points) : "";

            yield return new WaitForSeconds(3f);

            endPanel.gameObject.SetActive(false);

        }

        /// <summary>
        /// Shows 3, 2, 1 one second apart with a tick each.
        /// </summary>
        private IEnumerator CountDown()
        {
            GameObject count = transform.Find("Canvas").Find("Counter").gameObject;
            count.SetActive(true);
            Text countText = count.GetComponentInChildren<Text>();

            foreach (string t in new string[3] { "3", "2", "1" })
            {
                countText.text = t;
                StartSound(SoundIndex.TICK);
                yield return new WaitForSeconds(1f);
            }

            count.SetActive(false);
        }

        /// <summary>
        /// Shows progress such as "1/3" and the opponent's name for 3 s.
        /// </summary>
        private IEnumerator ShowStartPanel()
        {
            Transform startPanel = transform.Find("Canvas").Find("Start");
            startPanel.gameObject.SetActive(true);

            string progress = fightNumber + "/" + fightCount;
            Transform messagePanel = startPanel.transform.Find("panel_background/panel_body/message/Head");
            messagePanel.GetComponent<Text>().text = _textReplaceController.GetTextWithParameter<string>("RoyalTournament", progress);

            string name = GetEnemyName(fightNumber);
            messagePanel.Find("Body").GetComponent<Text>().text = _textReplaceController.GetTextWithParameter<string>("JohnVS", name);
            

            yield return new WaitForSeconds(3f);

            startPanel.gameObject.SetActive(false);

        }


        /// <summary>
        /// Adds a "weak" prefix when speed is below 6 and a "strong" prefix above 9. Miss and
        /// shield hits replace the prefix, body and head hits append to it, and a
        /// head-through-shield hit above 9 shows the break text. Example: speed 10 with HIT_HEAD
        /// gives the strong prefix and the head text.
        /// </summary>
        private void ShowBubble(HitMenuState lastHit, float speed)
        {
            Bubble.Play();
            string text = "";
            if (speed < _normalSpeed)
            {
                text = _textReplaceController.GetText("%Weak_hit%") + " ";
            } else
            if (speed > _highSpeed)
            {
                text = _textReplaceController.GetText("%Strong_hit%") + " ";
            }


            switch (lastHit)
            {
                case HitMenuState.MISS:
                    text = _textReplaceController.GetText("%Miss_hit%");
                    break;
                case HitMenuState.HIT_SHILD:
                    text = _textReplaceController.GetText("%Shild_hit%");
                    break;
                case HitMenuState.HIT_BODY:
                    text += _textReplaceController.GetText("%Body_hit%");
                    break;
                case HitMenuState.HIT_HEAD:
                    text += _textReplaceController.GetText("%Head_hit%");
                    break;
                case HitMenuState.HIT_HEAD_THROUGH_SHILD:
                    if (speed > _highSpeed)
                    {
                        text = _textReplaceController.GetText("%Shild_break%");
                    }
                    else
                    {
                        text += _textReplaceController.GetText("%Shild_hit%");
                    }
                    break;
            }

            Bubble.GetComponentInChildren<Text>().text = text;
        }

        /// <summary>
        /// Restores fixed start poses, zero speeds and an upright power meter; it calls
        /// SpritePositionSet, so InitLayers must already have run.
        /// </summary>
        private void ResetParams()
        {
            AccelerationTime = 3f;

            leftCurrentDistance = StartDistance;
            rightCurrentDistance = StartDistance;

            SpritePositionSet();

            knightRight.transform.parent.localPosition = new Vector3(6.65f, -2.67f, -0.86f);
            knightLeft.transform.parent.localPosition= new Vector3(-4.86f, -3.27f, -1.74f);

            horseRight.transform.localPosition = Vector3.zero;
            horseLeft.transform.localPosition = Vector3.zero;
            knightRight.transform.localPosition = new Vector3(0.24f, 0f, -0.01f);
            knightLeft.transform.localPosition = new Vector3(0.24f, 0f, 0.01f);

            SpeedLeft = 0f;
            SpeedRight = 0f;

            powermeter.rotation = Quaternion.Euler(0f, 0f, 90f);
        }

        /// <summary>
        /// Keeps both sides moving until they have travelled 200 units combined.
        /// </summary>
        private IEnumerator moveAway(FightResult result)
        {
            float hitDistance = 0f;


            while (hitDistance > -200f)
            {
                hitDistance -= MoveOverScreenStep(result);
                yield return null;
            }
        }

        /// <summary>
        /// Only opponent outcomes score: a fall 7500, a shield hit 6000, a spear hit 5000,
        /// everything else 0.
        /// </summary>
        private int pointsFromResult(FightResult result)
        {
            int points = 0;
            switch (result)
            {
                case FightResult.RIGHT_FALL:
                    points = 7500;
                    break;
                case FightResult.RIGHT_SHILD:
                    points = 6000;
                    break;
                case FightResult.RIGHT_SPEAR:
                    points = 5000;
                    break;
            }

            return points;
        }

        /// <summary>
        /// The mouse icon group is hidden for none; otherwise the left, right or both icons are
        /// shown.
        /// </summary>
        private void ShowHint(string key, MouseClick mouseHint = MouseClick.none)
        {
            Transform panel = transform.Find("Canvas").Find("Hint");
            panel.gameObject.SetActive(true);
            panel.GetComponentInChildren<Text>().text = _textReplaceController.GetTextByKey(key);
            
            Transform mousePanel = panel.Find("Mouse");
            mousePanel.gameObject.SetActive(mouseHint != MouseClick.none);

            if (mouseHint != MouseClick.none)
            {
                mousePanel.Find("Left").gameObject.SetActive(mouseHint == MouseClick.left || mouseHint == MouseClick.both);
                mousePanel.Find("Right").gameObject.SetActive(mouseHint == MouseClick.right || mouseHint == MouseClick.both);
            }

        }
        private void HideHint()
        {
            transform.Find("Canvas").Find("Hint").gameObject.SetActive(false);
        }

        /// <summary>
        /// Each button release adds 0.016 on top of a steady 0.155 per second, while the opponent
        /// gains a random 0 to 0.35 per second. The meter turns 180 degrees per unit of speed, so
        /// speed 0.5 points it at 0 degrees.
        /// </summary>
        private void AccelerationStep()
        {
            AccelerationTime -= Time.deltaTime;
            SpeedLeft += ((Input.GetMouseButtonUp(1) || Input.GetMouseButtonUp(0)) ? 0.016f : 0f) + Time.deltaTime * 0.62f / 4f;
            SpeedRight += UnityEngine.Random.Range(0f, Time.deltaTime * 0.7f) / 2f;

            knightLeft.SetFloat(speedId, SpeedLeft);
            horseLeft.SetFloat(speedId, SpeedLeft);

            knightRight.SetFloat(speedId, SpeedRight);
            horseRight.SetFloat(speedId, SpeedRight);

            powermeter.rotation = Quaternion.Euler(0f, 0f, 90f - SpeedLeft * 180 );
        }

        private void MoveStep()
        {
            leftCurrentDistance -= SpeedLeft * Time.deltaTime;
            rightCurrentDistance -= SpeedRight * Time.deltaTime;
        }

        /// <summary>
        /// Left layers scroll by -leftCurrentDistance times the factor; right layers start one
        /// texture-scale width over and scroll by +rightCurrentDistance.
        /// </summary>
        private void SpritePositionSet()
        {
            float textureWidth = RightLayers[0].GetTextureScale(textureName).x;

            LeftLayers[0].SetTextureOffset(textureName, ZeroOffset + new Vector2(-leftCurrentDistance * multiplierLayerSpeed[0], 0f));
            RightLayers[0].SetTextureOffset(textureName, ZeroOffset + new Vector2(textureWidth + rightCurrentDistance * multiplierLayerSpeed[0], 0f));


            for (int i = 1; i < layerCount; i++)
            {
                textureWidth = RightLayers[i].GetTextureScale(textureName).x;
                LeftLayers[i].SetTextureOffset(textureName, new Vector2(-leftCurrentDistance * multiplierLayerSpeed[i], 0f));
                RightLayers[i].SetTextureOffset(textureName, new Vector2(textureWidth + rightCurrentDistance * multiplierLayerSpeed[i], 0f));
            }
        }

        /// <summary>
        /// Moves each knight's parent, which carries rider and horse, but moves only the horse on a
        /// side that fell, so that rider stays behind. Returns the combined travel so callers can
        /// reduce the gap.
        /// </summary>
        private float MoveOverScreenStep(FightResult result)
        {
            float left = SpeedLeft * Time.deltaTime;
            float right = SpeedRight * Time.deltaTime;

            if (result != FightResult.LEFT_FALL)
            {
                knightLeft.transform.parent.position += new Vector3(left, 0f);
            } else
            {
                horseLeft.transform.position += new Vector3(left, 0f);
            }

            if (result != FightResult.RIGHT_FALL)
            {
                knightRight.transform.parent.position -= new Vector3(right, 0f);
            } else
            {
                horseRight.transform.position -= new Vector3(right, 0f);
            }

            return left + right;
        }

        /// <summary>
        /// Compares the scaled SpeedLeft with the thresholds. Example: HIT_HEAD at 7.2 is not below
        /// 6, so the opponent falls; HIT_BODY at 5 gives LEFT_SHILD. Any state not listed gives
        /// RIGHT_FALL.
        /// </summary>
        private FightResult FightResultByLastHit(HitMenuState hit) {

            switch (hit)
            {
                case HitMenuState.MISS:
                    return FightResult.LEFT_FALL;
                case HitMenuState.HIT_SHILD:
                    return FightResult.LEFT_SPEAR;
                case HitMenuState.HIT_BODY:
                    return _normalSpeed > SpeedLeft ?  FightResult.LEFT_SHILD : FightResult.RIGHT_SPEAR;
                case HitMenuState.HIT_HEAD_THROUGH_SHILD:
                    return _highSpeed > SpeedLeft ?  FightResult.LEFT_SPEAR : FightResult.RIGHT_SHILD;
                case HitMenuState.HIT_HEAD:
                    return _normalSpeed > SpeedLeft ?  FightResult.RIGHT_SPEAR : FightResult.RIGHT_FALL;
                default:
                    return FightResult.RIGHT_FALL;
            }
        }

        /// <summary>
        /// A miss plays no impact sound.
        /// </summary>
        private void SoundByLastHit(HitMenuState hit)
        {
            switch (hit)
            {
                case HitMenuState.HIT_BODY:
                case HitMenuState.HIT_HEAD:
                    StartSound(SoundIndex.SPEAR_TO_ARMOR_HIT);
                    break;
                case HitMenuState.HIT_SHILD:
                case HitMenuState.HIT_HEAD_THROUGH_SHILD:
                    StartSound(SoundIndex.HIT_ON_SHILD);
                    break;
            }
        }

        private void AnimateResult(FightResult result)
        {
            switch (result)
            {
                case FightResult.RIGHT_FALL:
                    knightRight.Play("fall");
                    break;
                case FightResult.RIGHT_SHILD:
                    knightRight.Play("shild");
                    break;
                case FightResult.RIGHT_SPEAR:
                    knightRight.Play("spear");
                    break;
                case FightResult.LEFT_FALL:
                    knightLeft.Play("fall");
                    break;
                case FightResult.LEFT_SHILD:
                    knightLeft.Play("shild");
                    break;
                case FightResult.LEFT_SPEAR:
                    knightLeft.Play("spear");
                    break;
            }
        }

        /// <summary>
        /// Fisher-Yates shuffle in place over indices 0..N; the default N covers the whole array.
        /// The integer Random.Range excludes its upper bound, so r ranges from t to N. An empty
        /// array makes N -1, so the loop is skipped. The method returns the same array.
        /// </summary>
        private T[] MixFirstN<T>(T[] array, int N = int.MaxValue)
        {
            if (N >= array.Length)
            {
                N = array.Length - 1;
            }

            for (int t = 0; t <= N; t++)
            {
                int r = Random.Range(t, N + 1);
                T tmp = array[t];
                array[t] = array[r];
                array[r] = tmp;
            }

            return array;
        }

        /// <summary>
        /// For index k below length, k * (length + 1) % length and its quotient both give k.
        /// Example: length 5, index 2 gives 12, first 2, second 2. Because the two arrays were
        /// shuffled separately, the pair is still a random combination.
        /// </summary>
        private Pair<T,U> GetSyncPair<T, U> (T[] a, U[] b, int index)
        {
            int length = System.Math.Min(a.Length, b.Length);
            index *= length + 1;
            int first = index % length;
            int second = (index / length) % length;
            return new Pair<T, U>(a[first], b[second]);
        }

        /// <summary>
        /// Both keys are localized and joined with a space.
        /// </summary>
        private string GetEnemyName(int index)
        {
            return _textReplaceController.GetTextByKey(knightNames[index]) + " " + _textReplaceController.GetTextByKey(knightSecondNames[index]);
        }

        private void StartSound(SoundIndex i)
        {
            _gc.GetSoundManager().PlayOneShotSound(AudioClips[(int)i]);
        }

        /// <summary>
        /// Stops the bout coroutines, records three wins and jumps straight to the results;
        /// totalPoints and lastLose keep their current values.
        /// </summary>
        public void NumPadEnterCheat()
        {
            StopAllCoroutines();
            winCount = 3;
            wins = new bool[] { true, true, true };
            ShowGameResults();
        }
    }

}
