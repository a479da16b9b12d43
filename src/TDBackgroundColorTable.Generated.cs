/*
 * Loads the background colour table from bytes and answers colour lookups for normal play and for
 * boss fights. Parse fills a dictionary keyed by row id and a list in file order, and each
 * TDBackgroundColor row reads its fields through ReadRow with the column map from
 * GetFieldHeadIndex. InitNormalScoreColorDic builds normalColorDic from the rows with bossId 0.
 * The boss helpers walk the list, matching a colour row to its boss and to a step within that
 * boss's sequence, and fall back to fixed ids when nothing matches.
 */
using UnityEngine;
using System.Collections.Generic;
using Qarth;
using System;

namespace SydaTia.Game
{
	public class TDBackgroundColor
	{

		public TDBackgroundColor()
		{
		}


		#region 成员变量定义


		private string 				m_BgTop;
		private string 				m_BgBottom;
		private string 				m_Score;
		private string 				m_ScoreBg;
		private string 				m_Center;
		private string 				m_SpriteBg;
		private EInt 				m_Id = 0;
		private EInt 				m_BossId = 0;
		private EInt 				m_Step = 0;
		
		#endregion



		/// <summary>
		/// 重置成员变量到初始值
		/// </summary>
		public void Reset()
		{
		}


	
		public int id
		{
			get
			{
				return m_Id;
			}
		}
	
		public int bossId
		{
			get
			{
				return m_BossId;
			}
		}
	
		public int step
		{
			get
			{
				return m_Step;
			}
		}
	
		public string bgTop
		{
			get
			{
				return m_BgTop;
			}
		}
	
		public string bgBottom
		{
			get
			{
				return m_BgBottom;
			}
		}
	
		public string score
		{
			get
			{
				return m_Score;
			}
		}
	
		public string scoreBg
		{
			get
			{
				return m_ScoreBg;
			}
		}
	
		public string center
		{
			get
			{
				return m_Center;
			}
		}
	
		public string spriteBg
		{
			get
			{
				return m_SpriteBg;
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
				// filedIndex turns the column position reported by MoreFieldOnRow into the field
				// number from GetFieldHeadIndex; a number with no case is not read by this switch.
				switch (filedIndex[importData])
				{
					case 0://Id
						m_Id = dataR.ReadInt();
						break;
					case 1://BossId
						m_BossId = dataR.ReadInt();
						break;
					case 2://Step
						m_Step = dataR.ReadInt();
						break;
					case 3://BgTop
						m_BgTop = dataR.ReadString();
						break;
					case 4://BgBottom
						m_BgBottom = dataR.ReadString();
						break;
					case 5://Score
						m_Score = dataR.ReadString();
						break;
					case 6://ScoreBg
						m_ScoreBg = dataR.ReadString();
						break;
					case 7://Center
						m_Center = dataR.ReadString();
						break;
					case 8://SpriteBg
						m_SpriteBg = dataR.ReadString();
						break;
				}
			}
		}

		/// <summary>
		/// 请勿修改此方法，修改字段请使用REFRESH，由GameData.TableScanner.cs的代码自动生成
		/// </summary>
		public static Dictionary<string,int> GetFieldHeadIndex()
		{
			// The numbers here must match the case labels in ReadRow; the capacity of 9 equals the
			// number of entries.
			Dictionary<string,int> result = new Dictionary<string, int>(9);
			result.Add("Id", 0);
			result.Add("BossId", 1);
			result.Add("Step", 2);
			result.Add("BgTop", 3);
			result.Add("BgBottom", 4);
			result.Add("Score", 5);
			result.Add("ScoreBg", 6);
			result.Add("Center", 7);
			result.Add("SpriteBg", 8);

			return result;
		}
	}

	/// <summary>
	/// DataTable
	/// </summary>
	public static class TDBackgroundColorTable
	{

