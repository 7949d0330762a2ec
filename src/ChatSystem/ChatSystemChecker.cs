/*
 * Runs the chat's timing loops and its decorative walking figures. Start launches two endless
 * coroutines. One sends at most one queued message per cycle. The other asks ChatSystemMain for
 * messages in the current language, then waits longer while the chat window is absent or hidden.
 * AddChatCharacterModel, called by ChatSystemMain for a new message, places a figure dressed from
 * the sender's recipe at one screen edge with a speech bubble. Every three seconds Update retires
 * figures that have crossed to the far side into a per-gender pool, which AddChatCharacterModel
 * reuses before instantiating new ones.
 */
using System.Collections;
using System.Collections.Generic;
using Characters;
using Characters.Actions;
using Characters.Generator;
using Characters.Generator.Classes;
using Characters.Parameters;
using ChatSystem.UI;
using HelpersScript;
using ResourcesLoader;
using UnityEngine;

namespace ChatSystem
{
    public class ChatSystemChecker : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake. ChatSystemMain checks it for null before spawning figures, so figures only
        /// appear once a checker exists.
        /// </summary>
        public static ChatSystemChecker Instance { get; set; }

        /// <summary>
        /// A figure on the left edge keeps a positive x scale, and one on the right is mirrored
        /// with a negative x scale. Update uses the sign of the x scale to know which edge a figure
        /// must reach before it is retired.
        /// </summary>
        public static Vector3 ChatCharLeftScale = new Vector3(0.7f, 0.7f, 0.7f);
        public static Vector3 ChatCharRightScale = new Vector3(-0.7f, 0.7f, 0.7f);

        /// <summary>
        /// Spawn points are at x = -10 and x = 10. Figures are retired after passing x = 8 or x =
        /// -8, two units before the opposite spawn point.
        /// </summary>
        public static Vector3 ChatCharLeftPos = new Vector3(-10f, 0.8f, 43);
        public static Vector3 ChatCharRightPos = new Vector3(10f, 0.8f, 43);

        /// <summary>
        /// Gates both spawning and retirement: while false, Update does nothing and new messages
        /// add no figures.
        /// </summary>
        public bool ShowChatCharacters;

        /// <summary>
        /// Figures are keyed by "Male" or "Female". The three maps hold the active figures that may
        /// still be walking, the pooled inactive figures ready for reuse, and the indexes of active
        /// figures to drop in the current pass.
        /// </summary>
        private readonly Dictionary<string, List<GameObject>> ChatMsgObjActiv = new Dictionary<string, List<GameObject>>();
        private readonly Dictionary<string, List<GameObject>> ChatMsgObjDeactive = new Dictionary<string, List<GameObject>>();
        private readonly Dictionary<string, List<int>> RemoveList = new Dictionary<string, List<int>>();

