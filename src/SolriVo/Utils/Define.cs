namespace SolriVo.Utils
{
    public static class Define
    {
        /// <summary>
        /// The licence server that NbiotSdkHelper renews the device registration with.
        /// </summary>
        public const string Nbiot_Server_Url = "http://127.0.0.1:8765/device/register";

        /// <summary>
        /// The answer's Code when the server accepts the device.
        /// </summary>
        public const string Success_Code = "200";
    }
}
