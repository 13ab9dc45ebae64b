/*
 * Collects hardware details through cached WMI queries and the .NET environment, turns two of them
 * into a device ID, and renews that device's registration with a server once a minute.
 * StartRegisterDevice builds the hardware dictionary, adds the model code and starts a background
 * thread that posts the Base64-encoded hardware data with a timestamp and a hashed key. Each reply
 * goes to GetResucltDelegate, which compares a server-returned key with a hash of the last
 * timestamp sent and reports the outcome through the registered delegate. The static deviceID and
 * nowKey link the sending path to the reply path, so StartRegisterDevice must run before any
 * renewal.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Text;
using System.Management;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows;
using System.Web;
using SolriVo.Model;

namespace SolriVo.Utils
{
    public class NbiotSdkHelper
    {

        /// <summary>
        /// Signature of the callback that receives each renewal outcome; it is called after every
        /// reply, whatever the HTTP status.
        /// </summary>
        public delegate void OnDeviceRegisterDelegate(NbiotDeviceRegisterEventArgs e);
        private static log4net.ILog Log = log4net.LogManager.GetLogger(typeof(log4net.ILog));
        /// <summary>
        /// Loop flag for the renewal thread; StopRegisterDevice clears it and ThreadUpdate checks
        /// it once per cycle, before each post.
        /// </summary>
        bool m_Run = true;
      

        /// <summary>
        /// Keyed by WmiType member name; the static constructor fills it once, and every WMI-based
        /// getter reads from it, so all instances share the same query results.
        /// </summary>
        private static Dictionary<string, ManagementObjectCollection> collectionDic = new Dictionary<string, ManagementObjectCollection>(); //集合缓存
        /// <summary>
        /// Static, so all instances share one ID; GetHardwareDic sets it and StartRegisterDevice
        /// assigns the same value again.
        /// </summary>
        private static string deviceID = "";  //设备指纹
        private static string serverUrl = Define.Nbiot_Server_Url;  //服务器地址
        private OnDeviceRegisterDelegate onDeviceRegisterDelegate;    //设备续约通知
        private Thread threadUpdate;  //设备续约线程

        #region 硬件信息
        /// <summary>
        /// Runs one "select * from &lt;class&gt;" query per WmiType member before the type is first
        /// used; an exception from any query surfaces as a TypeInitializationException wherever the
        /// class is first touched.
        /// </summary>
        static NbiotSdkHelper(){
          
            foreach (string item in Enum.GetNames(typeof(WmiType)))
            {
                collectionDic.Add( item, new ManagementObjectSearcher("select * from " + item).Get());
            }
            
        }

        #region 硬件信息
        #region CPU
        /// <summary>
        /// Returns the Description of the first processor only; an empty collection gives "", and
        /// any failure, such as a null property, also yields "".
        /// </summary>
        private string GetCpuName()
        {
            string strCpuName ="";
            try
            {
                foreach (ManagementObject mo in collectionDic[WmiType.Win32_Processor.ToString()])
                {
                    strCpuName = mo["Description"].ToString();
                    break;
                }
            }
            catch (Exception)
            {
                return "";
            }
            return strCpuName;

        }

        /// <summary>
        /// Writes one five-line block per processor, so two processors give ten lines; if any
        /// property read fails, the whole result is "" rather than partial text.
        /// </summary>
        private string GetCpuDescriptionInfo()
        {
            StringBuilder strCpuDescriptionInfo = new StringBuilder();
            try
            {
                foreach (ManagementObject mo in collectionDic[WmiType.Win32_Processor.ToString()])
                {
                    strCpuDescriptionInfo.Append("Description=" + mo["Description"].ToString() + "\r\n");
                    strCpuDescriptionInfo.Append("Name=" + mo["Name"].ToString() + "\r\n");
                    strCpuDescriptionInfo.Append("Caption=" + mo["Caption"].ToString() + "\r\n");
                    strCpuDescriptionInfo.Append("DeviceID=" + mo["DeviceID"].ToString() + "\r\n");
                    strCpuDescriptionInfo.Append("ProcessorId=" + mo["ProcessorId"].ToString() + "\r\n");
                }
            }
            catch (Exception)
            {
                return "";
            }
            return strCpuDescriptionInfo.ToString();
        }
        #endregion
        #region 硬盘
        /// <summary>
        /// Takes VolumeSerialNumber from the first logical disk WMI returns; a null serial throws
        /// inside the loop and the method returns "".
        /// </summary>
        private string GetHardDiskID()
        {
            string HardDiskID = "";
            try
            {
                foreach (ManagementObject mo in collectionDic[WmiType.Win32_LogicalDisk.ToString()])
                {
                    HardDiskID = mo["VolumeSerialNumber"].ToString();

                    break;
                }
            }
            catch (Exception)
            {
                return "";
            }
            return HardDiskID;
        }
        /// <summary>
        /// Reads DriveInfo directly instead of the WMI cache and skips drives that are not ready,
        /// such as empty removable drives.
        /// </summary>
        private string GetHardDiskSpace()
        {
            StringBuilder strHardDiskSpace = new StringBuilder();
            try
            {
                foreach (DriveInfo drive in DriveInfo.GetDrives())
                {
                    if (drive.IsReady == true)
                    {
                        // Bytes become MB; for example TotalSize 104857600000 gives 100000 MB, and
                        // 26214400000 bytes free gives 25000 MB, printed as 25.00%.
                        double totalByte = drive.TotalSize / (1024.0 * 1024.0);
                        double freeByte = drive.TotalFreeSpace / (1024.0 * 1024.0);
                        strHardDiskSpace.AppendFormat("硬盘分区:{0},分区剩余容量:{1}%，文件系统：{2}, 磁盘总量:{3} MB, 剩余容量: {4} MB\r\n", drive.Name, string.Format("{0:f2}", (freeByte / totalByte) * 100), drive.DriveFormat, (long)totalByte, (long)freeByte);
                    }

                }
            }
            catch (Exception)
            {
                return "";
            }
            return strHardDiskSpace.ToString();
        }

        #endregion
        #region 操作系统
        private string GetOperatingSystemInfo()
        {
            StringBuilder strOperatingSystemInfo = new StringBuilder();
            try
            {
                // Values are read at call time, so CurrentDirectory is the process working
                // directory at the moment the fingerprint is built.
                strOperatingSystemInfo.AppendFormat("计算机名称：{0}\r\n操作系统版本： {1}\r\n系统目录：{2}\r\n当前操作系统语言：{3}\r\n公共语言运行库的主版本号：{4}\r\n当前映像或工作的目录：{5}\r\n域和登录名分开的字符串：{6}", Environment.MachineName,
                Environment.OSVersion, Environment.SystemDirectory, System.Globalization.CultureInfo.InstalledUICulture.EnglishName, Environment.Version, Environment.CurrentDirectory, Environment.UserName);
            }
            catch (Exception)
            {
                return "";
            }
            return strOperatingSystemInfo.ToString();
        }
        #endregion
        #region 网卡地址
        private string GetMacAddress()
        {
            string strMacAddress = string.Empty;
            try
            {
                foreach (ManagementObject mo in collectionDic[WmiType.Win32_NetworkAdapterConfiguration.ToString()])
                {

                    // IPEnabled is a boolean whose ToString gives "True", so only IP-enabled
                    // adapters count, and the first one supplies the MAC.
                    if (mo["IPEnabled"].ToString() == "True")
                    {
                        strMacAddress = mo["MacAddress"].ToString();
                        break;
                    }
                }
            }
            catch (Exception)
            {
                return "";
            }
            return strMacAddress;

        }

        /// <summary>
        /// Writes the first address from two host-name lookups, then the MAC of every IP-enabled
        /// adapter; a failure at any step discards everything and returns "".
        /// </summary>
        private string GetIpInfo()
        {
            StringBuilder strIpInfo = new StringBuilder();
            try
            {
                string strHostName = System.Net.Dns.GetHostName();   //得到本机的主机名
                System.Net.IPHostEntry ipEntry = System.Net.Dns.GetHostByName(strHostName); //取得相对应于主机名的IP地址
                strIpInfo.Append("IP地址：" + ipEntry.AddressList[0] + "\r\n");   //输出IP地址
                strIpInfo.Append("本机其他IP:");
                ipEntry = System.Net.Dns.GetHostEntry(strHostName);
                strIpInfo.Append("本机其他IP:" + ipEntry.AddressList[0] + "\r\n");
                strIpInfo.Append("=============\r\n网卡地址\r\n=============\r\n");
                foreach (ManagementObject mo in collectionDic[WmiType.Win32_NetworkAdapterConfiguration.ToString()])
                {

                    if (mo["IPEnabled"].ToString() == "True")
                    {
                        strIpInfo.Append(mo["MacAddress"] + "\r\n");
                    }
                }
            }
            catch (Exception)
            {
                return "";
            }
            return strIpInfo.ToString();

        }

        #endregion
        #region 内存
        /// <summary>
        /// Returns the PartNumber of the first memory module; no modules gives "".
        /// </summary>
        private string GetPhysicalMemoryID()
        {
            string strPhysicalMemoryID = "";
            try
            {
                foreach (ManagementObject mo in collectionDic[WmiType.Win32_PhysicalMemory.ToString()])
                {
                    strPhysicalMemoryID = mo["PartNumber"].ToString();
                    break;
                }
            }
            catch (Exception)
            {
                return "";
            }
            return strPhysicalMemoryID;
        }

        /// <summary>
        /// Sums Capacity across all modules and compares it with the available megabytes reported
        /// by the memory performance class.
        /// </summary>
        private string GetPhysicalMemoryInfo()
        {
            StringBuilder strPhysicalMemoryInfo = new StringBuilder();
            try
            {
                long MemoryPhysicalTotal = 0;
                int j = 1;
                foreach (ManagementObject mo in collectionDic[WmiType.Win32_PhysicalMemory.ToString()])
                {
                    strPhysicalMemoryInfo.Append("物理内存属性" + j + ":" + mo["Attributes"] + "\r\n");
                    MemoryPhysicalTotal += Convert.ToInt64(mo["Capacity"]);
                    j++;
                }

                strPhysicalMemoryInfo.Append("\r\n物理内存总量：\r\n");
                // Capacity is in bytes; two 8 GB modules sum to 17179869184, shown as 16384 MB
                // after the two divisions by 1024.
                strPhysicalMemoryInfo.Append(MemoryPhysicalTotal / 1024 / 1024 + "MB" + "\r\n");

                long MemoryAvailable = 0;

                foreach (ManagementObject mo in collectionDic[WmiType.Win32_PerfFormattedData_PerfOS_Memory.ToString()])
                {
                    MemoryAvailable += Convert.ToInt64(mo.Properties["AvailableMBytes"].Value);
                }

                
                strPhysicalMemoryInfo.Append("当前可用内存：\r\n");
                strPhysicalMemoryInfo.Append( MemoryAvailable + "MB" + "\r\n");

                // Ratio of available MB to total MB; 4096 MB available of 16384 MB prints 25.00.
                strPhysicalMemoryInfo.AppendFormat("虚拟内存：{0:f2}%\r\n", (((double)MemoryAvailable) / ((double)(MemoryPhysicalTotal / 1024 / 1024))) * 100);

            }
            catch (Exception)
            {
                return "";
            }
            return strPhysicalMemoryInfo.ToString();
        }
        #endregion
        #region 主板信息
        /// <summary>
        /// Serial number of the first baseboard; together with the CPU description it determines
        /// the device ID in GetHardwareDic.
        /// </summary>
        private string GetMotherboardID()
        {
            string strMotherboardID = string.Empty;
            try
            {
                foreach (ManagementObject mo in collectionDic[WmiType.Win32_BaseBoard.ToString()])
                {

                    strMotherboardID = mo["SerialNumber"].ToString();
                    break;

                }
            }
            catch (Exception)
            {
                return "";
            }
            return strMotherboardID;
        }
        /// <summary>
        /// Appends one three-line block per baseboard entry; null properties print as empty text
        /// because they are concatenated, not converted with ToString.
        /// </summary>
        private string GetMotherboardInfo()
        {
            StringBuilder strMotherboardInfo = new StringBuilder();
            try
            {
                foreach (ManagementObject mo in collectionDic[WmiType.Win32_BaseBoard.ToString()])
                {
                    strMotherboardInfo.Append("Description=" + mo["SerialNumber"] + "\r\n");
                    strMotherboardInfo.Append("Name=" + mo["Name"] + "\r\n");
                    strMotherboardInfo.Append("Product=" + mo["Product"] + "\r\n");
                }
            }
            catch (Exception)
            {
                return "";
            }
            return strMotherboardInfo.ToString();
        } 
        #endregion
        #endregion
        #endregion

        /// <summary>
        /// Returns the device ID immediately, before any reply arrives. Each call builds a fresh
        /// dictionary, so adding "ModelCode" never collides, and it starts a new renewal thread.
        /// </summary>
        public string StartRegisterDevice(OnDeviceRegisterDelegate onDeviceRegisterDelegate,string deviceType)
        {
            Dictionary<string, object> hardwareDic = GetHardwareDic();
            deviceID = (string)hardwareDic["ManufacturerCode"];
            hardwareDic.Add("ModelCode", deviceType);
          
            this.onDeviceRegisterDelegate = onDeviceRegisterDelegate;
            threadUpdate = new Thread(new ParameterizedThreadStart(ThreadUpdate));
            // A background thread does not keep the process alive once foreground threads end.
            threadUpdate.IsBackground = true;
            threadUpdate.Start((object)hardwareDic);
            return deviceID;
        }

        /// <summary>
        /// 停止续约
        /// </summary>
        public void StopRegisterDevice()
        {
            // The flag is cleared first so the loop exits even if the thread is not interrupted;
            // the wait then polls every 10 ms until the thread reports Stopped or Aborted.
            m_Run = false;
            if (threadUpdate != null)
            {
                threadUpdate.Abort();
                while (threadUpdate.ThreadState != ThreadState.Stopped && threadUpdate.ThreadState != ThreadState.Aborted)
                {
                    Thread.Sleep(10);
                }
            }
        }


        /// <summary>
        /// Posts immediately, then waits 60 seconds; the same dictionary is reused each cycle, so
        /// hardware data is gathered once at start, not per renewal.
        /// </summary>
        private void ThreadUpdate(object dic)
        {
            while (m_Run)
            {
                Dictionary<string, object> hardwareDic = (Dictionary<string, object>)dic;
                UpdateDeviceUseInfo(hardwareDic);
                Thread.Sleep(60 * 1000);
            }
        }

        /// <summary>
        /// 获取设备指纹信息
        /// </summary>
        private Dictionary<string, object> GetHardwareDic()
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            Dictionary<string, object> hardwareInfo = new Dictionary<string, object>();
            hardwareInfo.Add("CpuID", GetCpuName());
            hardwareInfo.Add("MemoryDetailInfo", GetPhysicalMemoryID());
            hardwareInfo.Add("DriverInfo", GetMotherboardID());
            hardwareInfo.Add("NetworkingInfo", GetMacAddress());
            hardwareInfo.Add("CpuInfo", GetCpuDescriptionInfo());
            hardwareInfo.Add("MemoryInfo", GetPhysicalMemoryInfo());
            hardwareInfo.Add("ServerID", GetHardDiskSpace());
            hardwareInfo.Add("OSInfo", GetOperatingSystemInfo());
            hardwareInfo.Add("NetConnectionInfo", GetIpInfo());
            // Only CpuID and DriverInfo feed the hash, so the other entries travel in the payload
            // without affecting the ID; a failing getter contributes "" and the ID is still
            // produced.
            string device = Md5Helper.MD5(hardwareInfo["CpuID"].ToString() + hardwareInfo["DriverInfo"].ToString() + "<SIGNING_SALT>", 32).ToLower();
            deviceID = device;//主板的序列号作为唯一标识
            dic.Add("ManufacturerCode", device);
            dic.Add("HardwareInfo", hardwareInfo);
            return dic;
        }

        /// <summary>
        /// Timestamp of the most recent request; UpdateDeviceUseInfo writes it and the reply
        /// handler reads it, so the check always uses the last timestamp sent.
        /// </summary>
        private static string nowKey = "";
      
        private void UpdateDeviceUseInfo(Dictionary<string, object> dic)
        {
            // Despite its name, this holds the model code passed to StartRegisterDevice, sent as
            // the "model" field.
            string jsonStr = dic["ModelCode"].ToString();
            string jsonData = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(dic["HardwareInfo"])));
            // Ticks are 100 ns units, so dividing by 10000 gives milliseconds; one second past the
            // reference gives 10000000 / 10000 = 1000. On a clock eight hours ahead of UTC the
            // result equals Unix-epoch milliseconds.
            string millionSecond = (((DateTime.Now.Ticks - (new DateTime(1970, 1, 1, 8, 0, 0).Ticks))) / 10000).ToString();
             nowKey = millionSecond;
            // The server can recompute this from the posted deviceid, model and time plus the
            // fixed suffix; changing the concatenation order changes the key.
            string userKey = Md5Helper.MD5(deviceID + jsonStr + millionSecond + "<SIGNING_SALT>", 32).ToLower();

            HttpHelpers http = new HttpHelpers();
            HttpItems item = new HttpItems();
            CookieContainer cookie = new CookieContainer();
            item.URL = serverUrl;
            item.Container = cookie;
            item.Timeout = 5000;
            item.Method = "post";

            item.ContentType = "application/x-www-form-urlencoded";
            // Only data is URL-encoded: Base64 output can contain '+', '/' and '=', which form
            // decoding would alter; deviceid, model and time are sent as they are.
            item.Postdata = "deviceid=" + deviceID + "&model=" + jsonStr + "&data=" + System.Web.HttpUtility.UrlEncode(jsonData) + "&time=" + millionSecond + "&key=" + userKey;
            Action<HttpResults> act= this.GetResucltDelegate;
            // Returns without waiting; the reply is handled in GetResucltDelegate.
            http.AsyncGetHtml(item, act); 
            
        }


        /// <summary>
        /// 处理返回结果
        /// </summary>
        /// <param name="Result"></param>
        private void GetResucltDelegate(HttpResults Result)
        {
            // Starts with IsCanRun true, so a non-OK HTTP status only logs and still reports the
            // device as runnable.
            NbiotDeviceRegisterEventArgs e = new NbiotDeviceRegisterEventArgs();
            e.DeviceID = deviceID;
            e.IsCanRun = true;
            e.Message = "";
            if (Result.StatusCode == HttpStatusCode.OK)
            {

                JObject o = (JObject)JsonConvert.DeserializeObject(Result.Content);
                string code =((Object) o["Code"]).ToString();
                string msg = ((Object)o["Message"]).ToString();
                // On success the server must return a key equal to the hash of nowKey with the
                // fixed suffix; a mismatch, or any code other than the success code, sets IsCanRun
                // to false.
                if (code.Equals(Define.Success_Code))
                {
                    string  key=((Object)o["Key"]).ToString();
                    if (Md5Helper.MD5(nowKey + "<SIGNING_SALT>", 32).ToLower().Equals(key)) 
                    {
                        e.IsCanRun = true;
                    }
                    else
                    {
                        e.IsCanRun = false;
                    }

                    Log.Debug(msg??"");
                    
                }
                else
                {
                    e.IsCanRun = false;
                    Log.Debug(msg ?? "");
                }

            }
            else
            {
                //错误信息
                Log.Debug("服务器处理错误,代码:" + Result.StatusCode + "message:" );

            }

            // Reached for every reply, including non-OK ones; DeviceID comes from the shared
            // static field.
            if (onDeviceRegisterDelegate != null) 
            {
                onDeviceRegisterDelegate(e);
            }
           
        }


    }
}
