// Stand-in for the Spine runtime (Spine and Spine.Unity are not available here): a skeleton that remembers its skin, no rendering.
using UnityEngine;

namespace Spine
{
    public class Skeleton
    {
        // The skin asked for, and the one the renderer shows after UpdateCache.
        public string Skin { get; private set; }
        public string CachedSkin { get; private set; }

        public void SetSkin(string skinName)
        {
            Skin = skinName;
        }

        public void UpdateCache()
        {
            CachedSkin = Skin;
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        private Skeleton m_Skeleton;

        public Skeleton Skeleton
        {
            get
            {
                if (m_Skeleton == null)
                {
                    m_Skeleton = new Skeleton();
                }
                return m_Skeleton;
            }
        }
    }
}
