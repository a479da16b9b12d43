/*
 * Holds one row of a data table with an Id and a Process string, plus an optional group of
 * achievement rows. ReadRow fills the two fields from a Qarth.DataStreamReader using the column
 * map built from GetFieldHeadIndex. AddAchievements appends achievements and numbers each one by
 * its place in the group.
 */
using Qarth;
using System.Collections.Generic;

namespace SydaTia.Game
{
	public class TDAchievementType
	{

		public TDAchievementType()
		{
		}


		#region 成员变量定义

		/// <summary>
		/// Created on the first AddAchievements call, so it is null until then and again after
		/// Reset; GetAchievements returns it as is, null included.
		/// </summary>
		private System.Collections.Generic.List<TDAchievement> m_Achievements;
		private string 				m_Process;
		private EInt 				m_Id = 0;
		
		#endregion



		/// <summary>
		/// 重置成员变量到初始值
		/// </summary>
		public void Reset()
		{
			m_Achievements = null;
		}

		public void AddAchievements(TDAchievement data)
		{
			if (m_Achievements == null)
			{
				m_Achievements = new System.Collections.Generic.List<TDAchievement>();
			}
			// Taken from Count before Add, so the first achievement gets 0, the second 1, and so
			// on in the order they were added.
			data.groupIndex = m_Achievements.Count;
			m_Achievements.Add(data);
		}
		
		public System.Collections.Generic.List<TDAchievement> GetAchievements()
		{
			return m_Achievements;
		}

	
		public int id
		{
			get
			{
				return m_Id;
			}
		}
		public string process
		{
			get
			{
				return m_Process;
			}
		}
		
		/// <summary>
		/// 读取一行数据，由GameData.TableEditor.cs的代码自动生成
		/// </summary>
		public void ReadRow(Qarth.DataStreamReader dataR, int[] filedIndex)
		{
			int importData = 0;
			while ( ( importData = dataR.MoreFieldOnRow()) != -1)
			{
				switch (filedIndex[importData])
				{
					case 0://Id
						m_Id = dataR.ReadInt();
						break;
					case 1://Process
						m_Process = dataR.ReadString();
						break;
				}
			}
		}

		/// <summary>
		/// 请勿修改此方法，修改字段请使用REFRESH，由GameData.TableScanner.cs的代码自动生成
		/// </summary>
		public static Dictionary<string,int> GetFieldHeadIndex()
		{
			Dictionary<string,int> result = new Dictionary<string, int>(2);
			result.Add("Id", 0);
			result.Add("Process", 1);
			return result;
		}
		
	}

	/// <summary>
	/// One achievement row; groupIndex is its position in its TDAchievementType group.
	/// </summary>
	public class TDAchievement
	{
		public int groupIndex
		{
			get;
			set;
		}
	}
}
