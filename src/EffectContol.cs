/*
 * Registers effect prefabs as named object pools and spawns pooled effects either at a world
 * position or under a parent transform. InitEffLoader must run before any PlayEffect call, because
 * PlayEffect allocates by the same names that are registered there. Each spawned object gets a
 * ParticleCtrller if it lacks one. The colored overload also tints the effect through ColorfulPar
 * when the prefab carries it.
 */
using UnityEngine;
using Qarth;

namespace SydaTia.Game
{
    public class EffectContol : TMonoSingleton<EffectContol>
    {
        ResLoader m_Loader;

        public void InitEffLoader()
        {
            // The loader is kept in a field and every prefab is loaded synchronously, so this call
            // blocks until all pools are filled.
            m_Loader = ResLoader.Allocate("EffectControl");
            GameObjectPoolMgr.S.AddPool("Effect_Hit", m_Loader.LoadSync("Effect_Hit") as GameObject, 10, 4);
            GameObjectPoolMgr.S.AddPool("Effect_Hit2", m_Loader.LoadSync("Effect_Hit2") as GameObject, 10, 4);
            GameObjectPoolMgr.S.AddPool("ElementPar", m_Loader.LoadSync("ElementPar") as GameObject, 6, 1);
            GameObjectPoolMgr.S.AddPool("WindPar", m_Loader.LoadSync("WindPar") as GameObject, 6, 1);
            GameObjectPoolMgr.S.AddPool("FirePar", m_Loader.LoadSync("FirePar") as GameObject, 6, 1);
            GameObjectPoolMgr.S.AddPool("WaterPar", m_Loader.LoadSync("WaterPar") as GameObject, 6, 1);
            GameObjectPoolMgr.S.AddPool("ElectricityPar", m_Loader.LoadSync("ElectricityPar") as GameObject, 6, 1);
            GameObjectPoolMgr.S.AddPool("WindPar2", m_Loader.LoadSync("WindPar2") as GameObject, 6, 2);
            GameObjectPoolMgr.S.AddPool("FirePar2", m_Loader.LoadSync("FirePar2") as GameObject, 6, 2);
            GameObjectPoolMgr.S.AddPool("WaterPar2", m_Loader.LoadSync("WaterPar2") as GameObject, 6, 2);
            GameObjectPoolMgr.S.AddPool("ElectricityPar2", m_Loader.LoadSync("ElectricityPar2") as GameObject, 6, 2);
        }

        public void PlayEffect(Vector3 position, string effectname)
        {
            var eff = GameObjectPoolMgr.S.Allocate(effectname);

            // AddMissingComponent keeps a single ParticleCtrller on a pooled object, even when
            // that object is allocated again.
            eff.AddMissingComponent<ParticleCtrller>();

            // Keeping world position while reparenting under this object, then setting the world
            // position, places the effect exactly at the given point regardless of this object's
            // transform.
            eff.transform.SetParent(transform, true);
            eff.transform.position = position;
        }

        public void PlayEffect(Transform parentTrs, Vector3 localPosition, string effectname)
        {
            var obj = GameObjectPoolMgr.S.Allocate(effectname);

            obj.AddMissingComponent<ParticleCtrller>();

            // The position is given relative to the parent, so localPosition is assigned after
            // reparenting.
            obj.transform.SetParent(parentTrs);
            obj.transform.localPosition = localPosition;
        }

        public void PlayEffect(Transform parentTrs, Vector3 localPosition, string effectName, Color effectColor)
        {
            var eff = GameObjectPoolMgr.S.Allocate(effectName);

            eff.AddMissingComponent<ParticleCtrller>();

            eff.transform.SetParent(parentTrs);
            eff.transform.localPosition = localPosition;
            // Prefabs without ColorfulPar ignore effectColor and play exactly like the uncolored
            // overload.
            var par = eff.GetComponent<ColorfulPar>();
            if (par != null)
            {
                par.PlayEffectWithColor(effectColor);
            }
        }
    }
}
