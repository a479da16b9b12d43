/*
 * A singleton that moves a camera rig toward a followed transform and drives screen shake through
 * the EZCameraShake library. OnSingletonInit must run before gameplayCamera or ShakeExtraOnce are
 * used, because it looks up the child Camera and CameraShaker under m_CamRoot. Following happens
 * in LateUpdate only after AddCamTarget has supplied a target and SetFollowState(true) has been
 * called. Continuous shake reuses one kept instance that is faded in and out, while ShakeExtraOnce
 * fires separate one-off shakes.
 */
using UnityEngine;
using Qarth;

namespace SydaTia.Game
{
    public class CameraControl : TMonoSingleton<CameraControl>
    {
        [SerializeField]
        private GameObject m_CamRoot;
        [SerializeField]
        private Transform m_TrsCamTarget;

        /// <summary>
        /// 是否开启相机跟随
        /// </summary>
        private bool m_OpenFollow = false;
        /// <summary>
        /// 镜头父节点到对象的偏移
        /// </summary>
        [SerializeField]
        private Vector3 m_Offset = new Vector3(0, 0.5f, -2f);
        /// <summary>
        /// Used as the Lerp factor multiplied by deltaTime; at 100 and 60 fps the factor is about
        /// 1.67, which Vector3.Lerp clamps to 1, so the rig reaches the target every frame. Only
        /// values below 1/deltaTime give visible smoothing.
        /// </summary>
        [SerializeField]
        private float m_SmoothSpeed = 100f;

        /// <summary>
        /// 摇晃参数
        /// </summary>
        [SerializeField]
        Vector3 m_ShakeCamParams = new Vector3(2, 15, 0.1f);

        private Camera m_Cam;
        /// <summary>
        /// 游戏摄像机
        /// </summary>
        public Camera gameplayCamera
        {
            get
            {
                return m_Cam;
            }
        }

        /// <summary>
        /// 摇晃镜头对象
        /// </summary>
        EZCameraShake.CameraShaker m_Shaker;
        /// <summary>
        /// Null until the first StartShakeCam. Kept with DeleteOnInactive false so it survives
        /// fading out and can be faded in again.
        /// </summary>
        EZCameraShake.CameraShakeInstance m_ShakeInstance;

        public Vector3 camPosition
        {
            get
            {
                return m_CamRoot.transform.position;
            }
            set
            {
                m_CamRoot.transform.position = value;
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public override void OnSingletonInit()
        {
            m_Cam = m_CamRoot.GetComponentInChildren<Camera>();
            m_Shaker = m_CamRoot.GetComponentInChildren<EZCameraShake.CameraShaker>();
            Log.i("InitCameraMgr");
        }

        public void SetFollowState(bool state)
        {
            m_OpenFollow = state;
        }

        void LateUpdate()
        {
            if (m_TrsCamTarget != null && m_OpenFollow)
            {
                // Runs in LateUpdate so the target has already moved this frame before the rig
                // follows it with the offset.
                m_CamRoot.transform.position = Vector3.Lerp(m_CamRoot.transform.position, m_TrsCamTarget.position + m_Offset, m_SmoothSpeed * Time.deltaTime);
            }
        }

        protected void CleanCam()
        {
            // Needs a shake already started by StartShakeCam. Marking it deletable lets the shaker
            // drop it once inactive, and clearing the field makes the next StartShakeCam create a
            // fresh instance.
            m_ShakeInstance.DeleteOnInactive = true;
            m_ShakeInstance = null;
        }

        public void AddCamTarget(Transform trsTarget)
        {
            m_TrsCamTarget = trsTarget;
        }

        /// <summary>
        /// 开始摇晃镜头
        /// </summary>
        public void StartShakeCam(float magn = 0.1f, float rough = 5f, float fadeInTime = 0.2f)
        {
            if (m_ShakeInstance == null)
            {
                m_ShakeInstance = EZCameraShake.CameraShaker.Instance.StartShake(magn, rough, fadeInTime);
                m_ShakeInstance.DeleteOnInactive = false;
            }
            else
            {
                // Reuses the running instance instead of stacking a second shake, only updating
                // its strength and fading it in again.
                m_ShakeInstance.Magnitude = magn;
                m_ShakeInstance.Roughness = rough;
                m_ShakeInstance.StartFadeIn(fadeInTime);
            }
        }

        /// <summary>
        /// 停止摇晃镜头
        /// </summary>
        public void StopShakeCam(float fadeOutTime = 0.2f)
        {
            if (m_ShakeInstance != null)
            {
                // Only fades out; the instance stays referenced, so a later StartShakeCam revives
                // it.
                m_ShakeInstance.StartFadeOut(fadeOutTime);
            }
        }

        /// <summary>
        /// 突然摇动
        /// </summary>
        public void ShakeExtraOnce(float magn = 0.1f, float rough = 5f, float fadeTime = 0.2f)
        {
            var inst = EZCameraShake.CameraShaker.Instance.ShakeOnce(magn, rough, fadeTime, fadeTime);
            // Gives the one-off shake the position and rotation influence configured on the rig's
            // own shaker.
            inst.PositionInfluence = m_Shaker.DefaultPosInfluence;
            inst.RotationInfluence = m_Shaker.DefaultRotInfluence;
        }
    }
}
