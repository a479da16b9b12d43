/*
 * Loads the boss table and picks the boss for a stage. Parse fills an id-keyed dictionary and a
 * file-order list, and InitRateBoss copies the rows with bossStage 0 into bossList as the random
 * pool. GetBossIdByStage picks the stage boss and asks TDBullectThemeTable for that boss's skin
 * ids. Once the player has unlocked all of them, it may swap in a random boss from bossList.
 */
using UnityEngine;
using System.Collections.Generic;
using Qarth;
using System;

namespace SydaTia.Game
{
	public class TDBoss
	{

		public TDBoss()
		{
		}


		#region 成员变量定义

		private string 				m_RandomRate;
		private string 				m_Name;
		private string 				m_BossName;
		private EInt 				m_Id = 0;
		private EInt 				m_BossStage = 0;
		private EInt 				m_Rate = 0;
		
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
	
		public int bossStage
		{
			get
			{
				return m_BossStage;
			}
		}
	
		public int rate
		{
			get
			{
				return m_Rate;
			}
		}
	
		public string randomRate
		{
			get
			{
				return m_RandomRate;
			}
		}
	
		public string name
		{
			get
			{
				return m_Name;
			}
		}
	
		public string bossName
		{
			get
			{
				return m_BossName;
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
					case 1://BossStage
						m_BossStage = dataR.ReadInt();
						break;
					case 2://Rate
						m_Rate = dataR.ReadInt();
						break;
					case 3://RandomRate
						m_RandomRate = dataR.ReadString();
						break;
					case 4://Name
						m_Name = dataR.ReadString();
						break;
					case 5://BossName
						m_BossName = dataR.ReadString();
						break;
				}
			}
		}

