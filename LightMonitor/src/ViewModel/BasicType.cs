/*
 * Declares view-level enums for how a value is shown and a three-level color set, a generic
 * interface pairing a refresh call with a typed item list, and a reload delegate taking two
 * unsigned counts.
 */
using LightMonitor.DataModel;
using System.Collections.Generic;

namespace LightMonitor.ViewModel
{
    /// <summary>
    /// 传值方式的枚举
    /// </summary>
    public enum ValueTextType
    {
        None,               //没有
        Percent,            //百分比
        Absolute            //绝对值               
    }
    internal enum ColorStr
    {
        Gray,               //灰色
        Yellow,             //黄色
        Red,                //红色  
    }

    //界面接口
    public interface IUserControl<T>
    {
        void RefreshData();
        List<T> TData { get; set; }
    }
    public delegate void ReLoadBmsConfigDelegate(uint bmuNum, uint bcuNum);
}
