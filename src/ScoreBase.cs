/*
 * Pooled base for score targets. Init stores the id, places the object at the root entity's origin
 * and tints m_Sprite, when assigned, from column 2 of the colour row. OnRecycle returns it to the
 * pool.
 */
using UnityEngine;
using DG.Tweening;
using Qarth;

namespace SydaTia.Game
{
	/// <summary>
	/// 关卡基础脚本
	/// </summary>
	public class ScoreBase : PoolObjectComponent
	{
		[SerializeField] protected SpriteRenderer m_Sprite;
		protected int m_Id;

        public bool IsCombo;

        public virtual void Init(int id, int colorId)
		{
			m_Id = id;
			transform.SetParent(GameplayMgr.S.trsRootEntity);
			transform.localPosition = Vector3.zero;
			if (m_Sprite != null)
			{
				m_Sprite.color = Helper.String2ColorHex(TDBackgroundColorTable.GetColorById(colorId)[2].ToString());
			}
		}

		public virtual void Hit()
		{
		}

		public virtual void Attack(GameObject obj, BulletItem item = null)
		{

        }

		protected virtual void OnRecycle()
		{
			GameObjectPoolMgr.S.Recycle(this.gameObject);
		}

		public virtual bool CheckOver()
		{
			return true;
		}
	}
}
