/*
 * Drives a button's cooldown overlay: SetCd either hides the mask and countdown text once current
 * equals total, or fills the mask by the remaining fraction and shows the remaining count, and
 * IsBtnInCD reports which of those two branches ran last.
 */
using DG.Tweening;
using Qarth;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
    public class BtnCDCtrller : MonoBehaviour
    {
        [SerializeField]
        Image _imgMask;
        [SerializeField]
        Text _txtCd;

        bool _bInCD;

        public bool IsBtnInCD { get { return _bInCD; } }

        private void Awake()
        {
            _bInCD = false;
        }

        public void SetCd(int total, int current)
        {
            if (current == total)
            {
                _imgMask.gameObject.SetActive(false);
                _txtCd.gameObject.SetActive(false);
                _bInCD = false;
            }
            else
            {
                // With total 10 and current 4, the mask fills to 0.6 and the text reads 6.
                float per = (total - current) * 1.0f / total;
                _imgMask.fillAmount = per;
                _txtCd.text = (total - current).ToString();
                _imgMask.gameObject.SetActive(true);
                _txtCd.gameObject.SetActive(true);
                _bInCD = true;
            }
        }
    }
}
