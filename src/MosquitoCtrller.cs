/*
 * Animates a mosquito that flies in from a fixed start and then loops back and forth along a
 * curved path until Die drops it off screen. Show resets it to the start, slides it in, and starts
 * the endless path only after that slide; State is true from Show until the first Die. Update
 * mirrors the normal sprite while the local x is negative.
 */
using DG.Tweening;
using UnityEngine;
using Qarth;

namespace SydaTia.Game
{
    public class MosquitoCtrller : MonoBehaviour
    {
        Transform _trsDie;
        Transform _trsNormal;

        Vector3[] _v3PathPoses = new Vector3[5];
        Vector3 _v3InitPos = new Vector3(5f, 3f, 0);

        bool _bState;

        public bool State { get { return _bState; } }

        private void Awake()
        {
            transform.localPosition = _v3InitPos;
            _trsNormal = transform.Find("Normal");
            _trsDie = transform.Find("Die");
            _v3PathPoses[0] = new Vector3(-2.6f, -0.6f, 0f);
            _v3PathPoses[1] = new Vector3(2.32f, -0.04f, 0f);
            _v3PathPoses[2] = new Vector3(-2.03f, -1.19f, 0f);
            _v3PathPoses[3] = new Vector3(2.53f, -2.17f, 0f);
            _v3PathPoses[4] = new Vector3(-1.3f, 1.72f, 0f);
        }

        private void Update()
        {
            if (transform.localPosition.x < 0)
                _trsNormal.localScale = new Vector3(-1, 1, 1);
            else
                _trsNormal.localScale = new Vector3(1, 1, 1);
        }
        public void Show()
        {
            this.transform.DOKill();
            _trsNormal.gameObject.SetActive(true);
            _trsDie.gameObject.SetActive(false);
            this.transform.localPosition = _v3InitPos;
            // The path tween starts in OnComplete so it begins from x 1.8 once the slide ends,
            // rather than running at the same time as the slide.
            this.transform.DOLocalMoveX(1.8f, 0.5f).OnComplete(() =>
            {
                this.transform.DOLocalPath(_v3PathPoses, 5f, PathType.CatmullRom, PathMode.Full3D, 10).SetLoops(-1, LoopType.Yoyo).SetOptions(true, AxisConstraint.None, AxisConstraint.None);
            });
            _bState = true;
        }

        public void Die()
        {
            // The State check makes a second Die call do nothing, so the camera shake and fall
            // happen once per Show.
            if (_bState)
            {
                this.transform.DOKill();
                TMonoSingleton<CameraControl>.S.ShakeExtraOnce(0.5f, 15, 0.2f);
                _trsNormal.gameObject.SetActive(false);
                _trsDie.gameObject.SetActive(true);
                this.transform.DOMoveY(-10f, 1.5f).OnComplete(() =>
                {
                    _trsDie.gameObject.SetActive(false);
                });
                _bState = false;
            }
        }
    }
}