		/// <summary>
		/// Keyed by row id; each value holds six strings in the order bgTop, bgBottom, score,
		/// scoreBg, center, spriteBg, the same order GetColorById returns.
		/// </summary>
		public static Dictionary<int, string[]> normalColorDic = new Dictionary<int, string[]>();

        /// <summary>
        /// 初始化常规背景颜色列表
        /// </summary>
        public static void InitNormalScoreColorDic()
		{
            // Run after each Parse. The dictionary is cleared first, so a reload replaces it.
            normalColorDic.Clear();
            foreach (TDBackgroundColor tDBackgroundColor in m_DataList)
            {
                if (tDBackgroundColor.bossId == 0)
				{
					string[] temp = new string[]{ tDBackgroundColor.bgTop, tDBackgroundColor.bgBottom, tDBackgroundColor.score,
						tDBackgroundColor.scoreBg, tDBackgroundColor.center, tDBackgroundColor.spriteBg};
                    // Add cannot meet a duplicate key here, because OnAddRow already kept only the
                    // first row for each id.
                    normalColorDic.Add(tDBackgroundColor.id, temp);
                }
            }
        }

		public static string[] GetColorById(int id)
		{
			foreach (TDBackgroundColor tDBackgroundColor in m_DataList)
			{
				if (tDBackgroundColor.id == id)
				{
					// A new array is built on each call, so a caller can change it without
					// touching the row; null is returned when no row has this id.
					return new string[]{tDBackgroundColor.bgTop, tDBackgroundColor.bgBottom, tDBackgroundColor.score,
						tDBackgroundColor.scoreBg, tDBackgroundColor.center, tDBackgroundColor.spriteBg};
				}
			}
			return null;
		}

        /// <summary>
        /// 根据Boss之Id获取BossFight使用之背景色彩Id
        /// </summary>
        /// <param name="bossId"></param>
        /// <returns></returns>
		public static int GetColorIdByBossId(int bossId)
		{
			foreach (TDBackgroundColor tDBackgroundColor in m_DataList)
			{
				if (tDBackgroundColor.bossId == bossId)
				{
					return tDBackgroundColor.id;
				}
			}
			// With no match, the lookup is repeated for bossId 1.
			return GetColorIdByBossId(1);
		}

        /// <summary>
        /// 根据BossFight使用之背景色彩Id获取BossId
        /// </summary>
        /// <param name="colorId"></param>
        /// <returns></returns>
        public static int GetBossIdByColorId(int colorId)
		{
			foreach (TDBackgroundColor tDBackgroundColor in m_DataList)
			{
				if (tDBackgroundColor.id == colorId)
				{
					return tDBackgroundColor.bossId;
				}
			}
			// An unknown colour id falls back to the boss of colour row 1.
			return GetBossIdByColorId(1);
		}

        /// <summary>
        /// 获取指定的BossFight使用的下一个背景色彩
        /// </summary>
        /// <param name="colorId"></param>
        /// <param name="step"></param>
        /// <returns></returns>
		public static int GetNextStepBossColor(int colorId, int step)
		{
			// Example: if colour 5 belongs to boss 2, the result is the row with bossId 2 and the
			// given step; with no such row the call falls back to step 1 of the boss of colour 1.
			int bossId = GetBossIdByColorId(colorId);
			foreach (TDBackgroundColor tDBackgroundColor in m_DataList)
			{
				if (tDBackgroundColor.bossId == bossId && tDBackgroundColor.step == step)
				{
					return tDBackgroundColor.id;
				}
			}
			return GetNextStepBossColor(1, 1);
		}

        /// <summary>
        /// 随机获取下一个常规背景颜色Id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
		public static int GetNextNormalColorId(int id)
		{
			// Random.Range with ints excludes the upper bound, so the value lies from 0 to Count -
			// 1, and it is redrawn while it equals id. Example: Count 4 and id 2 give 0, 1 or 3.
			int randomId = UnityEngine.Random.Range(0, normalColorDic.Count);
			while (randomId == id)
			{
				randomId = UnityEngine.Random.Range(0, normalColorDic.Count);
			}
			return randomId;
		}

