/*
 * Declares delegate types for generic sender-plus-value events, status flags, and fetching
 * CanStruct arrays.
 */
using BmsUpgrade;

namespace LightMonitor.DataControl
{

    public delegate void DelegateUniversal<T>(object sender, T t);
    public delegate void SendCommStatus(bool status);
    public delegate CanStruct[] ReqNewCanData();
}
