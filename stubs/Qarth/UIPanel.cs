// Stand-in for Qarth's panel and module base classes (Qarth is not available here): open/close hooks, events, sprites.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Qarth
{
    public enum BackKeyCodeResult
    {
        NONE,
        BLOCK,
        PROCESS_AND_BLOCK = 3,
    }

    public class AbstractPanel : MonoBehaviour
    {
        private UIMgr m_Mgr;
        private PanelData m_PanelData;
        private bool m_IsOpen;
        private int m_OpenCount;
        private readonly List<KeyValuePair<int, OnEvent>> m_Events = new List<KeyValuePair<int, OnEvent>>();
        private readonly List<AbstractPanel> m_DependPanels = new List<AbstractPanel>();
        private ResLoader m_Loader;

        public int panelID
        {
            get { return m_PanelData == null ? -1 : m_PanelData.uiID; }
        }

        public PanelData panelData
        {
            get { return m_PanelData; }
        }

        public bool isOpen
        {
            get { return m_IsOpen; }
        }

        // Counts the opens of this instance, so delayed work can tell whether it is still the same open.
        protected int openCount
        {
            get { return m_OpenCount; }
        }

        protected virtual void OnUIInit()
        {
        }

        protected virtual void OnOpen()
        {
        }

        protected virtual void OnPanelOpen(params object[] args)
        {
        }

        protected virtual void OnClose()
        {
        }

        protected virtual void BeforDestroy()
        {
        }

        public virtual BackKeyCodeResult OnBackKeyDown()
        {
            return BackKeyCodeResult.NONE;
        }

        public void CloseSelfPanel()
        {
            if (m_Mgr != null)
            {
                m_Mgr.ClosePanel(this);
            }
        }

        protected void RegisterEvent<T>(T key, OnEvent fun) where T : IConvertible
        {
            var pair = new KeyValuePair<int, OnEvent>(Convert.ToInt32(key), fun);
            if (!m_Events.Contains(pair))
            {
                m_Events.Add(pair);
            }
            EventSystem.S.Register(pair.Key, fun);
        }

        protected AbstractPanel OpenDependPanel<T>(T uiID, params object[] args) where T : IConvertible
        {
            AbstractPanel panel = (m_Mgr != null ? m_Mgr : UIMgr.S).OpenPanel(uiID, args);
            if (panel != null && panel != this && !m_DependPanels.Contains(panel))
            {
                m_DependPanels.Add(panel);
            }
            return panel;
        }

        // Missing art is a blank placeholder: the host's asset of that name, else a blank Sprite.
        public Sprite FindSprite(string spriteName, bool global = false)
        {
            if (m_Loader == null)
            {
                m_Loader = ResLoader.Allocate("Panel_" + name);
            }
            return m_Loader.LoadSync(spriteName) as Sprite;
        }

        internal void OpenInternal(UIMgr mgr, PanelData data, bool created, object[] args)
        {
            m_Mgr = mgr;
            m_PanelData = data;
            m_IsOpen = true;
            m_OpenCount++;
            if (created)
            {
                OnUIInit();
            }
            OnOpen();
            OnPanelOpen(args);
        }

        internal void OnPanelOpenInternal(object[] args)
        {
            OnPanelOpen(args);
        }

        internal void CloseInternal()
        {
            m_IsOpen = false;
            foreach (var pair in m_Events)
            {
                EventSystem.S.UnRegister(pair.Key, pair.Value);
            }
            m_Events.Clear();

            OnClose();

            var depends = new List<AbstractPanel>(m_DependPanels);
            m_DependPanels.Clear();
            foreach (var panel in depends)
            {
                if (panel != null && m_Mgr != null)
                {
                    m_Mgr.ClosePanel(panel);
                }
            }
        }

        internal void BeforDestroyInternal()
        {
            BeforDestroy();
        }
    }

    public class AbstractAnimPanel : AbstractPanel
    {
        public const float HIDE_ANIM_TIME = 0.3f;

        private int m_HideTimer = -1;

        // A short hide animation (a 0.3 s wait here), then OnPanelHideComplete, unless the panel closed meanwhile.
        protected void HideSelfWithAnim()
        {
            if (m_HideTimer >= 0)
            {
                return;
            }
            int open = openCount;
            m_HideTimer = Timer.S.Post2Scale((count) =>
            {
                m_HideTimer = -1;
                if (this != null && isOpen && openCount == open)
                {
                    OnPanelHideComplete();
                }
            }, HIDE_ANIM_TIME);
        }

        protected virtual void OnPanelHideComplete()
        {
        }
    }

    public class AbstractModule : MonoBehaviour
    {
        private void Awake()
        {
            OnComAwake();
        }

        protected virtual void OnComAwake()
        {
        }
    }
}

namespace Qarth
{
    // Stand-in for Qarth's common mask panel (EngineUI.MaskPanel): a full-screen blocker with no logic of its own.
    public class MaskPanel : AbstractPanel
    {
    }
}
