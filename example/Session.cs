// The host's input and output: reads the commands a player's input and Unity's physics would give, one a line,
// and prints what happened.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using HedgehogTeam.EasyTouch;
using Qarth;
using SydaTia.Game;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Example
{
    public class Session
    {
        private readonly TextWriter m_Out;
        private int m_ErrorsShown;

        public Session(TextWriter output)
        {
            m_Out = output;
        }

        public void Run(string line)
        {
            var words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                return;
            }
            m_Out.WriteLine("> " + line.Trim());
            switch (words[0])
            {
                case "wait":
                    Host.Advance(float.Parse(words[1], CultureInfo.InvariantCulture), Scene.Frame);
                    break;
                case "click":
                    Click(words[1], words[1] + "." + words[2], (Button)PanelField(words[1], words[2]));
                    break;
                case "toggle":
                    var toggle = (Toggle)PanelField(words[1], words[2]);
                    if (Reaches(words[1], words[1] + "." + words[2], toggle))
                    {
                        toggle.isOn = words[3] == "on";
                    }
                    break;
                case "cell":
                    // Only the page the list view has moved to is in view; the cells of the other pages are off screen.
                    var list = (UGridListView)PanelField("SkinPanel", "m_ListView");
                    int page = int.Parse(words[1]);
                    Click("SkinPanel", "SkinPanel cell " + words[1] + " " + words[2],
                        list == null || page != (int)Scene.Get(list, "m_CurrentIndex") ? null : list.GetCellRootByIndex(page).GetChild(int.Parse(words[2])).GetComponent<Button>());
                    break;
                case "tap":
                    // The mask panel covers the whole screen: a touch then is over the UI.
                    EasyTouch.RaiseTouchStart(new Gesture { isOverGui = UIMgr.S.FindPanel(EngineUI.MaskPanel) != null });
                    break;
                case "swipe":
                    EasyTouch.RaiseSwipeEnd(new Gesture { swipeVector = new Vector2(words[1] == "left" ? -1 : 1, 0) });
                    break;
                case "touch":
                    Touch(words[1], words.Length > 2 ? int.Parse(words[2]) : 1);
                    break;
                case "key":
                    Host.PressKey(words[1] == "space" ? KeyCode.Space : KeyCode.Escape);
                    Host.Step(Scene.Frame);
                    break;
                case "focus":
                    EventSystem.S.Send(EngineEventID.OnApplicationFocusChange, words[1] == "on");
                    break;
                case "pause":
                    EventSystem.S.Send(EngineEventID.OnApplicationPauseChange, words[1] == "on");
                    break;
                case "show":
                    foreach (var shown in Show(words[1]))
                    {
                        m_Out.WriteLine(shown);
                    }
                    break;
                case "state":
                    m_Out.WriteLine(State());
                    break;
                default:
                    m_Out.WriteLine("unknown command: " + words[0]);
                    break;
            }
            for (; m_ErrorsShown < Host.errors.Count; m_ErrorsShown++)
            {
                m_Out.WriteLine("error: " + Host.errors[m_ErrorsShown]);
            }
        }

        public static string State()
        {
            var level = LevelMgr.S;
            var targets = level.ScoreControl.scoreDic;
            var combo = targets.Where(p => p.Value.IsCombo).Select(p => p.Key.ToString()).FirstOrDefault() ?? "-";
            return string.Format("state={0} stage={1} score={2} combo={3} maxCombo={4} coins={5} targets={6} comboTarget={7}",
                GameplayMgr.S.stateMachine.currentStateId, level.Stage, level.Score, level.Combo, level.MaxCombo,
                PlayerInfoMgr.playerCoins, string.Join(",", targets.Keys.OrderBy(k => k)), combo);
        }

        /// <summary>
        /// Each Text, Toggle, Button and Image field of an open panel as "PANEL.field = value".
        /// </summary>
        public static List<string> Show(string panelName)
        {
            var result = new List<string>();
            var panel = FindPanel(panelName);
            if (panel == null)
            {
                result.Add(panelName + " is not open");
                return result;
            }
            foreach (var field in panel.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                var value = field.GetValue(panel) as Component;
                string text = null;
                if (value is Text)
                {
                    text = ((Text)value).text;
                }
                else if (value is Toggle)
                {
                    text = ((Toggle)value).isOn ? "on" : "off";
                }
                else if (value is Button)
                {
                    text = ((Button)value).interactable ? "enabled" : "disabled";
                }
                else if (value is Image)
                {
                    var sprite = ((Image)value).sprite;
                    text = sprite != null ? sprite.name : "none";
                }
                if (text != null)
                {
                    result.Add(string.Format("{0}.{1} = {2}{3}", panelName, field.Name, text, value.gameObject.activeInHierarchy ? "" : " (hidden)"));
                }
            }
            return result;
        }

        public static AbstractPanel FindPanel(string panelName)
        {
            UIID id;
            if (Enum.TryParse(panelName, out id))
            {
                return UIMgr.S.FindPanel(id);
            }
            return UIMgr.S.FindPanel((EngineUI)Enum.Parse(typeof(EngineUI), panelName));
        }

        /// <summary>
        /// As Unity's event system: a control of a closed panel, under a mask, hidden in the hierarchy or not interactable
        /// gets no click.
        /// </summary>
        bool Reaches(string panelName, string name, Selectable control)
        {
            string why = control == null ? "not on screen" : Covered(panelName) ? "covered" : !control.gameObject.activeInHierarchy ? "hidden" : !control.interactable ? "disabled" : null;
            if (why != null)
            {
                m_Out.WriteLine(name + " is " + why);
            }
            return why == null;
        }

        /// <summary>
        /// The skin shop's random-unlock mask covers the shop; the mask panel covers every panel but the one that opened it.
        /// </summary>
        static bool Covered(string panelName)
        {
            if (panelName == "SkinPanel" && ((GameObject)PanelField(panelName, "m_RandomPurchMask")).activeInHierarchy)
            {
                return true;
            }
            var mask = UIMgr.S.FindPanel(EngineUI.MaskPanel);
            return mask != null && !((List<AbstractPanel>)Scene.Get(FindPanel(panelName), "m_DependPanels")).Contains(mask);
        }

        void Click(string panelName, string name, Button button)
        {
            if (Reaches(panelName, name, button))
            {
                button.onClick.Invoke();
            }
        }

        static object PanelField(string panelName, string field)
        {
            var panel = FindPanel(panelName);
            return panel == null ? null : Scene.Get(panel, field);
        }

        /// <summary>
        /// The newest bullet meets the N-th object with the tag (for Score, the target with id N): the bullet is moved
        /// onto it and both sides get OnTriggerEnter2D, as Unity's physics would report the contact.
        /// </summary>
        void Touch(string tag, int n)
        {
            var bullets = (List<BulletItem>)Scene.Get(LevelMgr.S.BullectControl, "m_BullectList");
            if (bullets.Count == 0)
            {
                m_Out.WriteLine("no bullet in flight");
                return;
            }
            var bullet = bullets[bullets.Count - 1];
            GameObject other;
            if (tag == "Score")
            {
                ScoreBase target;
                if (!LevelMgr.S.ScoreControl.scoreDic.TryGetValue(n, out target))
                {
                    m_Out.WriteLine("no target " + n);
                    return;
                }
                other = target.transform.Find("Score").gameObject;
            }
            else
            {
                var tagged = GameObject.FindGameObjectsWithTag(tag);
                if (tagged.Length < n)
                {
                    m_Out.WriteLine("no " + tag + " " + n);
                    return;
                }
                other = tagged[n - 1];
            }
            bullet.transform.position = other.transform.position;
            bullet.gameObject.SendMessage("OnTriggerEnter2D", other.GetComponent<Collider2D>());
            other.SendMessage("OnTriggerEnter2D", bullet.GetComponent<Collider2D>());
        }
    }
}
