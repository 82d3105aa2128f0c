/*
 * Loads the signal profile, a JSON list of BmsInfo stored in Displayer.dll or Debug.dll, and
 * reshapes it for callers: grouped by CAN id for display, grouped by Function for debugging, or
 * built into one Bms per master unit for monitoring. Each public method reads its file again on
 * every call. The private Change and PreHandleStr helpers turn text into typed values, showing a
 * message box instead of throwing when parsing fails.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using LightMonitor.DataControl;
using Newtonsoft.Json;

namespace LightMonitor.DataModel
{
    public class CreateProfile
    {
        private List<BmsInfo> ReadDisplayDataBaseToProfile()
        {
            try
            {
                //生成数据信息
                // The profile is JSON text in a file with a .dll name; it is read as UTF-8 and any
                // parse or read failure shows a box and then rethrows.
                var profileBytes = File.ReadAllBytes("Displayer.dll"); //返回byte[]
                var str = System.Text.Encoding.UTF8.GetString(profileBytes);
                return JsonConvert.DeserializeObject<List<BmsInfo>>(str);
            }
            catch (Exception ex)
            {
                MessageBox.Show("ReadDisplayDataBaseToProfile error!", "",
                    MessageBoxButtons.OK);
                throw new Exception("ReadDisplayDataBaseToProfile error！" + ex.Message);
            }
        }

        private List<BmsInfo> ReadDebugDataBaseToProfile()
        {
            //生成数据信息
            // Unlike the display profile, a missing or malformed debug profile throws straight to
            // the caller with no message box.
            var profileBytes = File.ReadAllBytes("Debug.dll"); //返回byte[]
            var str = System.Text.Encoding.UTF8.GetString(profileBytes);
            return JsonConvert.DeserializeObject<List<BmsInfo>>(str);
        }

        /// <summary>
        /// bms的id和解析内容
        /// </summary>
        /// <param name="data"></param>
        public void GetDisplayDict(out Dictionary<uint, List<BmsInfo>> data)
        {
            var dtBmsInfo = ReadDisplayDataBaseToProfile();

            //生成数据信息
            var list = dtBmsInfo.OrderBy(p => p.Num);
            // Ordering by Num first keeps each group's list in Num order, because GroupBy keeps
            // source order inside a group; entries with Num 3, 1, 2 on one id come out as 1, 2, 3.
            data = list.GroupBy(p => p.CanId).ToDictionary(p => p.Key, p => p.ToList());
        }

        /// <summary>
        /// Debug的id和解析内容
        /// </summary>
        /// <param name="data"></param>
        public void GetDebugDict(out Dictionary<string, List<BmsInfo>> data)
        {
            var dtBmsInfo = ReadDebugDataBaseToProfile();

            //生成数据信息
            data = dtBmsInfo.GroupBy(p => p.Function).ToDictionary(x => x.Key, y => y.ToList());
        }

        /// <summary>
        /// bms的id和解析内容
        /// </summary>
        /// <param name="data"></param>
        public void GetMonitorDict(uint masterNum, uint slaverNum, out List<Bms> data)
        {
            var dtBmsInfo = ReadDisplayDataBaseToProfile();

            var listBms = new List<Bms>();
            // Builds masterNum + 1 Bms objects numbered 0 through masterNum, each of which builds
            // slaverNum + 1 Bmu; all get the same parsed list but make their own rewritten copies.
            for (uint i = 0; i < masterNum + 1; i++)
            {
                // System entries go to the Bms and Module entries to its Bmu, chosen by each
                // entry's Belong.
                listBms.Add(new Bms(dtBmsInfo, "System", "Module", i, slaverNum));
            }

            data = listBms;
        }

        private T Change<T>(string data)
        {
            var converter = TypeDescriptor.GetConverter(typeof(T));
            T result = default(T);
            // At most one branch matches T; a T with no branch returns default(T) without any
            // message.
            if (typeof(T) == typeof(bool))
            {
                byte temp;
                // On a failed parse the box is shown and temp stays 0, so the result is false;
                // only the number 1 gives true, so "1" is true and "2" is false.
                if (!byte.TryParse(data, out temp)) MessageBox.Show("Change " + data + " to bool error!");
                bool isOne = (temp == 1);
                result = (T)Convert.ChangeType(isOne, typeof(T));
            }

            if (typeof(T) == typeof(float))
            {
                float temp;
                if (!float.TryParse(data, out temp)) MessageBox.Show("Change " + data + " to float error!");
                // The parsed value is passed through T's TypeConverter to produce the result.
                result = (T)converter.ConvertTo(temp, typeof(T));
            }

            if (typeof(T) == typeof(double))
            {
                double temp;
                if (!double.TryParse(data, out temp))
                    MessageBox.Show("Change " + data + " to double error!");
                result = (T)converter.ConvertTo(temp, typeof(T));
            }

            if (typeof(T) == typeof(ushort))
            {
                ushort temp;
                if (!ushort.TryParse(data, out temp))
                    MessageBox.Show("Change " + data + " to ushort error!");
                result = (T)converter.ConvertTo(temp, typeof(T));
            }

            if (typeof(T) == typeof(short))
            {
                short temp;
                if (!short.TryParse(data, out temp)) MessageBox.Show("Change " + data + " to short error!");
                result = (T)converter.ConvertTo(temp, typeof(T));
            }

            if (typeof(T) == typeof(uint))
            {
                uint temp;
                if (!uint.TryParse(data, out temp)) MessageBox.Show("Change " + data + " to uint error!");
                result = (T)converter.ConvertTo(temp, typeof(T));
            }

            if (typeof(T) == typeof(int))
            {
                int temp;
                if (!int.TryParse(data, out temp)) MessageBox.Show("Change " + data + " to int error!");
                result = (T)converter.ConvertTo(temp, typeof(T));
            }

            if (typeof(T) == typeof(CommType))
            {
                int temp;
                if (!int.TryParse(data, out temp))
                    MessageBox.Show("Change " + data + " to CommType error!");
                // Any parsed integer is cast, even one that names no CommType member; a failed
                // parse gives (CommType)0.
                var commType = (CommType)temp;
                result = (T)Convert.ChangeType(commType, typeof(T));
            }

            return result;
        }

        private T PreHandleStr<T>(object data, string defaultStr)
        {
            // Blank or whitespace text is replaced by defaultStr before parsing, so an empty cell
            // gets the default rather than a parse error.
            var resultStr = string.IsNullOrWhiteSpace(data.ToString()) ? defaultStr : data.ToString();
            return Change<T>(resultStr);
        }
    }
}
