// Stand-in for Qarth's ads (no ad network here): never ready unless a test calls AdsMgr.S.SetTestAd.
using System;
using System.Collections.Generic;

namespace Qarth
{
    public class AdsMgr : TSingleton<AdsMgr>
    {
        private readonly Dictionary<string, AdInterface> m_Interfaces = new Dictionary<string, AdInterface>();
        private bool m_TestReady;
        private bool m_TestCompletes;

        public readonly List<string> shownPlacements = new List<string>();

        public bool testReady
        {
            get { return m_TestReady; }
        }

        public bool testCompletes
        {
            get { return m_TestCompletes; }
        }

        // Only a test may make ads ready (and the shown ads completed).
        public void SetTestAd(bool ready, bool completes)
        {
            m_TestReady = ready;
            m_TestCompletes = completes;
        }

        public AdInterface GetAdInterface(string adName)
        {
            AdInterface ad;
            if (!m_Interfaces.TryGetValue(adName, out ad))
            {
                ad = new AdInterface(adName);
                m_Interfaces[adName] = ad;
            }
            return ad;
        }
    }

    public class AdInterface
    {
        private readonly string m_Name;

        public AdInterface(string adName)
        {
            m_Name = adName;
        }

        public bool isAdReady
        {
            get { return AdsMgr.S.testReady; }
        }
    }

    public class AdDisplayer
    {
        private bool m_ForceShow;
        private string m_PlacementID;
        private Action<bool, bool, string> m_Callback;

        public static AdDisplayer Builder()
        {
            return new AdDisplayer();
        }

        public AdDisplayer SetForceShow(bool force)
        {
            m_ForceShow = force;
            return this;
        }

        public AdDisplayer SetPlacementID(string placementID)
        {
            m_PlacementID = placementID;
            return this;
        }

        public AdDisplayer SetOnAdShowResultCallback(Action<bool, bool, string> callback)
        {
            m_Callback = callback;
            return this;
        }

        // Reports (shown, completed, placement) at once: (false, false) unless a test made ads ready.
        public void Show(string adName)
        {
            string placement = m_PlacementID ?? adName;
            AdsMgr mgr = AdsMgr.S;
            mgr.shownPlacements.Add(placement);
            bool ready = mgr.testReady;
            if (m_Callback != null)
            {
                m_Callback(ready, ready && mgr.testCompletes, placement);
            }
        }
    }
}