		/// <summary>
		/// 请勿修改此方法，修改字段请使用REFRESH，由GameData.TableScanner.cs的代码自动生成
		/// </summary>
		public static Dictionary<string,int> GetFieldHeadIndex()
		{
			Dictionary<string,int> result = new Dictionary<string, int>(6);
			result.Add("Id", 0);
			result.Add("BossStage", 1);
			result.Add("Rate", 2);
			result.Add("RandomRate", 3);
			result.Add("Name", 4);
			result.Add("BossName", 5);

			return result;
		}
	}

	/// <summary>
	/// DataTable
	/// </summary>
	public static class TDBossTable
	{

		/// <summary>
		/// Filled only by InitRateBoss; it stays empty until that is called, which leaves
		/// GetBossIdByStage without a random pool.
		/// </summary>
		public static List<TDBoss> bossList = new List<TDBoss>();
		/// <summary>
		/// 初始化Boss掉落率信息
		/// </summary>
		public static void InitRateBoss()
		{
			// Rows with bossStage 0 form the random pool, while the other rows are tied to stages.
			// The list is cleared first, so call this after each Parse.
			bossList.Clear();
			foreach (TDBoss tDBoss in m_DataList)
			{
				if (tDBoss.bossStage == 0)
                {
					bossList.Add(tDBoss);
                }
			}
		}

		/// <summary>
		/// 获取指定段位下的Boss数据
		/// </summary>
		/// <param name="stage"></param>
		/// <returns></returns>
		public static TDBoss GetBossIdByStage(int stage)
        {
			bool isAllUnlock = true;

			TDBoss tDBoss = null;
            // Later matches overwrite earlier ones, so the last matching row in file order is
            // used.
            for (int i = 0; i < m_DataList.Count; i++)
            {
				//取段位下的Boss数据
				if (m_DataList[i].bossStage != 0 && (stage - m_DataList[i].bossStage)%12 == 0)
                {
					// A row matches when stage differs from its bossStage by a multiple of 12.
					// Example: bossStage 2 matches stages 2, 14 and 26, and stage 1 also matches
					// bossStage 13, since -12 % 12 is 0.
					tDBoss = m_DataList[i];
				}
			}

			//检测是否已解锁Boss关卡相关之皮肤
			if (tDBoss != null)
			{
				// An empty skin list leaves isAllUnlock true, so a boss with no skins counts as
				// fully unlocked.
				List<int> bossSkinList = TDBullectThemeTable.GetIdByBossId(tDBoss.id);
				foreach (var item in bossSkinList)
				{
					if (!DataClassHandler<GameData>.data.m_UnlockSkinsID.Contains(item))
					{
						isAllUnlock = false;
						break;
					}
				}
			}

			// With no stage match tDBoss stays null and is returned as null, even though
			// isAllUnlock is still true.
			if (isAllUnlock && tDBoss != null)
			{
				//此处若检测到已解锁全部Boss关卡的皮肤，则按随机概率从常规Boss中抽取
				var num = UnityEngine.Random.Range(0f, 1f);
				List<TDBoss> prepareBoss = new List<TDBoss>();
				foreach (var item in bossList)
				{
					// randomRate is parsed for each row, and the row enters the pool when its rate
					// is above num, which is drawn from 0 to 1. Example: with num 0.4, rows with
					// 0.5 and 0.9 qualify and 0.3 does not, so higher rates are picked more often.
					if (Helper.String2Float(item.randomRate) > num)
					{
						prepareBoss.Add(item);
					}
				}
				if (prepareBoss.Count > 0)
				{
					// Each qualifying row is equally likely; if none qualify, the stage boss is
					// kept.
					tDBoss = prepareBoss[UnityEngine.Random.Range(0, (prepareBoss.Count))];
				}
			}
			return tDBoss;
        }
			

		#region DataTable generated

		/// <summary>
		/// MetaData
		/// </summary>
		private static Qarth.TDTableMetaData m_MetaData = new Qarth.TDTableMetaData((DTableOnParse)Parse, "boss");	
		
		/// <summary>
		/// 成员变量
		/// </summary>
		private static Dictionary<int, TDBoss> m_DataCache = new Dictionary<int, TDBoss>();
		private static List<TDBoss> m_DataList = new List<TDBoss>();


		/// <summary>
		/// 某行数据Add之后的后续处理，由TableScanner.cs在生成代码时根据配表格式的定义自动生成
		/// </summary>
		private static void CompleteRowAdd(TDBoss tdData)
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
			// Clearing both stores first makes Reload a full replacement; bossList is not cleared
			// here.
			m_DataCache.Clear();
			m_DataList.Clear();
			DataStreamReader dataR = new Qarth.DataStreamReader(fileData);
			int rowcount = dataR.GetRowCount();
			int[] filedIndex = dataR.GetFieldIndex(TDBoss.GetFieldHeadIndex());
			for (int i = 0; i < rowcount; i++)
			{
				TDBoss memberInstance = new TDBoss();
				memberInstance.ReadRow(dataR, filedIndex);
				OnAddRow(memberInstance);
				
				memberInstance.Reset();
				CompleteRowAdd(memberInstance);
			}
			Qarth.Log.i(string.Format("Parse Success TDBoss"));
		}
		

		private static void OnAddRow(TDBoss memberInstance)
		{		
			int tableKey = memberInstance.id;


			// For a repeated id the first row is kept, and the later one is logged and skipped.
			if (m_DataCache.ContainsKey(tableKey))
			{
				Qarth.Log.e(string.Format("Invaild,  TDBossTable Id already exists {0}", tableKey));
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
				return m_DataCache.Count;
			}
		}
		
		/// <summary>
		/// 获取表格所有数据
		/// </summary>
		public static List<TDBoss> dataList
		{
			get
			{
				// The live list, which InitRateBoss and GetBossIdByStage also read.
				return m_DataList;
			}
		}
		
		/// <summary>
		/// 根据Key获取数据
		/// </summary>
		public static TDBoss GetData(int key)
		{	
			if (m_DataCache.ContainsKey(key))
			{
				return m_DataCache[key];
			}
			Qarth.Log.w(string.Format("Can't find key {0} in TDBoss", key));
			return null;
		}
	
		#endregion
	
	}
}
