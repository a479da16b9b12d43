// Stand-in for Qarth's UIMgr (Qarth is not available here): opens panels from host-registered prefabs, synchronously.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Qarth
{
    public class UIMgr : TMonoSingleton<UIMgr>
    {
        // Open panels, bottom first; the last one is the top.
        private readonly List<AbstractPanel> m_OpenPanels = new List<AbstractPanel>();
        // Closed instances kept hidden for the next open, per panel id.
        private readonly Dictionary<int, List<AbstractPanel>> m_Cache = new Dictionary<int, List<AbstractPanel>>();

        public static void ResetAll()
        {
            UIDataTable.Reset();
        }

        public AbstractPanel OpenPanel<T>(T uiID, params object[] args) where T : IConvertible
        {
            return OpenPanelByID(Convert.ToInt32(uiID), args);
        }

        public AbstractPanel OpenPanelByID(int uiID, object[] args)
        {
            if (args == null)
            {
                args = new object[0];
            }
            PanelData data = UIDataTable.Get(uiID);
            if (data == null)
            {
                Log.e("UIMgr: panel " + uiID + " is not registered");
                return null;
            }

            if (data.singleton)
            {
                AbstractPanel open = FindPanelByID(uiID);
                if (open != null)
                {
                    m_OpenPanels.Remove(open);
                    m_OpenPanels.Add(open);
                    open.OnPanelOpenInternal(args);
                    return open;
                }
            }

            AbstractPanel panel = TakeCached(uiID);
            bool created = false;
            if (panel == null)
            {
                panel = CreatePanel(data);
                if (panel == null)
                {
                    return null;
                }
                created = true;
            }
            else
            {
                panel.gameObject.SetActive(true);
            }

            m_OpenPanels.Add(panel);
            panel.OpenInternal(this, data, created, args);
            return panel;
        }

        public AbstractPanel FindPanel<T>(T uiID) where T : IConvertible
        {
            return FindPanelByID(Convert.ToInt32(uiID));
        }

        public AbstractPanel FindPanelByID(int uiID)
        {
            // Panels destroyed from outside leave the list.
            m_OpenPanels.RemoveAll(p => p == null);
            for (int i = m_OpenPanels.Count - 1; i >= 0; i--)
            {
                if (m_OpenPanels[i] != null && m_OpenPanels[i].panelID == uiID)
                {
                    return m_OpenPanels[i];
                }
            }
            return null;
        }

        public void ClosePanel(AbstractPanel panel)
        {
            if (panel == null || !m_OpenPanels.Remove(panel))
            {
                return;
            }
            panel.CloseInternal();

            List<AbstractPanel> cached = GetCacheList(panel.panelID);
            if (panel.panelData.cacheCount > 0 && cached.Count < panel.panelData.cacheCount)
            {
                panel.gameObject.SetActive(false);
                cached.Add(panel);
            }
            else
            {
                panel.BeforDestroyInternal();
                UnityEngine.Object.Destroy(panel.gameObject);
            }
        }

        private AbstractPanel CreatePanel(PanelData data)
        {
            GameObject prefab = Host.LoadAsset(data.prefabName) as GameObject;
            if (prefab == null)
            {
                Log.e("UIMgr: no prefab registered for panel " + data.fullPath);
                return null;
            }
            GameObject go = UnityEngine.Object.Instantiate(prefab, transform);
            go.name = data.prefabName;
            go.SetActive(true);
            AbstractPanel panel = go.GetComponent<AbstractPanel>();
            if (panel == null && data.type != null)
            {
                panel = go.AddComponent(data.type) as AbstractPanel;
            }
            if (panel == null)
            {
                Log.e("UIMgr: prefab " + data.prefabName + " has no AbstractPanel");
                UnityEngine.Object.Destroy(go);
            }
            return panel;
        }

        private AbstractPanel TakeCached(int uiID)
        {
            List<AbstractPanel> cached = GetCacheList(uiID);
            while (cached.Count > 0)
            {
                AbstractPanel panel = cached[0];
                cached.RemoveAt(0);
                if (panel != null)
                {
                    return panel;
                }
            }
            return null;
        }

        private List<AbstractPanel> GetCacheList(int uiID)
        {
            List<AbstractPanel> list;
            if (!m_Cache.TryGetValue(uiID, out list))
            {
                list = new List<AbstractPanel>();
                m_Cache[uiID] = list;
            }
            return list;
        }

        private void Update()
        {
            if (!Input.GetKeyDown(KeyCode.Escape))
            {
                return;
            }
            // From the top down until a panel blocks the key.
            var panels = new List<AbstractPanel>(m_OpenPanels);
            for (int i = panels.Count - 1; i >= 0; i--)
            {
                if (panels[i] == null)
                {
                    continue;
                }
                BackKeyCodeResult result = panels[i].OnBackKeyDown();
                if (result == BackKeyCodeResult.BLOCK || result == BackKeyCodeResult.PROCESS_AND_BLOCK)
                {
                    break;
                }
            }
        }
    }
}
