namespace BmsUpgrade
{
    /// <summary>Shows one line of upgrade information.</summary>
    public delegate void DisplayInfo(string info);

    /// <summary>Reports the upgrade progress in percent.</summary>
    public delegate void RefreshProgress(float progress);
}
