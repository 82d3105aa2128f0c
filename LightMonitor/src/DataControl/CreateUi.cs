/*
 * Turns nested battery readings into per-module grid controls and per-key debug controls, and
 * carries history-read results in an event argument class. CreateSecond clears the supplied
 * control map and builds one ModuleListGrid per group and module, flattening each type's readings
 * into one list. RefreshSecond walks the same data shape and pushes new lists into the existing
 * grids. It must therefore follow a CreateSecond call built from the same group and module keys,
 * or the indexer lookup throws KeyNotFoundException. CreateDebug rebuilds its map with one
 * ModuleDebug per key.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LightMonitor.DataModel;
using LightMonitor.ViewModel;

namespace LightMonitor.DataControl
{
		#region 动态加载UI控件
		internal class CreateUi
		{
				#region 窗体间数据回调函数定义
				public class BsEventArgs<T> : EventArgs
				{
						public readonly T t;
				}

				public delegate void BsHandler<T>(object obj, BsEventArgs<T> e);
				#endregion

				/// <summary>
				/// 动态创建秒级界面
				/// </summary>
				/// <param name="data"></param>
				/// <param name="userControlDic"></param>
				public void CreateSecond(Dictionary<string, Dictionary<int, Dictionary<int, Dictionary<string, Dictionary<uint, List<BmsInfo>>>>>> data,
						Dictionary<string, Dictionary<int, ModuleListGrid>> userControlDic)
				{
						// Clearing first means the caller's map afterwards holds only controls for
						// the current data; groups from an earlier call are dropped from it.
						userControlDic.Clear();
						foreach (var group in data)
						{
								// Dictionary.Add throws on a duplicate key, but the keys come from
								// another dictionary, so each group is added exactly once.
								userControlDic.Add(group.Key, new Dictionary<int, ModuleListGrid>());

								//模块
								foreach (var module in group.Value)
								{
										//一个模块中的总电压和max，min模块
										List<List<BmsInfo>> moduleReadings = new List<List<BmsInfo>>();
										//类型
										foreach (var type in module.Value)
										{
												//模块中每种类型中的max，min等模块（其实就是每种类型下的一个子模块）
												List<BmsInfo> typeReadings = new List<BmsInfo>();
												//id
												foreach (var id in type.Value)
												{
														//每个子模块中的每一个id的list
														foreach (var baId in id.Value)
														{
																// Readings from every id and sub-key are
																// concatenated in dictionary enumeration order; for
																// example, ids a{1:[x,y]} and b{2:[z]} give the type
																// list [x,y,z].
																typeReadings.AddRange(baId.Value);
														}
												}
												// Each type contributes one inner list, so a module
												// with three types yields a grid built from three
												// lists, in type order.
												moduleReadings.Add(typeReadings);
										}
										//加载一个控件，传入各个模块中的数据
										userControlDic[group.Key].Add(module.Key, new ModuleListGrid(moduleReadings)
										{
												TableName = string.Format("rack{0}", module.Key)
										});
								}
						}
				}

				/// <summary>
				/// 动态刷新秒级界面
				/// </summary>
				/// <param name="data"></param>
				/// <param name="userControlDic"></param>
				public void RefreshSecond(Dictionary<string, Dictionary<int, Dictionary<int, Dictionary<string, Dictionary<uint, List<BmsInfo>>>>>> data,
						Dictionary<string, Dictionary<int, ModuleListGrid>> userControlDic)
				{
						// Nothing is cleared or added here; every group and module key in data
						// must already exist in userControlDic.
						foreach (var group in data)
						{
								//模块
								foreach (var module in group.Value)
								{
										//一个模块中的总电压和max，min模块
										List<List<BmsInfo>> moduleReadings = new List<List<BmsInfo>>();
										//类型
										foreach (var type in module.Value)
										{
												//模块中每种类型中的max，min等模块（其实就是每种类型下的一个子模块）
												List<BmsInfo> typeReadings = new List<BmsInfo>();
												//id
												foreach (var id in type.Value)
												{
														//每个子模块中的每一个id的list
														foreach (var baId in id.Value)
														{
																typeReadings.AddRange(baId.Value);
														}
												}
												// TData is assigned before RefreshData so the redraw
												// reads the newly gathered readings.
												moduleReadings.Add(typeReadings);
												//给界面传值
												userControlDic[group.Key][module.Key].TData = moduleReadings;
												//刷新界面
												userControlDic[group.Key][module.Key].RefreshData();
										}
								}
						}
				}

				/// <summary>
				/// 动态加载Debug等界面
				/// </summary>
				/// <param name="data"></param>
				/// <param name="userControlDic"></param>
				public void CreateDebug(Dictionary<string, List<BmsInfo>> data,
						Dictionary<string, ModuleDebug> userControlDic)
				{
						// Existing debug controls are dropped from the map, and one is created per
						// data key, receiving that key's reading list.
						userControlDic.Clear();
						foreach (var pair in data)
						{
								userControlDic.Add(pair.Key, new ModuleDebug(pair.Value));
						}
				}

				#region Lambda
				private readonly Func<int, bool> _strToBool = i => i == 1;
				#endregion
		}
		#endregion

		#region 读取历史记录事件参数类
		/// <summary>
		/// 读取历史记录事件参数类
		/// </summary>
		public class HistoryEventArgs : EventArgs
		{
				#region 数据

				/// <summary>
				/// Readings returned by a history read.
				/// </summary>
				public List<BmsInfo> Data { get; set; }
				/// <summary>
				/// ReadFinish and ReadFail are separate flags, so both may be set or clear at once;
				/// nothing in this class ties them together.
				/// </summary>
				public bool ReadFinish { get; set; }

				public bool ReadFail { get; set; }
				#endregion
		}
		#endregion
}
