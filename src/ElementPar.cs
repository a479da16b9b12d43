/*
 * Plays a pooled two-sided particle effect. Two copies of a named particle prefab are placed at a
 * hit point and parented to a left root and a right root, which Update swings apart around Z. Once
 * the limit angle is reached, the stop action runs two seconds later: it calls the caller's
 * callback, then resets both particles and recycles them together with this object. The pool's
 * reset hook clears the state and the stop action so the object can play again.
 */
using UnityEngine;
using Qarth;
using DG.Tweening;
using System;

namespace SydaTia.Game
{
    public class ElementPar :PoolObjectComponent
    {
        [SerializeField]
        private Transform m_MotionRoot_L;
        [SerializeField]
        private Transform m_MotionRoot_R;

        private bool m_IsPlay;
        
        /// <summary>
        /// ResetValue moves the object back to this position when the pool takes it back.
        /// </summary>
        private Vector3 m_OriginPos = new Vector3(0, 1, 0);

        private float m_MotionDistance;

        private Action On_Anim_Stop;

        /// <summary>
        /// The effect prefab is chosen by the enum name, so each ElementParType value needs a pool
        /// entry with the same name. The stop action is built only when none is set yet, and
        /// ResetValue clears it on recycle.
        /// </summary>
        public void Play(Vector3 hitPoint, ElementParType type = ElementParType.WindPar, float motionDistance = 180f,Action onStopParAnim = null)
        {
            string parName = type.ToString();
            GameObject par_L = GameObjectPoolMgr.S.Allocate(parName);
            GameObject par_R = GameObjectPoolMgr.S.Allocate(parName);
            par_L.transform.position = hitPoint;
            par_R.transform.position = hitPoint;
            par_L.transform.SetParent(m_MotionRoot_L);
            par_R.transform.SetParent(m_MotionRoot_R);
            m_MotionDistance = motionDistance;
            m_IsPlay = true;
            if(On_Anim_Stop == null)
            {
                On_Anim_Stop += () =>
                {
                    if(onStopParAnim!= null)
                    {
                        onStopParAnim();
                    }
                    par_L.transform.position = Vector3.zero;
                    Log.e(par_L.transform.position);
                    par_L.transform.eulerAngles = Vector3.zero;
                    Log.e(par_L.transform.eulerAngles);
                    par_R.transform.position = Vector3.zero;
                    Log.e(par_L.transform.position);
                    par_R.transform.eulerAngles = Vector3.zero;

                    GameObjectPoolMgr.S.Recycle(par_L);
                    Log.e(par_L.transform.position);
                    GameObjectPoolMgr.S.Recycle(par_R);
                    GameObjectPoolMgr.S.Recycle(gameObject);
                };
            }
            
        }

        public override void OnReset2Cache()
        {
            ResetValue();
        }
        private void ResetValue()
        {
            m_IsPlay = false;
            transform.position = m_OriginPos;
            transform.eulerAngles = Vector3.zero;
            m_MotionRoot_L.localPosition = Vector3.zero;
            m_MotionRoot_R.localPosition = Vector3.zero;
            m_MotionRoot_L.localEulerAngles = Vector3.zero;
            m_MotionRoot_R.localEulerAngles = Vector3.zero;
            m_MotionDistance = 0.0f;
            On_Anim_Stop = null;
        }
        void Update()
        {
            if(!m_IsPlay)
            {
                return;
            }
            // The roots turn 180 degrees per second in opposite directions; with the default
            // distance of 180, the left root reaches the limit after about one second.
            m_MotionRoot_L.localEulerAngles += new Vector3(0, 0, Time.deltaTime * 180);
            m_MotionRoot_R.localEulerAngles -= new Vector3(0, 0, Time.deltaTime * 180);
            if(m_MotionRoot_L.localEulerAngles.z >= m_MotionDistance || m_MotionRoot_R.localEulerAngles.z <= -m_MotionDistance)
            {
                m_IsPlay = false;
                if(On_Anim_Stop != null)
                {
                    // The particles keep playing for two more seconds before the stop action
                    // resets and recycles them.
                    this.CallWithDelay(On_Anim_Stop, 2);
                }
            }
        }
    }

}
