/*
 * Loads the bullet theme table, whose rows tie a skin id to a page, sprite names, a type string
 * and a boss id. Parse builds an id-keyed dictionary and a file-order list from the bytes, and
 * each row is read by ReadRow through the column map from GetFieldHeadIndex. GetIdByBossId walks
 * the list to collect the skin ids of one boss. TDBossTable uses that result to check whether all
 * of a stage boss's skins are unlocked, so this table must be parsed before a boss is picked.
 */
using UnityEngine;
using System.Collections.Generic;

using Qarth;

namespace SydaTia.Game
{
	public class TDBullectTheme
	{

		public TDBullectTheme()
		{
		}


		#region 成员变量定义

		private string 				m_SpriteName;
		private string 				m_Type;
		private string 				m_BossName;
		private string 				m_SpecailSpriteName;
		private EInt 				m_Id = 0;
		private EInt 				m_PageIndex = 0;
		private EInt 				m_BossId = 0;
		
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
	
		public int pageIndex
		{
			get
			{
				return m_PageIndex;
			}
		}
	
		public string spriteName
		{
			get
			{
				return m_SpriteName;
			}
		}
	
		public string type
		{
			get
			{
				return m_Type;
			}
		}
	
		public string bossName
		{
			get
			{
				return m_BossName;
			}
		}
	
		public string specailSpriteName
		{
			get
			{
				return m_SpecailSpriteName;
			}
		}
	
		public int bossId
		{
			get
			{
				return m_BossId;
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
				// filedIndex gives the field number for the column position; number 6, BossId, is
				// read as an int even though it is listed after the string fields.
				switch (filedIndex[importData])
				{
					case 0://Id
						m_Id = dataR.ReadInt();
						break;
					case 1://PageIndex
						m_PageIndex = dataR.ReadInt();
						break;
					case 2://SpriteName
						m_SpriteName = dataR.ReadString();
						break;
					case 3://Type
						m_Type = dataR.ReadString();
						break;
					case 4://BossName
						m_BossName = dataR.ReadString();
						break;
					case 5://SpecailSpriteName
						m_SpecailSpriteName = dataR.ReadString();
						break;
					case 6://BossId
						m_BossId = dataR.ReadInt();
						break;
				}
			}
		}

		/// <summary>
		/// 请勿修改此方法，修改字段请使用REFRESH，由GameData.TableScanner.cs的代码自动生成
		/// </summary>
		public static Dictionary<string,int> GetFieldHeadIndex()
		{
			// Keys are the column header names and values are the case numbers in ReadRow; the two
			// must stay in step.
			Dictionary<string,int> result = new Dictionary<string, int>(7);
			result.Add("Id", 0);
			result.Add("PageIndex", 1);
			result.Add("SpriteName", 2);
			result.Add("Type", 3);
			result.Add("BossName", 4);
			result.Add("SpecailSpriteName", 5);
			result.Add("BossId", 6);

			return result;
		}
	}

	/// <summary>
	/// DataTable
	/// </summary>
	public static class TDBullectThemeTable
	{
		/// <summary>
		/// 获取指定Boss之皮肤Id
		/// </summary>
		public static List<int> GetIdByBossId(int bossId)
		{
			// A new list is built on each call, in file order; it is empty, not null, when no row
			// has this bossId.
			List<int> result = new List<int>();
			foreach (TDBullectTheme tDBullectTheme in m_DataList)
			{
				if (tDBullectTheme.bossId == bossId)
				{
					result.Add(tDBullectTheme.id);
				}
			}
			return result;
		}

		#region DataTable generated

		/// <summary>
		/// MetaData
		/// </summary>
		private static Qarth.TDTableMetaData m_MetaData = new Qarth.TDTableMetaData((DTableOnParse)Parse, "bullectTheme");	
		
		/// <summary>
		/// 成员变量
		/// </summary>
		private static Dictionary<int, TDBullectTheme> m_DataCache = new Dictionary<int, TDBullectTheme>();
		private static List<TDBullectTheme> m_DataList = new List<TDBullectTheme>();


		/// <summary>
		/// 某行数据Add之后的后续处理，由TableScanner.cs在生成代码时根据配表格式的定义自动生成
		/// </summary>
		private static void CompleteRowAdd(TDBullectTheme tdData)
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
			// Both stores are emptied first, so Reload replaces the data rather than merging it.
			m_DataCache.Clear();
			m_DataList.Clear();
			DataStreamReader dataR = new Qarth.DataStreamReader(fileData);
			int rowcount = dataR.GetRowCount();
			int[] filedIndex = dataR.GetFieldIndex(TDBullectTheme.GetFieldHeadIndex());
			for (int i = 0; i < rowcount; i++)
			{
				TDBullectTheme memberInstance = new TDBullectTheme();
				memberInstance.ReadRow(dataR, filedIndex);
				OnAddRow(memberInstance);
				
				// Reset runs after the row is stored and does nothing here, so the stored values
				// are kept.
				memberInstance.Reset();
				CompleteRowAdd(memberInstance);
			}
			Qarth.Log.i(string.Format("Parse Success TDBullectTheme"));
		}
		

		private static void OnAddRow(TDBullectTheme memberInstance)
		{		
			int tableKey = memberInstance.id;


			// A repeated id keeps the first row; the later one is logged and left out of both
			// stores, and so out of GetIdByBossId.
			if (m_DataCache.ContainsKey(tableKey))
			{
				Qarth.Log.e(string.Format("Invaild,  TDBullectThemeTable Id already exists {0}", tableKey));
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
		public static List<TDBullectTheme> dataList
		{
			get
			{
				return m_DataList;
			}
		}
		
		/// <summary>
		/// 根据Key获取数据
		/// </summary>
		public static TDBullectTheme GetData(int key)
		{	
			// A missing key logs a warning and returns null instead of throwing.
			if (m_DataCache.ContainsKey(key))
			{
				return m_DataCache[key];
			}
			Qarth.Log.w(string.Format("Can't find key {0} in TDBullectTheme", key));
			return null;
		}
	
		#endregion
	
	}
}
