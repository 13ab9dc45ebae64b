using System;

namespace SolriVo.Utils
{
    /// <summary>
    /// The outcome of one device registration renewal, handed to NbiotSdkHelper's handler.
    /// </summary>
    public class NbiotDeviceRegisterEventArgs : EventArgs
    {
        public string DeviceID { get; set; }

        public bool IsCanRun { get; set; }

        public string Message { get; set; }
    }
}
