// Stand-in for Qarth's UI registration (Qarth is not available here): panel ids and the panel table.
using System;
using System.Collections.Generic;

namespace Qarth
{
    public enum EngineUI
    {
        FloatMessagePanel = 200000,
        MsgBoxPanel,
        HighlightMaskPanel,
        GuideHandPanel,
        MaskPanel,
        ColorFadeTransition,
    }

    public enum SDKUI
    {
        AdTestPanel = 300000,
        NativeBannerTestPanel,
        AdDisplayer,
        FBTestPanel,
        FBLoginPanel,
        FBLogoutPanel,
        FBPlayerInfoPanel,
        FBRankPanel,
    }

    public class PanelData
    {
        public const string DEFAULT_PREFIX_PATH = "{0}";
        public static string PREFIX_PATH = DEFAULT_PREFIX_PATH;

        public int uiID;
        public Type type;
        public string path;
        public bool singleton;
        public int cacheCount;
        public bool isABMode;

        public string fullPath
        {
            get { return string.Format(PREFIX_PATH, path); }
        }

        // The host registers each panel prefab under the last segment of its path.
        public string prefabName
        {
            get
            {
                int i = path.LastIndexOf('/');
                return i < 0 ? path : path.Substring(i + 1);
            }
        }
    }

    public class PageData
    {
        public static string PREFIX_PATH = PanelData.DEFAULT_PREFIX_PATH;
    }

    public static class UIDataTable
    {
        private static readonly Dictionary<int, PanelData> m_Panels = new Dictionary<int, PanelData>();
        private static bool m_ABMode;

        public static void SetABMode(bool ab)
        {
            m_ABMode = ab;
        }

        public static void AddPanelData<T>(T uiID, Type type, string path, bool singleton = true, int cacheCount = 0)
            where T : IConvertible
        {
            var data = new PanelData();
            data.uiID = Convert.ToInt32(uiID);
            data.type = type;
            data.path = path;
            data.singleton = singleton;
            data.cacheCount = cacheCount;
            data.isABMode = m_ABMode;
            m_Panels[data.uiID] = data;
        }

        public static PanelData Get(int uiID)
        {
            PanelData data;
            m_Panels.TryGetValue(uiID, out data);
            return data;
        }

        internal static void Reset()
        {
            m_Panels.Clear();
            m_ABMode = false;
            PanelData.PREFIX_PATH = PanelData.DEFAULT_PREFIX_PATH;
            PageData.PREFIX_PATH = PanelData.DEFAULT_PREFIX_PATH;
        }
    }
}
