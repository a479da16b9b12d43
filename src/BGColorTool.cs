/*
 * Keeps one scene background as a singleton and exposes its top and bottom colors. The background
 * is instantiated from the SceneBG resource when the singleton initializes. The color accessors
 * and SetBGColor also create it first whenever the reference is null, so callers never have to
 * call LoadBG themselves. Reads and writes go straight to the BGItem, while SetBGColor tweens both
 * colors over a duration.
 */
using Qarth;
using UnityEngine;
using DG.Tweening;

namespace SydaTia.Game
{
    public class BGColorTool : TMonoSingleton<BGColorTool>
    {
        [SerializeField]
        private BGItem m_BG;
        public Color topColor
        {
            get
            {
                if (m_BG == null)
                {
                    LoadBG();
                }
                return m_BG.topColor;
            }
            set
            {
                if (m_BG == null)
                {
                    LoadBG();
                }
                m_BG.topColor = value;
            }
        }
        public Color bottomColor
        {
            get
            {
                if (m_BG == null)
                {
                    LoadBG();
                }
                return m_BG.bottomColor;
            }
            set
            {
                if (m_BG == null)
                {
                    LoadBG();
                }
                m_BG.bottomColor = value;
            }
        }
        /// <summary>
        /// Each call instantiates a fresh copy of the SceneBG prefab and points m_BG at its BGItem;
        /// the callers here run it only while m_BG is null.
        /// </summary>
        public void LoadBG()
        {
            ResLoader loader = ResLoader.Allocate("Temp");
            GameObject bgPrefabRes = loader.LoadSync("SceneBG") as GameObject;
            GameObject bgPrefab =  Instantiate(bgPrefabRes);
            m_BG = bgPrefab.GetComponent<BGItem>();
        }
        public override void OnSingletonInit()
        {
            if (m_BG == null)
            {
                LoadBG();
            }
        }
        /// <summary>
        /// When the background has not been created yet, this call creates it first.
        /// </summary>
        public void SetBGColor(Color main,Color second,float duration)
        {
            // The same load steps as LoadBG, written inline; the tween then starts on the new
            // instance from the prefab's own colors.
            if (m_BG == null)
            {
                ResLoader loader = ResLoader.Allocate("Temp");
                GameObject bgPrefabRes = loader.LoadSync("SceneBG") as GameObject;
                GameObject bgPrefab =  Instantiate(bgPrefabRes);
                m_BG = bgPrefab.GetComponent<BGItem>();
                m_BG.SetColor(main,second,duration);
            }
            else
            {
                m_BG.SetColor(main,second,duration);
            }

        }
    }

}