		#region DataTable generated

		/// <summary>
		/// MetaData
		/// </summary>
		private static Qarth.TDTableMetaData m_MetaData = new Qarth.TDTableMetaData((DTableOnParse)Parse, "backgroundColor");	
		
		/// <summary>
		/// 成员变量
		/// </summary>
		private static Dictionary<int, TDBackgroundColor> m_DataCache = new Dictionary<int, TDBackgroundColor>();
		/// <summary>
		/// Rows in file order, holding the same instances as m_DataCache; every lookup helper above
		/// walks this list.
		/// </summary>
		private static List<TDBackgroundColor> m_DataList = new List<TDBackgroundColor>();


		/// <summary>
		/// 某行数据Add之后的后续处理，由TableScanner.cs在生成代码时根据配表格式的定义自动生成
		/// </summary>
		private static void CompleteRowAdd(TDBackgroundColor tdData)
		{
		}

		/// <summary>
		/// 获取元数据
		/// </summary>
		public static Qarth.TDTableMetaData metaData
		{
			get
			{
				return m_MetaData;
			}
		}

		/// <summary>
		/// 解析并填充到DataTable
		/// </summary>
		public static void Parse(byte[] fileData)
		{
			// Both stores are cleared first, so a parse or Reload replaces all rows instead of
			// adding to them.
			m_DataCache.Clear();
			m_DataList.Clear();
			DataStreamReader dataR = new Qarth.DataStreamReader(fileData);
			int rowcount = dataR.GetRowCount();
			int[] filedIndex = dataR.GetFieldIndex(TDBackgroundColor.GetFieldHeadIndex());
			for (int i = 0; i < rowcount; i++)
			{
				TDBackgroundColor memberInstance = new TDBackgroundColor();
				memberInstance.ReadRow(dataR, filedIndex);
				OnAddRow(memberInstance);
				
				// Reset runs after the row is stored and is empty here, so the stored data stays
				// as read.
				memberInstance.Reset();
				CompleteRowAdd(memberInstance);
			}
			Qarth.Log.i(string.Format("Parse Success TDBackgroundColor"));
		}
		

		private static void OnAddRow(TDBackgroundColor memberInstance)
		{		
			int tableKey = memberInstance.id;


			// For a repeated id the first row wins; the later one is logged and left out of both
			// stores.
			if (m_DataCache.ContainsKey(tableKey))
			{
				Qarth.Log.e(string.Format("Invaild,  TDBackgroundColorTable Id already exists {0}", tableKey));
				return;
			}
		
			m_DataCache.Add(tableKey, memberInstance);	
			m_DataList.Add(memberInstance);
		}
		
		/// <summary>
		/// 刷新数据, 可以热更$TABLE.bytes调用
		/// </summary>
		public static void Reload(byte[] fileData)
		{
			Parse(fileData);
		}
		
		/// <summary>
		/// 有效表格行数，不包括Key行
		/// </summary>
		public static int count
		{
			get
			{
				// Counts only the rows kept by OnAddRow, so duplicates in the file are not
				// included.
				return m_DataCache.Count;
			}
		}
		
		/// <summary>
		/// 获取表格所有数据
		/// </summary>
		public static List<TDBackgroundColor> dataList
		{
			get
			{
				// Returns the live list, so changes made by a caller affect the table itself.
				return m_DataList;
			}
		}
		
		/// <summary>
		/// 根据Key获取数据
		/// </summary>
		public static TDBackgroundColor GetData(int key)
		{	
			if (m_DataCache.ContainsKey(key))
			{
				return m_DataCache[key];
			}
			Qarth.Log.w(string.Format("Can't find key {0} in TDBackgroundColor", key));
			return null;
		}
	
		#endregion
	
	}
}
