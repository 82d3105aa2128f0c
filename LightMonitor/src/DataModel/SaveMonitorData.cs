/*
 * Declares a delegate whose signature matches SaveData.Save, taking path, title and text.
 */
using System.Text;

namespace LightMonitor.DataModel
{

    public delegate void SaveMonitorData(string path, string title, StringBuilder sb);
}
