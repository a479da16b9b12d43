using Qarth;
using UnityEngine;

namespace SydaTia.Game
{
    /// <summary>
    /// Background ring shared by the targets; it only sets its own colour and position.
    /// </summary>
    public class ScoreBgItem : MonoBehaviour
    {

        [SerializeField]
        private SpriteRenderer m_Sprite;

        public void Init()
        {
            transform.SetParent(GameplayMgr.S.trsRootEntity);
            transform.localPosition = Vector3.zero;
        }

        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        public void ChangeColor(int id)
        {
            // Unlike the targets, which use column 2, this reads colour column 3.
            m_Sprite.color = Helper.String2ColorHex(TDBackgroundColorTable.GetColorById(id)[3].ToString());
        }
    }
}