        /// <summary>
        /// Seconds until the next retirement pass; reset to 3 after each pass.
        /// </summary>
        private float Timer = 3f;

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            StartCoroutine(SendChecker());
            StartCoroutine(GetChecker());
        }

        /// <summary>
        /// Sends the oldest queued message once per cycle of two Skiper(5f) waits, and drops a null
        /// entry without sending. SendMessage may queue the message again instead of sending it.
        /// </summary>
        private IEnumerator SendChecker()
        {
            while (true)
            {
                for (int i = 0; i < CorroutineHelper.Skiper(5f, true); i++)
                {
                    yield return null;
                }

                if (ChatSystemMain.SendMessagesQuery.Count > 0)
                {
                    if (ChatSystemMain.SendMessagesQuery[0] != null)
                    {
                        ChatSystemMain.SendMessage(ChatSystemMain.SendMessagesQuery[0].Channel, ChatSystemMain.SendMessagesQuery[0].Message);
                    }

                    ChatSystemMain.SendMessagesQuery.RemoveAt(0);
                }

                for (int i = 0; i < CorroutineHelper.Skiper(5f, true); i++)
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// GetMessages itself allows at most one request per 15 seconds after the last one, so this
        /// loop only decides how often it asks.
        /// </summary>
        private IEnumerator GetChecker()
        {
            while (true)
            {
                for (int i = 0; i < CorroutineHelper.Skiper(5f, true); i++)
                {
                    yield return null;
                }

                ChatSystemMain.GetMessages(TranslationEngine.Instance.Language);

                for (int i = 0; i < CorroutineHelper.Skiper(10f, true); i++)
                {
                    yield return null;
                }

                // With no chat UI registered, waits up to the Skiper(60f) frame count before the
                // next poll, leaving early as soon as a UI appears. With a hidden UI it waits the
                // same way until the UI is shown. A visible UI skips this wait.
                if (ChatSystemMain.UI == null)
                {
                    for (int i = 0; i < CorroutineHelper.Skiper(60f, true); i++)
                    {
                        if (ChatSystemMain.UI != null)
                        {
                            break;
                        }

                        yield return null;
                    }
                }
                else
                {
                    if (!ChatSystemMain.UI.gameObject.activeSelf)
                    {
                        for (int i = 0; i < CorroutineHelper.Skiper(60f, true); i++)
                        {
                            if (ChatSystemMain.UI.gameObject.activeSelf)
                            {
                                break;
                            }

                            yield return null;
                        }
                    }
                }
            }
        }

        private void Update()
        {
            if (!ShowChatCharacters)
            {
                return;
            }

            if (ChatMsgObjActiv.Count == 0)
            {
                return;
            }

            // The countdown only runs while figures are shown and at least one gender key exists.
            Timer -= Time.deltaTime;

            if (Timer <= 0f)
            {
                try
                {
                    foreach (KeyValuePair<string, List<GameObject>> item in ChatMsgObjActiv)
                    {
                        for (int i = 0; i < item.Value.Count; i++)
                        {
                            Transform Figure = item.Value[i].transform;
                            // A positive x scale means the figure started on the left, so it is
                            // retired once its world x exceeds 8. A mirrored figure is retired
                            // once it goes below -8.
                            if (Figure.localScale.x > 0)
                            {
                                if (Figure.position.x > 8)
                                {
                                    // Retiring hides the figure, moves it to the pool for its
                                    // gender and records its index, so it can be removed from the
                                    // active list after the scan.
                                    item.Value[i].SetActive(false);
                                    if (!ChatMsgObjDeactive.ContainsKey(item.Key))
                                    {
                                        ChatMsgObjDeactive.Add(item.Key, new List<GameObject>());
                                    }

                                    ChatMsgObjDeactive[item.Key].Add(item.Value[i]);

                                    if (!RemoveList.ContainsKey(item.Key))
                                    {
                                        RemoveList.Add(item.Key, new List<int>());
                                    }

                                    RemoveList[item.Key].Add(i);
                                }
                            }
                            else
                            {
                                if (Figure.position.x < -8)
                                {
                                    item.Value[i].SetActive(false);
                                    if (!ChatMsgObjDeactive.ContainsKey(item.Key))
                                    {
                                        ChatMsgObjDeactive.Add(item.Key, new List<GameObject>());
                                    }

                                    ChatMsgObjDeactive[item.Key].Add(item.Value[i]);

                                    if (!RemoveList.ContainsKey(item.Key))
                                    {
                                        RemoveList.Add(item.Key, new List<int>());
                                    }

                                    RemoveList[item.Key].Add(i);
                                }
                            }
                        }

                        if (ChatMsgObjActiv.ContainsKey(item.Key) &&
                            RemoveList.ContainsKey(item.Key) &&
                            ChatMsgObjActiv[item.Key].Count > 0 &&
                            RemoveList[item.Key].Count > 0)
                        {
                            // Indexes are removed from the highest down, so earlier removals do
                            // not shift positions still waiting to be removed; e.g. recorded [0,
                            // 2] removes 2, then 0.
                            for (int i = RemoveList[item.Key].Count - 1; i >= 0; i--)
                            {
                                ChatMsgObjActiv[item.Key].RemoveAt(RemoveList[item.Key][i]);
                            }

                            RemoveList[item.Key].Clear();
                        }
                    }
                }
                catch
                {
                    // Silence.
                }

                // The timer is reset even when the pass threw, so a failing pass is tried again
                // three seconds later.
                Timer = 3f;
            }
        }

        /// <summary>
        /// Shows a message sender as a walking figure. It takes a pooled figure of the sender's
        /// gender, or instantiates that gender's player prefab, and places it on a random edge. It
        /// gives the figure a speech bubble with the mention-formatted text and switches it to
        /// ChatWalking. Finally it dresses the figure from Recipe and Equipment through
        /// GeneratorMain.LoadRecipe. Exceptions are swallowed, leaving the figure in whatever state
        /// it had reached.
        /// </summary>
        public void AddChatCharacterModel(RecipeClass Recipe, ParametersClass.Parameters.EquipmentClass Equipment, string Message)
        {
            if (!ShowChatCharacters)
            {
                return;
            }

            try
            {
                string Gender = "Male";

                if (Recipe.Gender == RecipeClass.GenderClass.Female)
                {
                    Gender = "Female";
                }

                // Resolves "Player/MalePlayer" or "Player/FemalePlayer"; GenderClass.None uses the
                // male prefab.
                GameObject PlayerPrefab = Loader.Load("Player/" + Gender + "Player", typeof(GameObject)) as GameObject;
                GameObject Player = null;

                if (!ChatMsgObjDeactive.ContainsKey(Gender))
                {
                    ChatMsgObjDeactive.Add(Gender, new List<GameObject>());
                }

                if (ChatMsgObjDeactive[Gender].Count > 0)
                {
                    Player = ChatMsgObjDeactive[Gender][0];
                    // Random.Range(0, 2) returns 0 or 1, so each edge is chosen half the time,
                    // with the scale that matches it.
                    if (Random.Range(0, 2) == 0)
                    {
                        Player.transform.position = ChatCharLeftPos;
                        Player.transform.localScale = ChatCharLeftScale;
                    }
                    else
                    {
                        Player.transform.position = ChatCharRightPos;
                        Player.transform.localScale = ChatCharRightScale;
                    }

                    // Removing pool entry 0 after taking it keeps one figure from being handed out
                    // twice; the retired figure is shown again.
                    ChatMsgObjDeactive[Gender].RemoveAt(0);
                    Player.SetActive(true);
                }
                else
                {
                    if (Random.Range(0, 2) == 0)
                    {
                        Player = Instantiate(PlayerPrefab, ChatCharLeftPos, PlayerPrefab.transform.rotation);
                        Player.transform.localScale = ChatCharLeftScale;
                    }
                    else
                    {
                        Player = Instantiate(PlayerPrefab, ChatCharRightPos, PlayerPrefab.transform.rotation);
                        Player.transform.localScale = ChatCharRightScale;
                    }
                }

                if (!ChatMsgObjActiv.ContainsKey(Gender))
                {
                    ChatMsgObjActiv.Add(Gender, new List<GameObject>());
                }

                ChatMsgObjActiv[Gender].Add(Player);

                PlayerCharacterUpdater FigureUpdater = Player.GetComponent<PlayerCharacterUpdater>();

                // The bubble is created once per figure and kept when the figure is reused. It is
                // parented under CharTopInfo at unit scale and zero offset, so it moves with
                // CharTopInfo.
                if (FigureUpdater.SpeechBubble == null)
                {
                    GameObject SpeechBubbleObj = Loader.Load("SpeechBubble", typeof(GameObject)) as GameObject;
                    GameObject SpeechBubbleInst = Instantiate(SpeechBubbleObj, SpeechBubbleObj.transform.position, SpeechBubbleObj.transform.rotation);
                    FigureUpdater.SpeechBubble = SpeechBubbleInst.GetComponent<ChatSystemMessageBubble>();
                    FigureUpdater.SpeechBubble.Trans.parent = FigureUpdater.CharTopInfo.transform;
                    FigureUpdater.SpeechBubble.Trans.localScale = Vector3.one;
                    FigureUpdater.SpeechBubble.Trans.localPosition = Vector3.zero;
                }

                FigureUpdater.SpeechBubble.MessageText.text = ChatSystemMain.MentionCleaner(Message);

                // The text's x scale depends on the figure's facing and the local player's
                // WalkingDirection. A mirrored figure gets -1 for direction 1 and 1 for direction
                // -1, and an unmirrored figure gets the reverse. Any other direction leaves the
                // scale from the figure's previous use.
                if (Player.transform.localScale.x < 0)
                {
                    if (CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == 1)
                    {
                        FigureUpdater.SpeechBubble.MessageText.transform.localScale = new Vector3(-1, 1, 1);
                    }
                    else if (CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == -1)
                    {
                        FigureUpdater.SpeechBubble.MessageText.transform.localScale = Vector3.one;
                    }
                }
                else
                {
                    if (CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == 1)
                    {
                        FigureUpdater.SpeechBubble.MessageText.transform.localScale = Vector3.one;
                    }
                    else if (CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == -1)
                    {
                        FigureUpdater.SpeechBubble.MessageText.transform.localScale = new Vector3(-1, 1, 1);
                    }
                }

                FigureUpdater.CurrentCharacterState = PlayerCharacterUpdater.CharacterState.ChatWalking;
                FigureUpdater.Sorting.sortingOrder = 0;

                // The look lives on the first child. Its GeneratorUpdater takes the sender's
                // recipe, and the five equipment slots from the message then overwrite that
                // recipe's equipment. LoadRecipe then hides the previous sender's parts and shows
                // this sender's.
                GeneratorUpdater Body = Player.transform.GetChild(0).GetComponent<GeneratorUpdater>();
                Body.Recipe = Recipe;
                Body.Recipe.Equipment.Armour = Equipment.Armour;
                Body.Recipe.Equipment.Gloves = Equipment.Gloves;
                Body.Recipe.Equipment.Helmet = Equipment.Helmet;
                Body.Recipe.Equipment.Shoes = Equipment.Shoes;
                Body.Recipe.Equipment.Weapon = Equipment.Weapon;
                GeneratorMain.LoadRecipe(Body);
            }
            catch
            {
                // Silence.
            }
        }
    }
}
