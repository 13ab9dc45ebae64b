namespace SolriVo.Utils
{
    /// <summary>
    /// The WMI classes NbiotSdkHelper reads the hardware data from.
    /// </summary>
    public enum WmiType
    {
        Win32_Processor,
        Win32_PerfFormattedData_PerfOS_Memory,
        Win32_PhysicalMemory,
        Win32_NetworkAdapterConfiguration,
        Win32_LogicalDisk,
        Win32_BaseBoard
    }
}
