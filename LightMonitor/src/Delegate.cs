/// <summary>
/// Declares global-namespace delegates that turn bytes plus a BmsInfo into text, and print log
/// lines.
/// </summary>
public delegate string ParsedByteDelegate(byte[] data, LightMonitor.DataModel.BmsInfo canProfile);    //字节数组转为字符代理
public delegate void PrintLog(string data);                                                            //输出日志代理
