using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace LightMonitor.DataControl
{
    /// <summary>
    /// 保存datagrideview的数据
    /// </summary>
    public class SaveData
    {
        /// <summary>
        /// 第一次存储
        /// </summary>
        public bool IsFirstSave { get; set; } = true;
        /// <summary>
        ///数据标题
        /// </summary>
        public string DataTitle { get; set; } = "";
        /// <summary>
        /// 保存信号
        /// </summary>
        public bool SaveSign { get; set; } = false;
        /// <summary>
        /// 保存锁
        /// </summary>
        public object SaveLock { get; set; } = new object();
        /// <summary>
        /// 保存路径
        /// </summary>
        public string SavePath { get; set; } = "";
        /// <summary>
        /// 保存字符串
        /// </summary>
        public StringBuilder SaveDataBuilder { get; set; } = new StringBuilder();

        private readonly ReaderWriterLockSlim _saveDataWriteLock = new ReaderWriterLockSlim();

        private readonly Dictionary<string, StringBuilder> _unwritten = new Dictionary<string, StringBuilder>();
        /// <summary>
        /// Appends sb to the file at path, writing title as the first line only when the file does
        /// not exist yet.
        /// </summary>
        public void Save(string path, string title, StringBuilder sb)
        {
            StringBuilder builder = new StringBuilder();
            // GetDirectoryName returns null for a root path, so a bare drive like "C:\" is
            // rejected here.
            string savePath = Path.GetDirectoryName(path);
            if (savePath == null)
            {
                MessageBox.Show("the input path error!", "Path Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (!Directory.Exists(savePath))
            {
                Directory.CreateDirectory(savePath);
            }
            //文件不存在创建一个
            if (!File.Exists(path))
            {
                // Close releases the handle right away so the later append can open the file.
                File.Create(path).Close();
                builder.AppendLine(title);           //记录标题
            }
            // The title and the data go out in one write, so a new file never holds data without
            // its title line.
            builder.Append(sb.ToString());
            Append(path, builder);
        }
        private void Append(string path, StringBuilder sb) //字符操作
        {
            // Text kept while another process held the file goes out first, and text that cannot
            // be written now is kept for the next save to the same file.
            if (_unwritten.TryGetValue(path, out var kept)) sb.Insert(0, kept.ToString());
            if (IsFileInUse(path) == false)   //文件没被占用
            {
                FileStream fs = new FileStream(path, FileMode.Append, FileAccess.Write);
                StreamWriter sw = new StreamWriter(fs);
                sw.Write(sb.ToString());
                sw.Close();
                fs.Close();
                // This clears only the local builder; the caller's sb is left unchanged.
                sb.Clear();
                _unwritten.Remove(path);
            }
            else _unwritten[path] = sb;
        }

        /// <summary>
        /// 判断文件是否被占用
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private bool IsFileInUse(string path)
        {
            bool inUse = true;
            FileStream fs = null;
            try
            {
                // FileShare.None fails if any other handle is open, which is how a file in use is
                // detected.
                fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None);
                inUse = false;
            }
            catch
            {

            }
            finally
            {
                fs?.Close();
            }
            // Any failure to open counts as in use, including a missing file or denied access.
            return inUse;
        }
    }
}
